/*
 * Computes an activity's remaining start and finish as a pair, lazily, through F# unit-function
 * thunks whose fields carry the data date, calendar, remaining duration and constraint. Dates move
 * between real time and working time; a working-time point maps back to real time as a finish edge
 * when hasBackwardImpulse is set, otherwise as a start edge. A returned finish is never earlier
 * than its start.
 */
namespace Drarotro.Scheduling;

using System;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
using static Drarotro.Scheduling.Calendars;
using static Microsoft.FSharp.Core.Operators;

public static partial class Engine        {
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class ImpulseDataModule {
    /// <summary>
    /// Every read returns the single shared EmptyImpulse instance, so its collections are shared by
    /// all callers.
    /// </summary>
    [CompilationMapping (SourceConstructFlags.Value)]
    public static ImpulseData empty => SchedulingDefaults.DefaultValues.EmptyImpulse;
  }

  internal sealed partial class MandatoryFinishWindowThunk : FSharpFunc<Unit, (int, int)> {
    public override (int, int) Invoke(Unit unitVar) {
      // The constraint date comes from clearing the sign bit of exists_activityConstraint and
      // shifting out its low three bits.
      int constraintDate = (activity.exists_activityConstraint &  Int32.MaxValue) >> 3, milestoneDate;
      if  (activityType == ActivityType.FinishMilestone) {
        int startDate = constraintDate < dataDate ? dataDate: constraintDate;
        milestoneDate = calendar.ShiftToNextStartOrFinish(startDate);
        return (milestoneDate, milestoneDate);
      }
      
      int constraintWorkTime = calendar.ToWorkingTime(constraintDate);
      // Here the constraint acts as a finish, and the start steps remDuration back from it in
      // working time. For example, constraintWorkTime 100 and remDuration 30 give working time 70. When
      // remDuration exceeds constraintWorkTime, dataDate - 1 forces the data-date branch.
      int start = remDuration > constraintWorkTime?
        dataDate -1:
        (hasBackwardImpulse ?
          calendar.ToRealTimeFinish(constraintWorkTime - remDuration):
          calendar.ToRealTimeStart (constraintWorkTime - remDuration));
      
      // If that start falls before the data date, the activity instead begins at the data date and
      // runs remDuration of working time from there.
      if (dataDate > start) {
        int dataDateWorkTime = calendar.ToWorkingTime(dataDate),
          dataDateStart = hasBackwardImpulse?
            calendar.ToRealTimeFinish(dataDateWorkTime):
            calendar.ToRealTimeStart (dataDateWorkTime),
          durationFinish = calendar.ToRealTimeFinish (dataDateWorkTime + remDuration),
          finish = dataDateStart < durationFinish? durationFinish: dataDateStart;
        return (dataDateStart, finish);
      }
      else {
        int constraintFinish = calendar.ToRealTimeFinish (constraintWorkTime),
          finish = start < constraintFinish? constraintFinish: start;
        return (start, finish);
      }
    }
  }   

  [Serializable]
  internal sealed class ConstrainedRemDatesGeneralThunk : FSharpFunc<Unit, (int, int)> {
    public int dataDate;
    public ActivityInputs activity;
    public ActivityType activityType;
    public ActivityConstraintType constraintType;
    public ProcessedCalendar calendar;
    public int remDuration;
    public int remStart;
    public int remFinish;
    public bool hasBackwardImpulse;

    internal ConstrainedRemDatesGeneralThunk(int dataDate, ActivityInputs activity, ActivityType activityType, ActivityConstraintType constraintType, ProcessedCalendar calendar, int remDuration, int remStart, int remFinish, bool hasBackwardImpulse) {
      this.dataDate = dataDate;
      this.activity = activity;
      this.activityType = activityType;
      this.constraintType = constraintType;
      this.calendar = calendar;
      this.remDuration = remDuration;
      this.remStart = remStart;
      this.remFinish = remFinish;
      this.hasBackwardImpulse = hasBackwardImpulse;
    }
    
    public override (int, int) Invoke(Unit unitVar) {
      if (constraintType == ActivityConstraintType.StartOn) {
        int constraintDate = (activity.exists_activityConstraint &  Int32.MaxValue) >> 3;
        // A start-on constraint only moves the activity later. When the constraint is not after
        // remStart, the remaining dates are kept.
        if (constraintDate > remStart) {
          int startDate = constraintDate < dataDate? dataDate: constraintDate,
            startWorkTime = calendar.ToWorkingTime(startDate),
            start = hasBackwardImpulse?
              calendar.ToRealTimeFinish(startWorkTime):
              calendar.ToRealTimeStart (startWorkTime),
            durationFinish = calendar.ToRealTimeFinish(startWorkTime + remDuration),
            finish = start < durationFinish? durationFinish: start;
          return (start, finish);
        }
        else {
          return (remStart, remFinish);
        }
      }
      else if (constraintType == ActivityConstraintType.FinishOn) {
        // For a finish-on constraint the start is backed off from the constraint by remDuration.
        // If that would go below working time zero, the start becomes 0. Milestones instead shift
        // the constraint date itself.
        int constraintDate = (activity.exists_activityConstraint & Int32.MaxValue) >> 3,
          constraintWorkTime = calendar.ToWorkingTime(constraintDate),
          start = activityType == ActivityType.FinishMilestone?
            calendar.ShiftToNextStartOrFinish(constraintDate):
            (constraintWorkTime < remDuration?
              0:
              hasBackwardImpulse?
                calendar.ToRealTimeFinish(constraintWorkTime - remDuration):
                calendar.ToRealTimeStart (constraintWorkTime - remDuration)),
            constraintFinish = calendar.ToRealTimeFinish(constraintWorkTime),
            finish = start < constraintFinish? constraintFinish: start;
        // The constraint is applied only when it pushes the finish past remFinish.
        if (finish > remFinish) {
          return (start, finish);
        }
        else {
          return (remStart, remFinish);
        }
      }
      else {
        return (remStart, remFinish);
      }
    }
  }
}
