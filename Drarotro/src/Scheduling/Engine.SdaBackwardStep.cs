/*
 * Computes one activity's part of the backward pass. For each link to a successor it records
 * whether the link drives and how much float it has, then sets the activity's own late dates,
 * total floats and criticality flags. The main method walks the activity's successor
 * relationships, which are stored one after another from activity.succsOffset up to the record
 * carrying the final bit. As it goes, it folds each successor's late dates, shifted back by any
 * lag on this activity's calendar, into running minimums. Those minimums decide how far
 * ApplyShiftedRemainingDates may move an expected-finish activity, and they become the limits
 * handed to computeActivityLateDates. It reads values that this same method writes for successor
 * activities, so results depend on successors being handled first. A target activity is instead
 * pinned at zero float by SetInitialLateDates.
 */
namespace Drarotro.Scheduling
{
    using System;
    using System.Collections.Generic;
    using Microsoft.FSharp.Core;
    using UtilFs.Collections;

    public static partial class Engine
    {
        /// <summary>
        /// Writes relIsDriving and relTotalFloat for every successor link, then the activity's
        /// logical late start. It may shift an unstarted expected-finish activity later, then
        /// either pins the target activity or writes late dates, floats and criticality flags. When
        /// targetActivityId is None, floats are also bounded by forwardOutput.projectFinish.
        /// </summary>
        internal static void backwardPassProcessActivitySDARetainedLogic<T>(FSharpValueOption<int> targetActivityId, ScheduleInputs<T> schedule, ScheduleCalculationBuffers buffers, bool isForwardImpulse, HashSet<int> pseudoShiftingActsOutput, ForwardPassOutput forwardOutput, BackwardPassOutput backwardOutput, ActivityInputs activity)
        {
            // The early start and finish arrays are handed to ApplyShiftedRemainingDates and read
            // again after the shift, so later steps see the shifted dates.
            TypedIndexArray<int> actEarlyStarts = forwardOutput.actRemEarlyStarts;
            TypedIndexArray<int> actEarlyFinishes = forwardOutput.actRemEarlyFinishes;
            TypedIndexArray<bool> relDrivingDateIsActive = forwardOutput.relDrivingDateIsActive;
            TypedIndexArray<InstantWithStability> actLogicalLateStarts = backwardOutput.actLogicalLateStarts;
            TypedIndexArray<InstantWithStability> actLateStarts = backwardOutput.actRemLateStarts;
            TypedIndexArray<InstantWithStability> actLateFinishes = backwardOutput.actRemLateFinishes;
            TypedIndexArray<bool> actTotalFloatDrivenByProjectFinish = backwardOutput.actTotalFloatDrivenByProjectFinish;
            TypedIndexArray<int> actStartTotalFloats = backwardOutput.actStartTotalFloats;
            TypedIndexArray<int> actFinishTotalFloats = backwardOutput.actFinishTotalFloats;
            TypedIndexArray<bool> actStartIsWeaklyCritical = backwardOutput.actStartIsWeaklyCritical;
            TypedIndexArray<bool> actFinishIsWeaklyCritical = backwardOutput.actFinishIsWeaklyCritical;
            TypedIndexArray<int> actStartWeakCriticalityCutoff = backwardOutput.actStartWeakCriticalityCutoff;

            // This scratch array is written for the current activity near the end of the method
            // and read for successor activities inside the loop.
            TypedIndexArray<int> actBackwardRemStarts = buffers.actBackwardRemStarts;
            TypedIndexArray<bool> relIsDriving = backwardOutput.relIsDriving;
            TypedIndexArray<int> relTotalFloat = backwardOutput.relTotalFloat;
            TypedIndexArray<int> relDrivingDates = forwardOutput.relDrivingDates;

            TypedIndexArray<int> relRemLags = schedule.remLags;

            // Keyed by activity id; an entry replaces a successor's early finish when a
            // finish-side link is measured.
            Dictionary<int, int> trueRemFinishesForActsAffectedByP6Bug = forwardOutput.trueRemFinishesForActivitiesAffectedByP6Bug;

            // Lags, link floats and activity floats are counted on this activity's calendar; the
            // successor's calendar is used only for the driving test and for snapping the
            // successor's finish.
            Calendars.ProcessedCalendar calendar = schedule.calendars.rawArrayUnsafe[activity.calendarId];
            // Every running minimum starts at "no limit". With no live links,
            // minStartSideSuccessorStart stays int.MaxValue, so the Math.Min for a started
            // activity just returns its early start.
            int minStartSideSuccessorStart = int.MaxValue;
            int minStartSideSuccessorCutoff = int.MaxValue;
            InstantWithStability startCutoff = InstantWithStability.MaxValue;
            InstantWithStability finishCutoff = InstantWithStability.MaxValue;

            bool startIsDriven = false;
            bool finishIsDriven = false;
            // These hold the smallest working-minute gap, over all links of one side, between a
            // link's driving date and the successor's backward start; they bound the
            // expected-finish shift.
            int startGap = int.MaxValue;
            int finishGap = int.MaxValue;

            // A negative offset means the activity has no successor relationships and the loop is
            // skipped. Otherwise the first record is always read before the final bit is tested.
            bool hasMoreSuccessorRelationships = activity.succsOffset >= 0;
            int succIndex = activity.succsOffset;
            while (hasMoreSuccessorRelationships)
            {
                RelationshipInputs relationship = schedule.successorRelationships[succIndex];
                // The low 25 bits (mask 2^25 − 1) index the per-relationship arrays, while
                // relationship.relatedId indexes activities.
                int relId = relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 33554431;

                // exists bit set, ignored bit clear
                if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & unchecked((int)0xC0000000)) == int.MinValue)
                {
                    // Bits 25 and 26 hold the relationship type, so the value is 0 to 3.
                    Drarotro.RelationshipType relationshipType = (Drarotro.RelationshipType)((relationship.exists_ignored_hasLag_unused_isFinal_relType_id >> 25) & 3);
                    ActivityInputs successorActivity = schedule.activities.rawArrayUnsafe[relationship.relatedId];

                    // The low three bits of exists_activityConstraint give the constraint type.
                    ActivityConstraintType successorConstraint = (ActivityConstraintType)(successorActivity.exists_activityConstraint & 0b111);

                    // A link into a mandatory-constrained successor gets unlimited float and is
                    // never driving, and it adds nothing to the running minimums.
                    if (successorConstraint == ActivityConstraintType.MandatoryStart || successorConstraint == ActivityConstraintType.MandatoryFinish)
                    {
                        relTotalFloat.rawArrayUnsafe[relId] = int.MaxValue;
                        relIsDriving.rawArrayUnsafe[relId] = false;
                    }
                    else
                    {
                        Calendars.ProcessedCalendar successorCalendar = schedule.calendars.rawArrayUnsafe[successorActivity.calendarId];

                        int successorDate;
                        InstantWithStability ceiling;
                        int cutoff;
                        // Chooses the successor dates the link is measured against. Start-side
                        // links use the successor's backward start, the earlier of its late start
                        // and logical late start, and its start cutoff. Other types use dates from
                        // the successor's finish.
                        switch (relationshipType)
                        {
                            case Drarotro.RelationshipType.FinishToStart:
                            case Drarotro.RelationshipType.StartToStart:
                                successorDate = actBackwardRemStarts.rawArrayUnsafe[relationship.relatedId];
                                ceiling = MinInstant(actLateStarts.rawArrayUnsafe[relationship.relatedId], actLogicalLateStarts.rawArrayUnsafe[relationship.relatedId]);
                                cutoff = actStartWeakCriticalityCutoff.rawArrayUnsafe[relationship.relatedId];
                                break;
                            default:
                            {
                                int successorRemFinish = actEarlyFinishes.rawArrayUnsafe[relationship.relatedId];
                                // The successor counts as driven when its finish is weakly
                                // critical, or when its start is weakly critical and it has no
                                // actual start (actualStart of int.MaxValue).
                                bool successorIsDriven =
                                    (actStartIsWeaklyCritical.rawArrayUnsafe[relationship.relatedId] && !(successorActivity.actualStart < int.MaxValue)) ||
                                    actFinishIsWeaklyCritical.rawArrayUnsafe[relationship.relatedId];

                                // When driven, the successor's early finish is rounded through
                                // working time to a real-time finish; otherwise int.MaxValue means
                                // no limit.
                                int successorFinishCutoff = successorIsDriven
                                    ? successorCalendar.ToRealTimeFinishUnsafe(successorCalendar.ToWorkingTimeUnsafe(successorRemFinish))
                                    : int.MaxValue;

                                // An entry overrides the early finish. The ceiling becomes the
                                // later of that stable instant and the successor's late finish;
                                // for example, entry 500 and late finish 480 gives 500.
                                if (trueRemFinishesForActsAffectedByP6Bug.TryGetValue(relationship.relatedId, out int trueFinish))
                                {
                                    InstantWithStability trueFinishInstant = InstantWithStability.CreateNoMaxValue(trueFinish, true);
                                    successorDate = trueFinish;
                                    ceiling = MaxInstant(trueFinishInstant, actLateFinishes.rawArrayUnsafe[relationship.relatedId]);
                                }
                                else
                                {
                                    successorDate = successorRemFinish;
                                    ceiling = actLateFinishes.rawArrayUnsafe[relationship.relatedId];
                                }
                                cutoff = successorFinishCutoff;
                                break;
                            }
                        }

                        // With the hasLag bit (0x20000000) set and a nonzero lag, the lag in
                        // working minutes is subtracted from the ceiling. An unlimited ceiling is
                        // left as is, so "no limit" never turns into a finite date.
                        InstantWithStability laggedCeiling;
                        if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 0x20000000) != 0)
                        {
                            int remLag = relRemLags.rawArrayUnsafe[relId];
                            if (remLag == 0 || ceiling.IsMaxValue)
                            {
                                laggedCeiling = ceiling;
                            }
                            else
                            {
                                // The ceiling is converted on this activity's calendar. For
                                // example, working minute 1000 with lag 120 gives 880. A stable
                                // ceiling then maps back to a real-time start and an unstable one
                                // to a real-time finish, and its stability flag is kept.
                                int ceilingWorkingTime = calendar.ToWorkingTime(ceiling.Instant);
                                laggedCeiling = ceiling.IsStable
                                    ? InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeStart(ceilingWorkingTime - remLag), true)
                                    : InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinish(ceilingWorkingTime - remLag), false);
                            }
                        }
                        else
                        {
                            laggedCeiling = ceiling;
                        }

                        int relDrivingDate = relDrivingDates.rawArrayUnsafe[relId];
                        // The link drives when the working-minute count on the successor's
                        // calendar from the driving date to the successor's backward start is zero
                        // or less, that is, when the driving date has reached that start.
                        relIsDriving.rawArrayUnsafe[relId] = successorCalendar.GetWorkingMinutesBetweenForPotentialNegativeStart(relDrivingDate, successorDate) <= 0;

                        int relationshipTotalFloat;
                        // Folds the link into the running state. FS and FF links update the
                        // finish-named accumulators, SS links are excluded by the guarded case,
                        // and every other type updates the start-named ones.
                        switch (relationshipType)
                        {
                            case Drarotro.RelationshipType.FinishToStart:
                            case Drarotro.RelationshipType.FinishToFinish:
                            {
                                finishCutoff = MinInstant(finishCutoff, laggedCeiling);

                                // The gap from the driving date to the unlagged backward start
                                // feeds the shift bound; the float uses the unlagged ceiling, with
                                // an unlimited ceiling giving int.MaxValue.
                                int gap = calendar.GetWorkingMinutesBetweenForPotentialNegativeStart(relDrivingDate, successorDate);
                                int relFloat = ceiling.IsMaxValue
                                    ? int.MaxValue
                                    : calendar.GetWorkingMinutesBetweenForPotentialNegativeStart(relDrivingDate, ceiling.Instant);

                                finishGap = Math.Min(finishGap, gap);

                                // Once any link sets this flag it stays set. Because
                                // cutoff may be int.MaxValue, such a link can only
                                // set it if its driving date is int.MaxValue as well.
                                finishIsDriven = finishIsDriven ||
                                    (relDrivingDate >= cutoff && relDrivingDateIsActive.rawArrayUnsafe[relId]);

                                relationshipTotalFloat = relFloat;
                                break;
                            }
                            // For a started activity under ignoreRetainedLogicForStartToStart, an
                            // SS link gets unlimited float and updates none of the accumulators,
                            // though relIsDriving was already written for it.
                            case Drarotro.RelationshipType.StartToStart when schedule.ignoreRetainedLogicForStartToStart && activity.actualStart < int.MaxValue:
                                relationshipTotalFloat = int.MaxValue;
                                break;
                            default:
                            {
                                // Reached by SS links not caught by the guard above and by every
                                // type other than FS and FF.
                                minStartSideSuccessorStart = Math.Min(minStartSideSuccessorStart, successorDate);

                                int laggedCutoff;
                                if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 0x20000000) != 0)
                                {
                                    int remLag = relRemLags.rawArrayUnsafe[relId];
                                    // The lag is applied as above, but the result is always
                                    // converted as a real-time start; a zero lag or an unlimited
                                    // value passes through unchanged.
                                    laggedCutoff = remLag == 0 || cutoff == int.MaxValue
                                        ? cutoff
                                        : calendar.ToRealTimeStart(calendar.ToWorkingTime(cutoff) - remLag);
                                }
                                else
                                {
                                    laggedCutoff = cutoff;
                                }

                                minStartSideSuccessorCutoff = Math.Min(minStartSideSuccessorCutoff, laggedCutoff);
                                startCutoff = MinInstant(startCutoff, laggedCeiling);

                                int gap = calendar.GetWorkingMinutesBetweenForPotentialNegativeStart(relDrivingDate, successorDate);
                                int relFloat = ceiling.IsMaxValue
                                    ? int.MaxValue
                                    : calendar.GetWorkingMinutesBetweenForPotentialNegativeStart(relDrivingDate, ceiling.Instant);

                                startGap = Math.Min(startGap, gap);

                                // The driving test mirrors the finish side: the driving date at or
                                // after the successor's cutoff, and marked active by the forward
                                // pass.
                                startIsDriven = startIsDriven ||
                                    (relDrivingDate >= cutoff && relDrivingDateIsActive.rawArrayUnsafe[relId]);

                                relationshipTotalFloat = relFloat;
                                break;
                            }
                        }
                        // The same value is used for both link sides: working minutes from the
                        // driving date to the unlagged ceiling.
                        relTotalFloat.rawArrayUnsafe[relId] = relationshipTotalFloat;
                    }
                }
                else
                {
                    // Links whose exists bit is clear or whose ignored bit is set get unlimited
                    // float and are never driving.
                    relTotalFloat.rawArrayUnsafe[relId] = int.MaxValue;
                    relIsDriving.rawArrayUnsafe[relId] = false;
                }

                // The index moves on before the final bit is tested, so consecutive records are
                // read until the flagged one.
                succIndex = succIndex + 1;
                // the final bit marks the last successor relationship of the activity
                hasMoreSuccessorRelationships = (relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 0x08000000) == 0;
            }

            // The smallest lagged ceiling over start-side links is stored here; other activities
            // read it when this activity is their successor.
            actLogicalLateStarts.rawArrayUnsafe[activity.id] = startCutoff;

            // Only unstarted expected-finish activities shift. The amount is the smallest of the
            // two gap minimums and the working minutes from early finish to project finish. For
            // example, gaps 240 and 600 with 180 minutes left gives 180; with no links, the shift
            // is just the minutes to project finish. Zero or less moves nothing.
            if ((ActivityConstraintType)(activity.exists_activityConstraint & 0b111) == ActivityConstraintType.ExpectedFinish && !(activity.actualStart < int.MaxValue))
            {
                int minutesToProjectFinish = calendar.GetWorkingMinutesBetween(actEarlyFinishes.rawArrayUnsafe[activity.id], forwardOutput.projectFinish);
                int minToShift = Math.Min(Math.Min(startGap, finishGap), minutesToProjectFinish);
                if (minToShift > 0)
                {
                    ApplyShiftedRemainingDates(isForwardImpulse, pseudoShiftingActsOutput, forwardOutput, activity, actEarlyStarts, actEarlyFinishes, calendar, minToShift, null);
                }
            }

            // Read after the possible shift so floats and cutoffs use the shifted dates.
            int actEarlyStart = actEarlyStarts.rawArrayUnsafe[activity.id];
            int actEarlyFinish = actEarlyFinishes.rawArrayUnsafe[activity.id];
            ActivityType activityType = (ActivityType)(activity.predsOffset_activityType & 0b111);
            bool hasTargetActivity = targetActivityId.IsSome;

            // The target activity's backward start is its early start, capped by the start-side
            // minimum once it has started. Its cutoff is the early start rounded to a real-time
            // finish. SetInitialLateDates then gives it zero floats, and the early return skips
            // the late-date computation.
            if (hasTargetActivity && targetActivityId.Value == activity.id)
            {
                actBackwardRemStarts.rawArrayUnsafe[activity.id] = activity.actualStart < int.MaxValue
                    ? Math.Min(actEarlyStart, minStartSideSuccessorStart)
                    : actEarlyStart;
                actStartWeakCriticalityCutoff.rawArrayUnsafe[activity.id] = calendar.ToRealTimeFinishUnsafe(calendar.ToWorkingTimeUnsafe(actEarlyStart));
                SetInitialLateDates(forwardOutput, activity, actLateStarts, actLateFinishes, actTotalFloatDrivenByProjectFinish, actStartTotalFloats, actFinishTotalFloats, actStartIsWeaklyCritical, actFinishIsWeaklyCritical, calendar, actEarlyStart, null);
                return;
            }

            actTotalFloatDrivenByProjectFinish.rawArrayUnsafe[activity.id] = false;
            actStartIsWeaklyCritical.rawArrayUnsafe[activity.id] = startIsDriven;
            // Without a target, an activity finishing exactly at project finish is weakly critical
            // at its finish even if no link drives it.
            bool finishIsWeaklyCritical = finishIsDriven || (!hasTargetActivity && actEarlyFinish == forwardOutput.projectFinish);
            actFinishIsWeaklyCritical.rawArrayUnsafe[activity.id] = finishIsWeaklyCritical;

            // A finite cutoff, the early start rounded to a real-time finish, is kept only if the
            // start is driven, or if the finish is weakly critical and the activity is unfinished
            // or has equal early start and finish; otherwise int.MaxValue.
            int ownCutoff =
                startIsDriven || (finishIsWeaklyCritical && (!(activity.actualFinish < int.MaxValue) || actEarlyStart == actEarlyFinish))
                    ? calendar.ToRealTimeFinishUnsafe(calendar.ToWorkingTimeUnsafe(actEarlyStart))
                    : int.MaxValue;

            (int backwardRemStart, int weakCriticalityCutoff) = activity.actualStart < int.MaxValue
                ? (Math.Min(actEarlyStart, minStartSideSuccessorStart), Math.Min(ownCutoff, minStartSideSuccessorCutoff))
                : (actEarlyStart, ownCutoff);
            // For a started activity both stored values are capped by the start-side minimums from
            // the loop; predecessors read them as this successor's backward start and cutoff.
            actBackwardRemStarts.rawArrayUnsafe[activity.id] = backwardRemStart;
            actStartWeakCriticalityCutoff.rawArrayUnsafe[activity.id] = weakCriticalityCutoff;

            // A started activity drops its successor-driven start limit, so only finish-side
            // limits remain.
            InstantWithStability startLimit = activity.actualStart < int.MaxValue
                ? InstantWithStability.MaxValue
                : startCutoff;

            InstantWithStability lateStartLimit;
            InstantWithStability lateFinishLimit;
            // Builds the limits for computeActivityLateDates. Start milestones put every limit on
            // the start, finish milestones put it on the finish, and other types split them.
            if (hasTargetActivity)
            {
                if (activityType == ActivityType.StartMilestone)
                {
                    lateStartLimit = MinInstant(startLimit, finishCutoff);
                    lateFinishLimit = InstantWithStability.MaxValue;
                }
                else if (activityType == ActivityType.FinishMilestone)
                {
                    lateStartLimit = InstantWithStability.MaxValue;
                    lateFinishLimit = MinInstant(startLimit, finishCutoff);
                }
                else
                {
                    lateStartLimit = startLimit;
                    lateFinishLimit = finishCutoff;
                }
            }
            else
            {
                // Without a target, project finish is a stable bound too; for example, a task with
                // project finish P and finish cutoff C gets a late finish limit of min(P, C).
                InstantWithStability projectFinishInstant = InstantWithStability.CreateNoMaxValue(forwardOutput.projectFinish, true);
                if (activityType == ActivityType.StartMilestone)
                {
                    lateStartLimit = MinInstant(MinInstant(startLimit, projectFinishInstant), finishCutoff);
                    lateFinishLimit = InstantWithStability.MaxValue;
                }
                else if (activityType == ActivityType.FinishMilestone)
                {
                    lateStartLimit = InstantWithStability.MaxValue;
                    lateFinishLimit = MinInstant(MinInstant(startLimit, projectFinishInstant), finishCutoff);
                }
                else
                {
                    lateStartLimit = startLimit;
                    lateFinishLimit = MinInstant(projectFinishInstant, finishCutoff);
                }
            }

            (InstantWithStability actRemLateStart, InstantWithStability actRemLateFinish) =
                computeActivityLateDates<T>(schedule, activity, (lateStartLimit, lateFinishLimit));
            // Stores the late dates computed from those limits, so predecessors processed later
            // read them.
            actLateStarts.rawArrayUnsafe[activity.id] = actRemLateStart;
            actLateFinishes.rawArrayUnsafe[activity.id] = actRemLateFinish;

            // Floats are working minutes on the activity's calendar from early to late date; an
            // unlimited late date gives int.MaxValue float.
            int startTotalFloat = actRemLateStart.IsMaxValue ? int.MaxValue : calendar.GetWorkingMinutesBetween(actEarlyStart, actRemLateStart.Instant);
            int finishTotalFloat = actRemLateFinish.IsMaxValue ? int.MaxValue : calendar.GetWorkingMinutesBetween(actEarlyFinish, actRemLateFinish.Instant);

            if (!hasTargetActivity)
            {
                // Working minutes to project finish cap the finish float; for example, finish
                // float 900 with 300 minutes left gives 300.
                int projectFinishFloat = calendar.GetWorkingMinutesBetween(actEarlyFinish, forwardOutput.projectFinish);
                finishTotalFloat = Math.Min(projectFinishFloat, finishTotalFloat);
                actTotalFloatDrivenByProjectFinish.rawArrayUnsafe[activity.id] = projectFinishFloat <= Math.Min(startTotalFloat, finishTotalFloat);
            }

            actStartTotalFloats.rawArrayUnsafe[activity.id] = startTotalFloat;
            actFinishTotalFloats.rawArrayUnsafe[activity.id] = finishTotalFloat;
        }

        /// <summary>
        /// Moves an activity's remaining dates later by minToShift working minutes on its calendar.
        /// Starts map back as real-time starts and finishes as real-time finishes. A milestone
        /// moves its one date and copies it to the other. The shifted finish raises
        /// postALAPProjectFinish if it is later.
        /// </summary>
        internal static void ShiftActivityRemainingDates(ForwardPassOutput forwardOutput, ActivityInputs activity, TypedIndexArray<int> actRemStarts, TypedIndexArray<int> actRemFinishes, Calendars.ProcessedCalendar calendar, int minToShift, Unit unitVar)
        {
            int newRemStartInstant;
            int newRemFinishInstant;
            switch ((ActivityType)(activity.predsOffset_activityType & 0b111))
            {
                case ActivityType.StartMilestone:
                    newRemStartInstant = calendar.ToRealTimeStart(calendar.ToWorkingTime(actRemStarts.rawArrayUnsafe[activity.id]) + minToShift);
                    newRemFinishInstant = newRemStartInstant;
                    break;
                case ActivityType.FinishMilestone:
                    newRemFinishInstant = calendar.ToRealTimeFinish(calendar.ToWorkingTime(actRemFinishes.rawArrayUnsafe[activity.id]) + minToShift);
                    newRemStartInstant = newRemFinishInstant;
                    break;
                default:
                    newRemStartInstant = calendar.ToRealTimeStart(calendar.ToWorkingTime(actRemStarts.rawArrayUnsafe[activity.id]) + minToShift);
                    int newRemFinishWithMovedStart = calendar.ToRealTimeFinish(calendar.ToWorkingTime(actRemFinishes.rawArrayUnsafe[activity.id]) + minToShift);
                    // Taking the later of the two keeps the shifted finish from falling before the
                    // shifted start.
                    newRemFinishInstant = Math.Max(newRemStartInstant, newRemFinishWithMovedStart);
                    break;
            }
            // postALAPProjectFinish only ever grows here.
            forwardOutput.postALAPProjectFinish = Math.Max(forwardOutput.postALAPProjectFinish, newRemFinishInstant);
            actRemStarts.rawArrayUnsafe[activity.id] = newRemStartInstant;
            actRemFinishes.rawArrayUnsafe[activity.id] = newRemFinishInstant;
        }

        /// <summary>
        /// Pins an activity at zero float, with both criticality flags set and project-finish
        /// driving cleared. A finished activity gets no late dates, and a finish milestone gets its
        /// early finish as both late dates, marked stable. Other types start at remStart and finish
        /// at their early finish.
        /// </summary>
        internal static void SetInitialLateDates(ForwardPassOutput forwardOutput, ActivityInputs activity, TypedIndexArray<InstantWithStability> actLateStarts, TypedIndexArray<InstantWithStability> actLateFinishes, TypedIndexArray<bool> actTotalFloatDrivenByProjectFinish, TypedIndexArray<int> actStartTotalFloats, TypedIndexArray<int> actFinishTotalFloats, TypedIndexArray<bool> actStartIsWeaklyCritical, TypedIndexArray<bool> actFinishIsWeaklyCritical, Calendars.ProcessedCalendar calendar, int remStart, Unit unitVar)
        {
            actTotalFloatDrivenByProjectFinish.rawArrayUnsafe[activity.id] = false;
            actStartTotalFloats.rawArrayUnsafe[activity.id] = 0;
            actFinishTotalFloats.rawArrayUnsafe[activity.id] = 0;
            actStartIsWeaklyCritical.rawArrayUnsafe[activity.id] = true;
            actFinishIsWeaklyCritical.rawArrayUnsafe[activity.id] = true;

            ActivityType activityType = (ActivityType)(activity.predsOffset_activityType & 0b111);
            InstantWithStability lateStart;
            InstantWithStability lateFinish;
            if (activity.actualFinish < int.MaxValue)
            {
                lateStart = InstantWithStability.MaxValue;
                lateFinish = InstantWithStability.MaxValue;
            }
            else if (activityType == ActivityType.FinishMilestone)
            {
                lateFinish = InstantWithStability.CreateNoMaxValue(forwardOutput.actRemEarlyFinishes.rawArrayUnsafe[activity.id], true);
                lateStart = lateFinish;
            }
            else
            {
                // remStart counts as stable only if the round trip through working time returns it
                // unchanged, for example when it already lies on a working-time start.
                bool stable = calendar.ToRealTimeStartUnsafe(calendar.ToWorkingTime(remStart)) == remStart;
                lateStart = InstantWithStability.CreateNoMaxValue(remStart, stable);
                // Zero remaining duration or a start milestone makes the late finish equal the
                // late start.
                lateFinish = activity.remainingDuration == 0 || activityType == ActivityType.StartMilestone
                    ? lateStart
                    : InstantWithStability.CreateNoMaxValue(forwardOutput.actRemEarlyFinishes.rawArrayUnsafe[activity.id], stable);
            }

            actLateStarts.rawArrayUnsafe[activity.id] = lateStart;
            actLateFinishes.rawArrayUnsafe[activity.id] = lateFinish;
        }

        /// <summary>
        /// Returns x only when it compares strictly lower; on a tie y is returned.
        /// </summary>
        private static InstantWithStability MinInstant(InstantWithStability x, InstantWithStability y)
        {
            return Comparer<InstantWithStability>.Default.Compare(x, y) < 0 ? x : y;
        }

        /// <summary>
        /// Returns y only when x compares strictly lower; on a tie x is returned.
        /// </summary>
        private static InstantWithStability MaxInstant(InstantWithStability x, InstantWithStability y)
        {
            return Comparer<InstantWithStability>.Default.Compare(x, y) < 0 ? y : x;
        }
    }
}
