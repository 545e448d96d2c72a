/*
 * Turns an activity's logical late start and finish into calendar-aligned late dates. Each date is
 * an InstantWithStability, whose stable flag decides how it is snapped onto the activity's
 * calendar. computeActivityLateDates is the entry point. It passes activities that are not
 * finished to ResolveZeroLengthDates, which handles milestones and zero-duration work and hands
 * the rest to ResolveOpenEndedDates. ApplyShiftedRemainingDates is separate: it moves an
 * activity's remaining dates later by a number of working minutes and raises the post-ALAP project
 * finish to match.
 */
using System;
using System.Collections.Generic;
using UtilFs.Collections;
using Microsoft.FSharp.Core;
using static Drarotro.Scheduling.Calendars;

namespace Drarotro.Scheduling;

public static partial class Engine
{
    /// <summary>
    /// Works only when one side is open (IsMaxValue). It snaps the known side onto the calendar,
    /// then derives the other side by moving remainingDuration working minutes through the
    /// calendar. When neither side is open, the work goes to ComputeCalendarAdjustedDates.
    /// </summary>
    internal static ValueTuple<InstantWithStability, InstantWithStability> ResolveOpenEndedDates(ActivityInputs activity, InstantWithStability logicalStart, InstantWithStability logicalFinish, ProcessedCalendar calendar, Unit unitVar) {
        int knownInstant; int knownWorkingTime; InstantWithStability knownDate; ValueTuple<InstantWithStability, InstantWithStability> dates; InstantWithStability otherDate;
        // Start unknown: the finish is the anchor and the start is found by counting the remaining
        // duration backwards in working time.
        if (logicalStart.IsMaxValue) {
            knownInstant = logicalFinish.Instant;
            knownWorkingTime = calendar.ToWorkingTime(knownInstant);
            if (logicalFinish.IsStable) {
                // A stable finish is kept as is only if it falls exactly on the start of its
                // working time; otherwise it moves to the real finish of that working time.
                // Example: if instant 100 maps to working time 40 and working time 40 starts at
                // 100, the result is 100 and stays stable.
                if (calendar.ToRealTimeStartUnsafe(knownWorkingTime) == knownInstant) { knownDate = InstantWithStability.CreateNoMaxValue(knownInstant, true); }
                else { knownDate = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(knownWorkingTime), true); }
            }
            else {
                // For an unstable finish, the calendar finish of the same working time is built as
                // a stable candidate, and the earlier of the two wins.
                var calendarFinish = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(knownWorkingTime), true);
                if (LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(logicalFinish, calendarFinish)) { knownDate = logicalFinish; }
                else { knownDate = calendarFinish; }
            }
            // The start keeps the anchor's stability. A stable anchor gives a stable real-time
            // start at working time minus duration, and an unstable one gives an unstable
            // real-time finish. Example: anchor working time 600 with remainingDuration 120 gives
            // ToRealTimeStart(480).
            if (knownDate.IsStable) { otherDate = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeStart(knownWorkingTime - activity.remainingDuration), true); }
            else { otherDate = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinish(knownWorkingTime - activity.remainingDuration), false); }
            // The tuple is always ordered (start, finish), so the derived date goes first here.
            dates = new ValueTuple<InstantWithStability, InstantWithStability>(otherDate, knownDate);
        }
        else if (logicalFinish.IsMaxValue) {
            knownInstant = logicalStart.Instant;
            knownWorkingTime = calendar.ToWorkingTime(knownInstant);
            // Unlike the start-unknown branch, a stable start that is off its working-time start
            // is snapped to a finish and marked unstable.
            if (logicalStart.IsStable) {
                if (calendar.ToRealTimeStartUnsafe(knownWorkingTime) == knownInstant) { knownDate = InstantWithStability.CreateNoMaxValue(knownInstant, true); }
                else { knownDate = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(knownWorkingTime), false); }
            }
            else { knownDate = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(knownWorkingTime), false); }
            // The finish is derived by adding remainingDuration in working time. Its stability
            // follows the snapped start.
            if (knownDate.IsStable) { otherDate = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeStart(knownWorkingTime + activity.remainingDuration), true); }
            else { otherDate = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinish(knownWorkingTime + activity.remainingDuration), false); }
            dates = new ValueTuple<InstantWithStability, InstantWithStability>(knownDate, otherDate);
        }
        else { return ComputeCalendarAdjustedDates(activity, logicalStart, logicalFinish, calendar, null); }
        return dates;
    }
    /// <summary>
    /// Gives both dates the same instant for finish milestones, start milestones and zero-duration
    /// activities. Any other activity goes to ResolveOpenEndedDates. In every single-date branch,
    /// the earlier of the two logical dates is the one snapped onto the calendar.
    /// </summary>
    internal static ValueTuple<InstantWithStability, InstantWithStability> ResolveZeroLengthDates(ActivityInputs activity, InstantWithStability logicalStart, InstantWithStability logicalFinish, ProcessedCalendar calendar, Unit unitVar) {
        InstantWithStability earlierDate; int earlierInstant; int earlierWorkingTime; InstantWithStability singleDate;
        // The activity type is kept in the low three bits of predsOffset_activityType.
        if ((ActivityType)(activity.predsOffset_activityType & 7) == ActivityType.FinishMilestone) {
            if (LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(logicalStart, logicalFinish)) { earlierDate = logicalStart; }
            else { earlierDate = logicalFinish; }
            earlierInstant = earlierDate.Instant;
            earlierWorkingTime = calendar.ToWorkingTime(earlierInstant);
            // For a finish milestone, a stable date stays stable even when it has to move to the
            // real finish of its working time.
            if (earlierDate.IsStable) {
                if (calendar.ToRealTimeStartUnsafe(earlierWorkingTime) == earlierInstant) { earlierDate = InstantWithStability.CreateNoMaxValue(earlierInstant, true); }
                else { earlierDate = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(earlierWorkingTime), true); }
                singleDate = earlierDate;
                return new ValueTuple<InstantWithStability, InstantWithStability>(singleDate, singleDate);
            }
            // An unstable date is capped at the stable calendar finish of its working time, which
            // can make the result stable.
            var calendarFinish = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(earlierWorkingTime), true);
            if (!LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(earlierDate, calendarFinish)) { earlierDate = calendarFinish; }
            singleDate = earlierDate;
            return new ValueTuple<InstantWithStability, InstantWithStability>(singleDate, singleDate);
        }
        else if (activity.remainingDuration == 0 || (ActivityType)(activity.predsOffset_activityType & 7) == ActivityType.StartMilestone) {
            // Start milestones and zero-duration activities follow the same snapping. Here a
            // stable date that moves off its working-time start loses its stability.
            if (LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(logicalStart, logicalFinish)) { earlierDate = logicalStart; }
            else { earlierDate = logicalFinish; }
            earlierInstant = earlierDate.Instant;
            earlierWorkingTime = calendar.ToWorkingTime(earlierInstant);
            if (earlierDate.IsStable) {
                if (calendar.ToRealTimeStartUnsafe(earlierWorkingTime) == earlierInstant) { earlierDate = InstantWithStability.CreateNoMaxValue(earlierInstant, true); }
                else {
                    earlierDate = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(earlierWorkingTime), false);
                }
                singleDate = earlierDate;
                return new ValueTuple<InstantWithStability, InstantWithStability>(singleDate, singleDate);
            }
            // An unstable date is always replaced by the unstable calendar finish, with no
            // comparison against the logical date.
            singleDate = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(earlierWorkingTime), false);
            return new ValueTuple<InstantWithStability, InstantWithStability>(singleDate, singleDate);
        }
        else { return ResolveOpenEndedDates(activity, logicalStart, logicalFinish, calendar, null); }
    }
    /// <summary>
    /// Returns (MaxValue, MaxValue) when both logical late dates are open. A finished activity
    /// (actualFinish below int.MaxValue) gets the earlier logical date for both, with no calendar
    /// snapping. Anything else is resolved through ResolveZeroLengthDates using the activity's
    /// calendar.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1, 1 })]
    internal static ValueTuple<InstantWithStability, InstantWithStability> computeActivityLateDates<T>(ScheduleInputs<T> schedule, ActivityInputs activity, ValueTuple<InstantWithStability, InstantWithStability> logicalLateDates) {
        InstantWithStability logicalStart = logicalLateDates.Item1; InstantWithStability logicalFinish = logicalLateDates.Item2;
        int calendarId = activity.calendarId;
        var calendar = schedule.calendars.rawArrayUnsafe[calendarId];
        ValueTuple<InstantWithStability, InstantWithStability> lateDates;
        if (logicalStart.IsMaxValue && logicalFinish.IsMaxValue) { lateDates = new ValueTuple<InstantWithStability, InstantWithStability>(InstantWithStability.MaxValue, InstantWithStability.MaxValue); }
        else {
            if (activity.actualFinish < int.MaxValue) {
                InstantWithStability earlierDate;
                if (LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(logicalStart, logicalFinish)) { earlierDate = logicalStart; }
                else { earlierDate = logicalFinish; }
                lateDates = new ValueTuple<InstantWithStability, InstantWithStability>(earlierDate, earlierDate);
            }
            else { lateDates = ResolveZeroLengthDates(activity, logicalStart, logicalFinish, calendar, null); }
        }
        return lateDates;
    }
    /// <summary>
    /// Moves an activity's remaining dates later by minToShift working minutes. It writes them back
    /// into actRemStarts and actRemFinishes and pushes forwardOutput.postALAPProjectFinish up to
    /// the new finish. That field is read before it is written, so it must already hold a value.
    /// The branches match the shifting inside doALAPFinalizationAlternate.
    /// </summary>
    internal static void ApplyShiftedRemainingDates(bool isForwardImpulse, HashSet<int> pseudoShiftingActsOutput, ForwardPassOutput forwardOutput, ActivityInputs activity, TypedIndexArray<int> actRemStarts, TypedIndexArray<int> actRemFinishes, ProcessedCalendar calendar, int minToShift, Unit unitVar) {
        ValueTuple<int, int> newDates; int id; int newStart; int newFinish;
        // Subtracting 1 maps type code 1 to case 0, which shifts the remaining start, and type
        // code 2 to case 1, which shifts the remaining finish. Each of these uses the single
        // shifted date for both ends.
        switch ((activity.predsOffset_activityType & 7) - 1) {
            case 0:
            {
                id = activity.id;
                // Example: a remaining start at working time 500 shifted by 30 becomes
                // ToRealTimeStart(530).
                newStart = calendar.ToRealTimeStart(calendar.ToWorkingTime(actRemStarts.rawArrayUnsafe[id]) + minToShift);
                newDates = new ValueTuple<int, int>(newStart, newStart);
                break;
            }
            case 1:
            {
                id = activity.id;
                newStart = calendar.ToRealTimeFinish(calendar.ToWorkingTime(actRemFinishes.rawArrayUnsafe[id]) + minToShift);
                newDates = new ValueTuple<int, int>(newStart, newStart);
                break;
            }
            default:
            {
                id = activity.id;
                // Start and finish are shifted separately, and the finish is then held at or after
                // the start.
                newStart = calendar.ToRealTimeStart(calendar.ToWorkingTime(actRemStarts.rawArrayUnsafe[id]) + minToShift);
                newFinish = calendar.ToRealTimeFinish(calendar.ToWorkingTime(actRemFinishes.rawArrayUnsafe[id]) + minToShift);
                int finish;
                if (newStart < newFinish) { finish = newFinish; }
                else { finish = newStart; }
                newDates = new ValueTuple<int, int>(newStart, finish);
                break;
            }
        }
        newStart = newDates.Item1; newFinish = newDates.Item2;
        var oldPostALAPProjectFinish = forwardOutput.postALAPProjectFinish;
        int postALAPProjectFinish;
        // The post-ALAP finish only grows. An earlier shifted finish leaves it unchanged.
        if (oldPostALAPProjectFinish < newFinish) { postALAPProjectFinish = newFinish; }
        else { postALAPProjectFinish = oldPostALAPProjectFinish; }
        forwardOutput.postALAPProjectFinish = postALAPProjectFinish;
        actRemStarts.rawArrayUnsafe[id] = newStart;
        actRemFinishes.rawArrayUnsafe[id] = newFinish;
        // Shifted ids are collected only during a forward impulse.
        if (isForwardImpulse) {
            pseudoShiftingActsOutput.Add(activity.id);
        }
    }
}
