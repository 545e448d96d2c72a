/*
 * Runs the forward pass that fills each active activity's remaining early start and finish, its
 * status and the project finish. Activities are taken in topological order. Logical dates come
 * from the progress-override or retained-logic helpers; data date, actuals, milestone rules and
 * mandatory or other constraints then adjust them. After the pass, doALAPFinalizationAlternate can
 * optionally push ExpectedFinish activities later using their free working time, and it sets
 * postALAPProjectFinish. Several helpers share one dictionary of true remaining finishes, which
 * forwardPassP6 clears at the start of each pass.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
namespace Drarotro.Scheduling
{
    public static partial class Engine
    {
        /// <summary>
        /// For each not-started activity with an ExpectedFinish constraint, finds how many working
        /// minutes it can move later without passing any successor or the project finish, and
        /// shifts its remaining dates by that amount. It reads output.projectFinish, so that must
        /// be set first, and it writes output.postALAPProjectFinish at the end.
        /// </summary>
        internal static void doALAPFinalizationAlternate<T>(ScheduleInputs<T> schedule, bool isForwardImpulse, HashSet<int> pseudoShiftingActsOutput, ForwardPassOutput output)
        {
            int projectFinish;
            ActivityInputs activity;
            Calendars.ProcessedCalendar calendar;
            TypedIndexArray<int> remainingEarlyStarts;
            TypedIndexArray<int> remainingEarlyFinishes;
            TypedIndexArray<int> relDrivingDates;
            RelationshipInputs relationship;
            Drarotro.RelationshipType relType;
            int startGap;
            int successorDate;
            int linkGap;
            // A running maximum of the shifted finishes, seeded from the forward-pass project
            // finish.
            projectFinish = output.projectFinish;
            remainingEarlyStarts = output.actRemEarlyStarts;
            remainingEarlyFinishes = output.actRemEarlyFinishes;
            relDrivingDates = output.relDrivingDates;
            for (int index = schedule.activeActivityOffset; index <= schedule.topoSortedActivityIds.Length - 1; index++)
            {
                activity = schedule.activities.rawArrayUnsafe[schedule.topoSortedActivityIds[index]];
                // The constraint type is in the low three bits of exists_activityConstraint.
                // Started activities are skipped.
                if ((ActivityConstraintType)(activity.exists_activityConstraint & 7) == ActivityConstraintType.ExpectedFinish && activity.actualStart == int.MaxValue)
                {
                    calendar = schedule.calendars.rawArrayUnsafe[activity.calendarId];
                    // Both gaps start at int.MaxValue. With no counted successor, only the
                    // distance to the project finish limits the shift.
                    startGap = int.MaxValue;
                    int finishGap = int.MaxValue;
                    int succIndex = activity.succsOffset;
                    // A negative succsOffset means there are no successors. Otherwise the list is
                    // walked until a relationship marks the end.
                    while (succIndex >= 0)
                    {
                        relationship = schedule.successorRelationships[succIndex];
                        // The relationship type is in bits 25–26, and bits 0–24 hold the
                        // relationship id used to index relDrivingDates.
                        relType = (Drarotro.RelationshipType)((relationship.exists_ignored_hasLag_unused_isFinal_relType_id >> 25 & 3));
                        // A relationship counts only when its top bit is set and bit 30 is clear.
                        if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & -1073741824) == int.MinValue)
                        {
                            // Successors linked to their start (finish-to-start, start-to-start)
                            // are measured against their remaining early start. All others are
                            // measured against their remaining early finish.
                            switch (relType)
                            {
                                case Drarotro.RelationshipType.FinishToStart:
                                case Drarotro.RelationshipType.StartToStart:
                                    successorDate = remainingEarlyStarts.rawArrayUnsafe[relationship.relatedId];
                                    break;
                                default:
                                    successorDate = remainingEarlyFinishes.rawArrayUnsafe[relationship.relatedId];
                                    break;
                            }
                            switch (relType)
                            {
                                case Drarotro.RelationshipType.FinishToStart:
                                case Drarotro.RelationshipType.FinishToFinish:
                                    // The gap is the working minutes from the relationship's
                                    // stored driving date to the successor date. Links that leave
                                    // from this activity's finish narrow finishGap.
                                    linkGap = calendar.GetWorkingMinutesBetweenForPotentialNegativeStart(relDrivingDates.rawArrayUnsafe[relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 33554431], successorDate);

                                    finishGap = ((finishGap < linkGap) ? finishGap : linkGap);
                                    break;
                                default:
                                    // Links that leave from this activity's start narrow startGap.
                                    linkGap = calendar.GetWorkingMinutesBetweenForPotentialNegativeStart(relDrivingDates.rawArrayUnsafe[relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 33554431], successorDate);

                                    startGap = ((startGap < linkGap) ? startGap : linkGap);
                                    break;
                            }
                        }
                        succIndex++;
                        // Bit 27 marks the last relationship in this activity's list. The index
                        // still moves past it before the loop stops.
                        if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 134217728) != 0)
                        {
                            break;
                        }
                    }
                    // The slack to the project finish is measured from the activity's current
                    // remaining early finish to the forward-pass project finish, not to the
                    // running value.
                    int minutesToProjectFinish = calendar.GetWorkingMinutesBetween(remainingEarlyFinishes.rawArrayUnsafe[activity.id], output.projectFinish);

                    // For an activity with no actual start, the shift is the smallest of startGap,
                    // finishGap and the slack to the project finish. Example: gaps of 120 and 60
                    // with 90 minutes of slack give 60. A shift of zero or less leaves the
                    // activity where it is.
                    int minToShift = ((activity.actualStart < int.MaxValue) ? ((finishGap < minutesToProjectFinish) ? finishGap : minutesToProjectFinish) : ((((startGap < finishGap) ? startGap : finishGap) < minutesToProjectFinish) ? (((startGap < finishGap) ? startGap : finishGap)) : minutesToProjectFinish));
                    if (minToShift > 0)
                    {
                        ValueTuple<int, int> shiftedDates;
                        // Same branches as ApplyShiftedRemainingDates: type code 1 shifts the
                        // start only, type code 2 the finish only, and other types shift both and
                        // keep finish ≥ start.
                        switch ((activity.predsOffset_activityType & 7) - 1)
                        {
                            case 0:
                                int milestoneStart = calendar.ToRealTimeStart(calendar.ToWorkingTime(remainingEarlyStarts.rawArrayUnsafe[activity.id]) + minToShift);
                                shiftedDates = new ValueTuple<int, int>(milestoneStart, milestoneStart);
                                break;
                            case 1:
                                int milestoneFinish = calendar.ToRealTimeFinish(calendar.ToWorkingTime(remainingEarlyFinishes.rawArrayUnsafe[activity.id]) + minToShift);
                                shiftedDates = new ValueTuple<int, int>(milestoneFinish, milestoneFinish);
                                break;
                            default:
                                int shiftedStart = calendar.ToRealTimeStart(calendar.ToWorkingTime(remainingEarlyStarts.rawArrayUnsafe[activity.id]) + minToShift);
                                int shiftedFinish = calendar.ToRealTimeFinish(calendar.ToWorkingTime(remainingEarlyFinishes.rawArrayUnsafe[activity.id]) + minToShift);
                                shiftedDates = new ValueTuple<int, int>(shiftedStart, (shiftedStart >= shiftedFinish) ? shiftedStart : shiftedFinish);
                                break;
                        }
                        if (projectFinish < shiftedDates.Item2)
                        {
                            projectFinish = shiftedDates.Item2;
                        }
                        remainingEarlyStarts.rawArrayUnsafe[activity.id] = shiftedDates.Item1;
                        remainingEarlyFinishes.rawArrayUnsafe[activity.id] = shiftedDates.Item2;
                        if (isForwardImpulse)
                        {
                            pseudoShiftingActsOutput.Add(activity.id);
                        }
                    }
                }
            }
            // Set on every call, even when nothing moved, in which case it equals the project
            // finish.
            output.postALAPProjectFinish = projectFinish;
        }

        /// <summary>
        /// A finish milestone is placed directly. If finished, it sits at the later of the logical
        /// finish and the actual finish capped at the data date. If not, the later of the logical
        /// finish and the data date is moved to the next calendar start or finish. Other types are
        /// computed by LogicalWindowThunk.
        /// </summary>
        internal static ValueTuple<int, int> forwardPassComputePreconstrainedRemDates(int dataDate, int logicalStart, int logicalFinish, ActivityInputs activity, Drarotro.ActivityType activityType, Calendars.ProcessedCalendar calendar, int remDuration, Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug, bool isP6Mode, bool hasBackwardImpulse)
        {
            int milestoneDate;
            int cappedFinish;
            int actualFinish;
            if (activityType == Drarotro.ActivityType.FinishMilestone)
            {
                if (activity.isFinished)
                {
                    actualFinish = activity.actualFinish;
                    cappedFinish = ((dataDate < actualFinish) ? dataDate : actualFinish);
                    milestoneDate = ((logicalFinish < cappedFinish) ? cappedFinish : logicalFinish);
                }
                else
                {
                    milestoneDate = calendar.ShiftToNextStartOrFinish(((logicalFinish < dataDate) ? dataDate : logicalFinish));
                }
                return new ValueTuple<int, int>(milestoneDate, milestoneDate);
            }
            return new LogicalWindowThunk(dataDate, logicalStart, logicalFinish, activity, calendar, remDuration, trueRemFinishesForActivitiesAffectedByP6Bug, isP6Mode, hasBackwardImpulse).Invoke(null);
        }

        /// <summary>
        /// For a mandatory start, the constraint date, raised to the data date, fixes the start,
        /// and the finish follows from the remaining duration. Mandatory finish and every other
        /// constraint type are computed by their window thunks.
        /// </summary>
        public static ValueTuple<int, int> forwardPassComputeConstrainedRemDatesRetainedLogic(int dataDate, ActivityInputs activity, Drarotro.ActivityType activityType, ActivityConstraintType constraintType, Calendars.ProcessedCalendar calendar, int remDuration, int remStart, int remFinish, bool hasBackwardImpulse)
        {
            int constraintDate;
            int startWorkTime;
            int start;
            int durationFinish;
            if (constraintType == ActivityConstraintType.MandatoryStart)
            {
                // The constraint date is kept above the type bits: the sign bit is masked off and
                // the value shifted right by three.
                constraintDate = (activity.exists_activityConstraint & int.MaxValue) >> 3;
                startWorkTime = calendar.ToWorkingTime(((constraintDate < dataDate) ? dataDate : constraintDate));
                // With a backward impulse, the start snaps to the real-time finish of its working
                // time instead of the real-time start.
                start = (hasBackwardImpulse ? calendar.ToRealTimeFinish(startWorkTime) : calendar.ToRealTimeStart(startWorkTime));
                durationFinish = calendar.ToRealTimeFinish(startWorkTime + remDuration);
                // The duration-based finish is never allowed before the start.
                return new ValueTuple<int, int>(start, (start >= durationFinish) ? start : durationFinish);
            }
            return (constraintType == ActivityConstraintType.MandatoryFinish) ?
                new MandatoryFinishWindowThunk(dataDate, activity, activityType, calendar, remDuration, hasBackwardImpulse).Invoke(null) :
                new ConstrainedRemDatesGeneralThunk(dataDate, activity, activityType, constraintType, calendar, remDuration, remStart, remFinish, hasBackwardImpulse).Invoke(null);
        }

        /// <summary>
        /// Shared set passed when shifted ids are not collected. Callers in this code pass it only
        /// with isForwardImpulse false, so it is never added to.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        public static HashSet<int> emptyActIdsSet
        {
            get
            {
                return SchedulingDefaults.DefaultValues.EmptyActivityIds;
            }
        }

        /// <summary>
        /// Reconciles a logical start and finish for a not-milestone activity. It picks between a
        /// start-driven and a finish-driven window and then overrides both dates with capped
        /// actuals for finished activities.
        /// </summary>
        internal static ValueTuple<int, int> ComputeLogicalDatesWithFinish(int dataDate, Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug, ActivityInputs activity, Calendars.ProcessedCalendar calendar, int remDuration, int inputLogicalStart, int inputLogicalFinish, Unit unitVar)
        {
            int workingTime = calendar.ToWorkingTime(inputLogicalFinish);
            // The latest start that still meets the logical finish: working time of the finish
            // minus the remaining duration. It is int.MinValue when the finish is fewer working
            // minutes from zero than the duration.
            int finishDerivedStart = (workingTime < remDuration) ? int.MinValue : calendar.ToRealTimeStart(workingTime - remDuration);
            ValueTuple<int, int> remDates;
            // Start-driven when the logical start or the data date already lies at or past that
            // derived start. The activity then runs forward from the later of the two.
            if (inputLogicalStart >= finishDerivedStart || dataDate > finishDerivedStart)
            {
                int laterStart = (inputLogicalStart < dataDate) ? dataDate : inputLogicalStart;
                workingTime = calendar.ToWorkingTime(laterStart);
                int remStart = calendar.ToRealTimeStart(workingTime);
                int durationFinish = calendar.ToRealTimeFinish(workingTime + remDuration);
                int remFinish = (remStart < durationFinish) ? durationFinish : remStart;
                // Only when the logical start equals the derived start exactly: if the forward
                // finish differs from the finish moved to the next start or finish, the latter is
                // recorded per activity id.
                if (inputLogicalStart == finishDerivedStart)
                {
                    int trueFinish = calendar.ShiftToNextStartOrFinish(inputLogicalFinish);
                    if (remFinish != trueFinish)
                    {
                        // Dictionary.Add throws if the id is already present, and this can happen
                        // before the finished-activity check below.
                        trueRemFinishesForActivitiesAffectedByP6Bug.Add(activity.id, trueFinish);
                    }
                }
                remDates = new ValueTuple<int, int>(remStart, remFinish);
            }
            else
            {
                // Finish-driven: the activity starts at the derived start and ends at the adjusted
                // logical finish, never before that start.
                int constrainedFinish = calendar.ShiftToNextStartOrFinish(inputLogicalFinish);
                remDates = new ValueTuple<int, int>(finishDerivedStart, (finishDerivedStart < constrainedFinish) ? constrainedFinish : finishDerivedStart);
            }
            // Unfinished activities keep the computed window.
            if (activity.actualFinish >= int.MaxValue) return remDates;
            int actualStart = activity.actualStart;
            int cappedStart = (dataDate < actualStart) ? dataDate : actualStart;
            int actualFinish = activity.actualFinish;
            int cappedFinish = (dataDate < actualFinish) ? dataDate : actualFinish;
            // Finished activities take the later logical date, raised to the actual start and
            // actual finish, each capped at the data date.
            int laterLogicalDate = (inputLogicalStart < inputLogicalFinish) ? inputLogicalFinish : inputLogicalStart;
            return new ValueTuple<int, int>((laterLogicalDate < cappedStart) ? cappedStart : laterLogicalDate, (laterLogicalDate < cappedFinish) ? cappedFinish : laterLogicalDate);
        }

        /// <summary>
        /// An input logical finish of int.MinValue means there is no finish-side date. Then only
        /// the logical start, the data date and the actuals decide the window; otherwise
        /// ComputeLogicalDatesWithFinish handles it.
        /// </summary>
        internal static ValueTuple<int, int> ComputeLogicalDatesRetainedLogic(
            int dataDate, Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug, ActivityInputs activity,
            Calendars.ProcessedCalendar calendar, int remDuration, int inputLogicalStart, int inputLogicalFinish, Unit unitVar)
        {
            if (inputLogicalFinish <= int.MinValue)
                if (activity.actualFinish < int.MaxValue)
                {
                    int actualStart = activity.actualStart;
                    int cappedStart = (dataDate < actualStart) ? dataDate : actualStart;
                    int start = ((inputLogicalStart < cappedStart) ? cappedStart : inputLogicalStart);
                    int actualFinish = activity.actualFinish;
                    int cappedFinish = (dataDate < actualFinish) ? dataDate : actualFinish;
                    int finish = ((inputLogicalStart < cappedFinish) ? cappedFinish : inputLogicalStart);
                    return new ValueTuple<int, int>(start, finish);
                }
                else
                {
                    // Without actuals, the window starts at the later of the logical start and the
                    // data date, and the finish follows from the remaining duration, at least the
                    // start.
                    int workingStart = calendar.ToWorkingTime(((inputLogicalStart < dataDate) ? dataDate : inputLogicalStart));
                    int remStart = calendar.ToRealTimeStartUnsafe(workingStart);
                    int durationFinish = calendar.ToRealTimeFinish(workingStart + remDuration);
                    return new ValueTuple<int, int>(remStart, (remStart < durationFinish) ? durationFinish : remStart);
                }
            else
                return ComputeLogicalDatesWithFinish(dataDate, trueRemFinishesForActivitiesAffectedByP6Bug, activity, calendar, remDuration, inputLogicalStart, inputLogicalFinish, null);
        }

        /// <summary>
        /// Forward pass entry point. It fills remaining early dates and statuses for each active
        /// activity that has its exists bit set, in topological order, so predecessor results are
        /// already written when an activity's logical dates are computed.
        /// </summary>
        public static void forwardPassP6<T>(bool finalizeALAPs, ScheduleInputs<T> schedule, ForwardPassOutput output)
        {
            int dataDate = schedule.dataDate;
            output.inputDataDate = dataDate;
            TypedIndexArray<int> remainingEarlyStarts = output.actRemEarlyStarts;
            TypedIndexArray<int> remainingEarlyFinishes = output.actRemEarlyFinishes;
            TypedIndexArray<ActivityStatus> actStatuses = output.actStatuses;
            Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug = output.trueRemFinishesForActivitiesAffectedByP6Bug;
            // The dictionary is shared across passes, so stale entries are cleared before any
            // helper calls Add.
            trueRemFinishesForActivitiesAffectedByP6Bug.Clear();
            int projectFinish = 0;
            for (int index = schedule.activeActivityOffset; index <= schedule.topoSortedActivityIds.Length - 1; index++)
            {
                ActivityInputs activity = schedule.activities.rawArrayUnsafe[schedule.topoSortedActivityIds[index]];
                // The sign bit of exists_activityConstraint marks activities that take part in the
                // pass.
                if ((activity.exists_activityConstraint & int.MinValue) != 0)
                {
                    ValueTuple<int, int> dates;
                    if (schedule.useProgressOverride)
                    {
                        dates = computeLogicalDatesP6ProgressOverride(schedule, activity, output);
                    }
                    else
                    {
                        dates = computeLogicalDatesP6RetainedLogic(schedule, activity, output);
                    }
                    ValueTuple<int, int> overriddenLogicalDates;
                    ExternalEarlyStartDate externalEarlyStartDate;
                    int remStart;
                    int logicalStart = dates.Item1;
                    int logicalFinish = dates.Item2;
                    Drarotro.ActivityType activityType = (Drarotro.ActivityType)(activity.predsOffset_activityType & 7);
                    Calendars.ProcessedCalendar calendar = schedule.calendars.rawArrayUnsafe[activity.calendarId];
                    int remDuration = activity.remainingDuration;
                    // With progress override, a started activity drops its logical start: an
                    // explicit external early start is used, or int.MinValue when there is none. A
                    // finished activity drops its logical finish. An int.MinValue finish sends
                    // ComputeLogicalDatesRetainedLogic into its start-only branch.
                    if (schedule.useProgressOverride)
                    {
                        if (activity.actualStart < int.MaxValue)
                        {
                            // Flag value 2 in hasSuspension_hasExternalEarlyStart_isConstrained
                            // selects the external early start lookup.
                            if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 2) != 0)
                            {
                                externalEarlyStartDate = schedule.activityExternalEarlyStarts[activity.id];
                                overriddenLogicalDates = new ValueTuple<int, int>(externalEarlyStartDate.IsExplicit ? externalEarlyStartDate.Date : int.MinValue,
                                    (activity.actualFinish < int.MaxValue ? int.MinValue : logicalFinish));
                            }
                            else
                            {
                                overriddenLogicalDates = new ValueTuple<int, int>(int.MinValue,
                                    (activity.actualFinish < int.MaxValue ? int.MinValue : logicalFinish));
                            }
                        }
                        else
                        {
                            overriddenLogicalDates = new ValueTuple<int, int>(logicalStart,
                                (activity.actualFinish < int.MaxValue ? int.MinValue : logicalFinish));
                        }
                        dates = overriddenLogicalDates;
                    }
                    else
                    {
                        dates = new ValueTuple<int, int>(logicalStart, logicalFinish);
                    }
                    int start = dates.Item1;
                    int finish = dates.Item2;
                    int milestoneDate;
                    ValueTuple<int, int> remDates;
                    // Finish milestones use the same placement as
                    // forwardPassComputePreconstrainedRemDates.
                    if (activityType == Drarotro.ActivityType.FinishMilestone)
                    {
                        if (activity.actualFinish < int.MaxValue)
                        {
                            int actualFinish = activity.actualFinish;
                            int cappedFinish = (dataDate < actualFinish) ? dataDate : actualFinish;
                            milestoneDate = ((finish < cappedFinish) ? cappedFinish : finish);
                        }
                        else
                        {
                            int laterFinish = (finish < dataDate) ? dataDate : finish;
                            milestoneDate = calendar.ShiftToNextStartOrFinish(laterFinish);
                        }
                        remDates = new ValueTuple<int, int>(milestoneDate, milestoneDate);
                    }
                    else
                    {
                        remDates = ComputeLogicalDatesRetainedLogic(dataDate, trueRemFinishesForActivitiesAffectedByP6Bug, activity, calendar,
                            remDuration, start, finish, null);
                    }
                    start = remDates.Item1;
                    finish = remDates.Item2;
                    ValueTuple<int, int> constrainedDates;
                    // Constraints apply only when flag value 4 is set and the activity has no
                    // actual start. Otherwise the reconciled window stands.
                    if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 4) != 0 && activity.actualStart == int.MaxValue)
                    {
                        ActivityConstraintType constraintType = (ActivityConstraintType)(activity.exists_activityConstraint & 7);
                        if (constraintType == ActivityConstraintType.MandatoryStart)
                        {
                            // This is the mandatory-start path of
                            // forwardPassComputeConstrainedRemDatesRetainedLogic with no backward
                            // impulse.
                            int constraintDate = (activity.exists_activityConstraint & int.MaxValue) >> 3;
                            int workingStart = calendar.ToWorkingTime((constraintDate < dataDate) ? dataDate : constraintDate);
                            int constrainedStart = calendar.ToRealTimeStart(workingStart);
                            int durationFinish = calendar.ToRealTimeFinish(workingStart + remDuration);
                            constrainedDates = new ValueTuple<int, int>(constrainedStart, (constrainedStart < durationFinish) ? durationFinish : constrainedStart);
                        }
                        else if (constraintType == ActivityConstraintType.MandatoryFinish)
                        {
                            constrainedDates = new MandatoryFinishWindowThunk(dataDate, activity, activityType, calendar,
                                remDuration, false).Invoke(null);
                        }
                        else
                        {
                            // The general constraint thunk also receives the reconciled start and
                            // finish.
                            constrainedDates = new ConstrainedRemDatesGeneralThunk(dataDate, activity, activityType, constraintType, calendar,
                                remDuration, start, finish, false).Invoke(null);
                        }
                    }
                    else
                        constrainedDates = new ValueTuple<int, int>(start, finish);

                    remStart = constrainedDates.Item1;
                    int remFinish = constrainedDates.Item2;
                    int id = activity.id;
                    remainingEarlyStarts.rawArrayUnsafe[id] = remStart;
                    remainingEarlyFinishes.rawArrayUnsafe[id] = remFinish;
                    // A completed activity counts toward the project finish through its actual
                    // finish, not its remaining finish.
                    if (activity.actualFinish < int.MaxValue)
                    {
                        actStatuses.rawArrayUnsafe[id] = ActivityStatus.Completed;
                        projectFinish = ((projectFinish < activity.actualFinish) ? activity.actualFinish : projectFinish);
                    }
                    else
                    {
                        ActivityStatus activityStatus;
                        if (activity.actualStart >= int.MaxValue)
                        {
                            activityStatus = ActivityStatus.NotStarted;
                        }
                        else
                        {
                            activityStatus = ActivityStatus.InProgress;
                        }
                        actStatuses.rawArrayUnsafe[id] = activityStatus;
                        projectFinish = ((projectFinish < remFinish) ? remFinish : projectFinish);
                    }
                }
            }
            // Must be stored before ALAP finalization, which reads output.projectFinish.
            output.projectFinish = projectFinish;
            if (finalizeALAPs)
            {
                // The forward pass collects no shifted ids, so the shared empty set goes with
                // isForwardImpulse false.
                doALAPFinalizationAlternate(schedule, false, emptyActIdsSet, output);
                return;
            }
            // Without finalization, the post-ALAP finish is just the project finish.
            output.postALAPProjectFinish = output.projectFinish;
        }

        /// <summary>
        /// Same start- or finish-driven choice as ComputeLogicalDatesWithFinish. With a backward
        /// impulse, the derived start and the start-driven start snap to real-time finishes. For
        /// finished activities, the start is raised from the logical start rather than from the
        /// later logical date.
        /// </summary>
        internal static ValueTuple<int, int> ComputeLogicalDatesBackwardImpulse(int dataDate, Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug, ActivityInputs activity, int logicalStart, int logicalFinish, Calendars.ProcessedCalendar calendar, int remDuration, bool hasBackwardImpulse, Unit unitVar)
        {
            int workingTime = calendar.ToWorkingTime(logicalFinish);
            int finishDerivedStart;
            if (workingTime < remDuration)
            {
                finishDerivedStart = int.MinValue;
            }
            else
            {
                // int.MinValue again stands for a derived start before working time zero. Example:
                // a finish at working time 100 with duration 120 gives int.MinValue, so the
                // start-driven branch is taken.
                finishDerivedStart = hasBackwardImpulse ? calendar.ToRealTimeFinish(workingTime - remDuration) : calendar.ToRealTimeStart(workingTime - remDuration);
            }
            ValueTuple<int, int> remDates;
            if (logicalStart >= finishDerivedStart || dataDate > finishDerivedStart)
            {
                workingTime = calendar.ToWorkingTime((logicalStart < dataDate) ? dataDate : logicalStart);
                int remStart = hasBackwardImpulse ? calendar.ToRealTimeFinish(workingTime) : calendar.ToRealTimeStart(workingTime);
                int durationFinish = calendar.ToRealTimeFinish(workingTime + remDuration);
                int remFinish = (remStart < durationFinish) ? durationFinish : remStart;
                // As in ComputeLogicalDatesWithFinish, an exact match records a differing true
                // finish, and Add throws on an id that is already present.
                if (logicalStart == finishDerivedStart)
                {
                    int trueFinish = calendar.ShiftToNextStartOrFinish(logicalFinish);
                    if (remFinish != trueFinish)
                    {
                        trueRemFinishesForActivitiesAffectedByP6Bug.Add(activity.id, trueFinish);
                    }
                }
                remDates = new ValueTuple<int, int>(remStart, remFinish);
            }
            else
            {
                int constrainedFinish = calendar.ShiftToNextStartOrFinish(logicalFinish);
                remDates = new ValueTuple<int, int>(finishDerivedStart, (finishDerivedStart < constrainedFinish) ? constrainedFinish : finishDerivedStart);
            }
            if (activity.actualFinish >= int.MaxValue) return remDates;
            int cappedStart = (dataDate < activity.actualStart) ? dataDate : activity.actualStart;
            int cappedFinish = (dataDate < activity.actualFinish) ? dataDate : activity.actualFinish;
            int laterLogicalDate = (logicalStart < logicalFinish) ? logicalFinish : logicalStart;
            // The finish is raised from the later logical date, and the start only from the
            // logical start.
            return new ValueTuple<int, int>((logicalStart < cappedStart) ? cappedStart : logicalStart, (laterLogicalDate < cappedFinish) ? cappedFinish : laterLogicalDate);
        }

        /// <summary>
        /// Dispatches on the logical finish. If it is above int.MinValue,
        /// ComputeLogicalDatesBackwardImpulse handles it. If not, a finished activity gets its
        /// capped actuals against the logical start, and an unfinished one runs forward from the
        /// later of logical start and data date.
        /// </summary>
        internal static ValueTuple<int, int> ComputeLogicalDatesBackwardImpulseGuarded(int dataDate, Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug, ActivityInputs activity, int logicalStart, int logicalFinish, Calendars.ProcessedCalendar calendar, int remDuration, bool hasBackwardImpulse, Unit unitVar)
        {
            if (logicalFinish > int.MinValue)
            {
                return ComputeLogicalDatesBackwardImpulse(dataDate, trueRemFinishesForActivitiesAffectedByP6Bug, activity, logicalStart, logicalFinish, calendar, remDuration, hasBackwardImpulse, null);
            }
            if (activity.actualFinish < int.MaxValue)
            {
                int cappedStart = (dataDate < activity.actualStart) ? dataDate : activity.actualStart;
                int cappedFinish = (dataDate < activity.actualFinish) ? dataDate : activity.actualFinish;
                return new ValueTuple<int, int>((logicalStart < cappedStart) ? cappedStart : logicalStart, (logicalStart < cappedFinish) ? cappedFinish : logicalStart);
            }
            int workingStart = calendar.ToWorkingTime((logicalStart < dataDate) ? dataDate : logicalStart);
            // The backward impulse picks the real-time finish of the start's working time, and
            // without it the real-time start is used.
            int remStart = hasBackwardImpulse ? calendar.ToRealTimeFinishUnsafe(workingStart) : calendar.ToRealTimeStartUnsafe(workingStart);
            int durationFinish = calendar.ToRealTimeFinish(workingStart + remDuration);
            return new ValueTuple<int, int>(remStart, (remStart < durationFinish) ? durationFinish : remStart);
        }
    }
}
