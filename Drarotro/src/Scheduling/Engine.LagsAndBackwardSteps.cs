/*
 * The engine's lag arithmetic, the SDA retained-logic ALAP finalisation, the P6 and
 * progress-override backward steps and ImpulseData's comparer-based hash and equality.
 * The backward steps follow backwardPassProcessActivitySDARetainedLogic (Engine.SdaBackwardStep.cs)
 * without its scratch buffers: a successor's backward start is its remaining early start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Drarotro.Scheduling
{
    public static partial class Engine
    {
        /// <summary>date moved by lag working minutes of the calendar; a positive lag ends on a
        /// finish edge, a negative one on a start edge.</summary>
        internal static int applyLag(int date, int lag, Calendars.ProcessedCalendar calendar) =>
            lag == 0 ? date
            : lag > 0 ? applyLagWithFinishEndpoint(date, lag, calendar)
            : applyLagWithStartEndpoint(date, lag, calendar);

        /// <summary>date moved by lag working minutes, mapped back to real time as a finish (end of the previous working period).</summary>
        internal static int applyLagWithFinishEndpoint(int date, int lag, Calendars.ProcessedCalendar calendar) =>
            calendar.ToRealTimeFinishUnsafe(calendar.ToWorkingTimeForPotentialNegative(date) + lag);

        /// <summary>date moved by lag working minutes, mapped back to real time as a start (next working minute).</summary>
        internal static int applyLagWithStartEndpoint(int date, int lag, Calendars.ProcessedCalendar calendar) =>
            calendar.ToRealTimeStartUnsafe(calendar.ToWorkingTimeForPotentialNegative(date) + lag);

        /// <summary>
        /// Moves each unstarted ALAP activity (constraint slot ExpectedFinish) as late as its
        /// successors' early dates and the project finish allow, as doALAPFinalizationAlternate
        /// does, but walking the activities from last to first, so that an ALAP activity sees the
        /// already moved dates of its ALAP successors.
        /// </summary>
        internal static void doALAPFinalizationSDARetainedLogic<T>(ScheduleInputs<T> schedule, bool isForwardImpulse, HashSet<int> pseudoShiftingActsOutput, ScheduleCalculationBuffers buffers, ForwardPassOutput output)
        {
            // The post-ALAP project finish starts as the forward-pass project finish, before any
            // activity in the loop is shifted.
            output.postALAPProjectFinish = output.projectFinish;
            // These are the same arrays that ApplyShiftedRemainingDates receives, so dates it
            // writes for an activity are read later in this loop when that activity is a successor
            // of one visited afterwards.
            TypedIndexArray<int> earlyStarts = output.actRemEarlyStarts;
            TypedIndexArray<int> earlyFinishes = output.actRemEarlyFinishes;
            // Walks the topological order from its end down to activeActivityOffset, so entries
            // before that offset are never visited; with Length 10 and offset 2, indices 9 down to
            // 2 are processed.
            for (int index = schedule.topoSortedActivityIds.Length - 1; index >= schedule.activeActivityOffset; index--)
            {
                ActivityInputs activity = schedule.activities.rawArrayUnsafe[schedule.topoSortedActivityIds[index]];
                // Only existing, unstarted activities whose constraint slot is ExpectedFinish are
                // moved; every other activity keeps its forward-pass dates.
                if (!activity.Exists || activity.ConstraintType != ActivityConstraintType.ExpectedFinish || activity.isStarted)
                    continue;
                Calendars.ProcessedCalendar calendar = schedule.calendars.rawArrayUnsafe[activity.calendarId];
                // The starting gap is the working time between the activity's early finish and the
                // project finish, so the shift can never carry the finish past the project finish.
                int gap = calendar.GetWorkingMinutesBetween(earlyFinishes.rawArrayUnsafe[activity.id], output.projectFinish);
                // Each active successor link can only narrow the gap, because the loop keeps the
                // minimum.
                foreach (RelationshipInputs relationship in Drarotro.Helpers.getActivitySuccessorRelationships(schedule, activity))
                {
                    if (!relationship.Active)
                        continue;
                    // FinishToStart and StartToStart links are measured against the successor's
                    // remaining early start, and the other link types against its early finish.
                    int successorDate = relationship.RelType == Drarotro.RelationshipType.FinishToStart || relationship.RelType == Drarotro.RelationshipType.StartToStart
                        ? earlyStarts.rawArrayUnsafe[relationship.relatedId]
                        : earlyFinishes.rawArrayUnsafe[relationship.relatedId];
                    // The link's slack is the working time, on this activity's calendar, from the
                    // link's driving date to the successor date. For example, 600 minutes to the
                    // project finish and a link slack of 120 leave a gap of 120.
                    gap = Math.Min(gap, calendar.GetWorkingMinutesBetweenForPotentialNegativeStart(output.relDrivingDates.rawArrayUnsafe[relationship.Id], successorDate));
                }
                // A zero or negative gap leaves the activity where it is, and only a positive gap
                // is handed to the shift.
                if (gap > 0)
                    ApplyShiftedRemainingDates(isForwardImpulse, pseudoShiftingActsOutput, output, activity, earlyStarts, earlyFinishes, calendar, gap, null);
            }
        }

        /// <summary>
        /// This is the P6 variant: the shift callback moves the remaining dates through
        /// ShiftActivityRemainingDates, which is given neither the impulse direction nor the
        /// pseudo-shifting set.
        /// </summary>
        internal static void backwardPassProcessActivityP6RetainedLogic<T>(FSharpValueOption<int> targetActivityId, ScheduleInputs<T> schedule, ForwardPassOutput forwardOutput, BackwardPassOutput backwardOutput, ActivityInputs activity) =>
            BackwardPassProcessActivity(targetActivityId, schedule, forwardOutput, backwardOutput, activity,
                (calendar, minToShift) => ShiftActivityRemainingDates(forwardOutput, activity, forwardOutput.actRemEarlyStarts, forwardOutput.actRemEarlyFinishes, calendar, minToShift, null));

        /// <summary>
        /// This is the progress-override variant: the shift goes through
        /// ApplyShiftedRemainingDates, which also receives the impulse direction and the set that
        /// collects pseudo-shifting activities.
        /// </summary>
        internal static void backwardPassProcessActivityProgressOverride<T>(FSharpValueOption<int> targetActivityId, ScheduleInputs<T> schedule, bool isForwardImpulse, HashSet<int> pseudoShiftingActsOutput, ForwardPassOutput forwardOutput, BackwardPassOutput backwardOutput, ActivityInputs activity) =>
            BackwardPassProcessActivity(targetActivityId, schedule, forwardOutput, backwardOutput, activity,
                (calendar, minToShift) => ApplyShiftedRemainingDates(isForwardImpulse, pseudoShiftingActsOutput, forwardOutput, activity, forwardOutput.actRemEarlyStarts, forwardOutput.actRemEarlyFinishes, calendar, minToShift, null));

        /// <summary>
        /// One activity of the backward pass: the float and driving flag of each link to a
        /// successor, then the activity's logical late start, the possible ALAP shift (done by
        /// shift), and its late dates, floats and criticality flags, or zero floats for the target.
        /// </summary>
        private static void BackwardPassProcessActivity<T>(FSharpValueOption<int> targetActivityId, ScheduleInputs<T> schedule, ForwardPassOutput forwardOutput, BackwardPassOutput backwardOutput, ActivityInputs activity, Action<Calendars.ProcessedCalendar, int> shift)
        {
            TypedIndexArray<int> earlyStarts = forwardOutput.actRemEarlyStarts;
            TypedIndexArray<int> earlyFinishes = forwardOutput.actRemEarlyFinishes;
            Calendars.ProcessedCalendar calendar = schedule.calendars.rawArrayUnsafe[activity.calendarId];
            // int.MaxValue and InstantWithStability.MaxValue mean "no limit". A side with no
            // qualifying successor link keeps these values, so that side stays unbounded.
            int minStartSideSuccessorStart = int.MaxValue;
            int minStartSideSuccessorCutoff = int.MaxValue;
            InstantWithStability startCutoff = InstantWithStability.MaxValue;
            InstantWithStability finishCutoff = InstantWithStability.MaxValue;
            bool startIsDriven = false;
            bool finishIsDriven = false;
            int startGap = int.MaxValue;
            int finishGap = int.MaxValue;

            foreach (RelationshipInputs relationship in Drarotro.Helpers.getActivitySuccessorRelationships(schedule, activity))
            {
                int relId = relationship.Id;
                int succId = relationship.relatedId;
                ActivityInputs successor = schedule.activities.rawArrayUnsafe[succId];
                // Inactive links, and links into mandatory-start or mandatory-finish successors,
                // get an unbounded float and are never driving. They add nothing to either side's
                // limits.
                if (!relationship.Active || successor.ConstraintType == ActivityConstraintType.MandatoryStart || successor.ConstraintType == ActivityConstraintType.MandatoryFinish)
                {
                    backwardOutput.relTotalFloat.rawArrayUnsafe[relId] = int.MaxValue;
                    backwardOutput.relIsDriving.rawArrayUnsafe[relId] = false;
                    continue;
                }
                // The successor's calendar is used only for the driving test and the successor's
                // finish cutoff. Gaps and floats use this activity's calendar.
                Calendars.ProcessedCalendar successorCalendar = schedule.calendars.rawArrayUnsafe[successor.calendarId];
                Drarotro.RelationshipType relType = relationship.RelType;

                // The successor date the link is measured against, its late ceiling and its cutoff.
                int successorDate;
                InstantWithStability ceiling;
                int cutoff;
                // Start-based links take the earlier of the successor's remaining late start and
                // logical late start as the ceiling, and the successor's start cutoff as the
                // cutoff.
                if (relType == Drarotro.RelationshipType.FinishToStart || relType == Drarotro.RelationshipType.StartToStart)
                {
                    successorDate = earlyStarts.rawArrayUnsafe[succId];
                    ceiling = MinInstant(backwardOutput.actRemLateStarts.rawArrayUnsafe[succId], backwardOutput.actLogicalLateStarts.rawArrayUnsafe[succId]);
                    cutoff = backwardOutput.actStartWeakCriticalityCutoff.rawArrayUnsafe[succId];
                }
                else
                {
                    int successorFinish = earlyFinishes.rawArrayUnsafe[succId];
                    // The successor counts as driven when its unstarted start or its finish is
                    // weakly critical. Only then is its cutoff its early finish, mapped into
                    // working time and back as a finish edge; otherwise there is no cutoff.
                    bool successorIsDriven = (backwardOutput.actStartIsWeaklyCritical.rawArrayUnsafe[succId] && !successor.isStarted)
                        || backwardOutput.actFinishIsWeaklyCritical.rawArrayUnsafe[succId];
                    cutoff = successorIsDriven ? successorCalendar.ToRealTimeFinishUnsafe(successorCalendar.ToWorkingTimeUnsafe(successorFinish)) : int.MaxValue;
                    // When the forward output holds a replacement finish for the successor in this
                    // dictionary, that finish becomes the measured date, and the ceiling is the
                    // later of it, taken as a stable instant, and the successor's late finish.
                    if (forwardOutput.trueRemFinishesForActivitiesAffectedByP6Bug.TryGetValue(succId, out int trueFinish))
                    {
                        successorDate = trueFinish;
                        ceiling = MaxInstant(InstantWithStability.CreateNoMaxValue(trueFinish, true), backwardOutput.actRemLateFinishes.rawArrayUnsafe[succId]);
                    }
                    else
                    {
                        successorDate = successorFinish;
                        ceiling = backwardOutput.actRemLateFinishes.rawArrayUnsafe[succId];
                    }
                }

                // The remaining lag is read only for links flagged HasLag; any other link counts
                // as zero lag.
                int remLag = relationship.HasLag ? schedule.remLags.rawArrayUnsafe[relId] : 0;
                // The ceiling moves back by the lag in working time: 500 less a lag of 60 gives
                // 440. A stable ceiling maps back as a start edge and an unstable one as a finish
                // edge. An unbounded ceiling or a zero lag is left unchanged.
                InstantWithStability laggedCeiling = remLag == 0 || ceiling.IsMaxValue
                    ? ceiling
                    : InstantWithStability.CreateNoMaxValue(
                        ceiling.IsStable
                            ? calendar.ToRealTimeStart(calendar.ToWorkingTime(ceiling.Instant) - remLag)
                            : calendar.ToRealTimeFinish(calendar.ToWorkingTime(ceiling.Instant) - remLag),
                        ceiling.IsStable);

                int drivingDate = forwardOutput.relDrivingDates.rawArrayUnsafe[relId];
                bool drivingDateIsActive = forwardOutput.relDrivingDateIsActive.rawArrayUnsafe[relId];
                // The link is driving when the successor date is at or before its driving date in
                // the successor's working time, meaning there is no positive working gap between
                // them.
                backwardOutput.relIsDriving.rawArrayUnsafe[relId] = successorCalendar.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, successorDate) <= 0;
                // This is the same gap measured on this activity's calendar, and it feeds the ALAP
                // shift below.
                int gap = calendar.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, successorDate);
                // The link's float runs from the driving date to the unlagged ceiling instant; an
                // unbounded ceiling gives an unbounded float.
                int relFloat = ceiling.IsMaxValue ? int.MaxValue : calendar.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, ceiling.Instant);

                if (relType == Drarotro.RelationshipType.FinishToStart || relType == Drarotro.RelationshipType.FinishToFinish)
                {
                    // Links from this activity's finish.
                    finishCutoff = MinInstant(finishCutoff, laggedCeiling);
                    finishGap = Math.Min(finishGap, gap);
                    // A side becomes driven once any of its links has an active driving date at or
                    // after that successor's cutoff. An unbounded cutoff can only be reached by an
                    // int.MaxValue driving date.
                    finishIsDriven = finishIsDriven || (drivingDate >= cutoff && drivingDateIsActive);
                }
                else if (relType == Drarotro.RelationshipType.StartToStart && schedule.ignoreRetainedLogicForStartToStart && activity.isStarted)
                {
                    // For a started activity with retained logic ignored on StartToStart links,
                    // such a link gets an unbounded float and feeds neither side's limits, gaps or
                    // driven flags.
                    relFloat = int.MaxValue;
                }
                else
                {
                    // Links from this activity's start.
                    minStartSideSuccessorStart = Math.Min(minStartSideSuccessorStart, successorDate);
                    // The successor's cutoff is moved back by the lag and mapped as a start edge.
                    // An unbounded cutoff stays unbounded.
                    int laggedCutoff = remLag == 0 || cutoff == int.MaxValue ? cutoff : calendar.ToRealTimeStart(calendar.ToWorkingTime(cutoff) - remLag);
                    minStartSideSuccessorCutoff = Math.Min(minStartSideSuccessorCutoff, laggedCutoff);
                    startCutoff = MinInstant(startCutoff, laggedCeiling);
                    startGap = Math.Min(startGap, gap);
                    startIsDriven = startIsDriven || (drivingDate >= cutoff && drivingDateIsActive);
                }
                // Every link that passes the first check gets its float written here, including
                // the unbounded float of an ignored StartToStart link.
                backwardOutput.relTotalFloat.rawArrayUnsafe[relId] = relFloat;
            }

            // The logical late start is the earliest lagged start-side ceiling, stored before the
            // ALAP shift and the activity's own constraints. Predecessors on FinishToStart or
            // StartToStart links read it as part of their ceiling.
            backwardOutput.actLogicalLateStarts.rawArrayUnsafe[activity.id] = startCutoff;

            if (activity.ConstraintType == ActivityConstraintType.ExpectedFinish && !activity.isStarted)
            {
                // An unstarted ALAP activity moves by the smallest of its start-side gap, its
                // finish-side gap and its working time to the project finish. A side with no links
                // stays at int.MaxValue, so the project finish then bounds the move.
                int minToShift = Math.Min(Math.Min(startGap, finishGap), calendar.GetWorkingMinutesBetween(earlyFinishes.rawArrayUnsafe[activity.id], forwardOutput.projectFinish));
                if (minToShift > 0)
                    shift(calendar, minToShift);
            }

            // The early dates are read after any shift, so the late dates and floats below are
            // measured from the shifted dates.
            int earlyStart = earlyStarts.rawArrayUnsafe[activity.id];
            int earlyFinish = earlyFinishes.rawArrayUnsafe[activity.id];
            ActivityType activityType = activity.ActivityType;
            bool hasTarget = targetActivityId.IsSome;
            // The early start is mapped into working time and back as a finish edge; this is the
            // form used for the start cutoffs.
            int startAsFinish = calendar.ToRealTimeFinishUnsafe(calendar.ToWorkingTimeUnsafe(earlyStart));

            // For the target activity, link floats are already written. Only the start cutoff and
            // SetInitialLateDates are applied, and the float and criticality steps below are
            // skipped.
            if (hasTarget && targetActivityId.Value == activity.id)
            {
                backwardOutput.actStartWeakCriticalityCutoff.rawArrayUnsafe[activity.id] = startAsFinish;
                SetInitialLateDates(forwardOutput, activity, backwardOutput.actRemLateStarts, backwardOutput.actRemLateFinishes, backwardOutput.actTotalFloatDrivenByProjectFinish, backwardOutput.actStartTotalFloats, backwardOutput.actFinishTotalFloats, backwardOutput.actStartIsWeaklyCritical, backwardOutput.actFinishIsWeaklyCritical, calendar, earlyStart, null);
                return;
            }

            // The flag is reset here and can become true again only when there is no target.
            backwardOutput.actTotalFloatDrivenByProjectFinish.rawArrayUnsafe[activity.id] = false;
            backwardOutput.actStartIsWeaklyCritical.rawArrayUnsafe[activity.id] = startIsDriven;
            // Without a target, an activity whose early finish equals the project finish is
            // finish-weakly-critical even when no link drives it.
            bool finishIsWeaklyCritical = finishIsDriven || (!hasTarget && earlyFinish == forwardOutput.projectFinish);
            backwardOutput.actFinishIsWeaklyCritical.rawArrayUnsafe[activity.id] = finishIsWeaklyCritical;
            // The activity's own cutoff is its start-as-finish when its start is driven, or when
            // its finish is weakly critical and the activity is either unfinished or of zero
            // length; otherwise it is unbounded.
            int ownCutoff = startIsDriven || (finishIsWeaklyCritical && (!activity.isFinished || earlyStart == earlyFinish)) ? startAsFinish : int.MaxValue;
            // A started activity also takes the smallest lagged cutoff of its start-side
            // successors, which passes those cutoffs on to its own predecessors.
            backwardOutput.actStartWeakCriticalityCutoff.rawArrayUnsafe[activity.id] = activity.isStarted ? Math.Min(ownCutoff, minStartSideSuccessorCutoff) : ownCutoff;

            // Limits of the late dates: a started activity keeps only its finish-side limits;
            // without a target the project finish bounds them too.
            InstantWithStability startLimit = activity.isStarted ? InstantWithStability.MaxValue : startCutoff;
            // Without a target, the project finish, as a stable instant, also caps the finish
            // limit.
            InstantWithStability finishLimit = hasTarget ? finishCutoff : MinInstant(InstantWithStability.CreateNoMaxValue(forwardOutput.projectFinish, true), finishCutoff);
            (InstantWithStability lateStartLimit, InstantWithStability lateFinishLimit) = activityType switch
            {
                ActivityType.StartMilestone => (MinInstant(startLimit, finishLimit), InstantWithStability.MaxValue),
                ActivityType.FinishMilestone => (InstantWithStability.MaxValue, MinInstant(startLimit, finishLimit)),
                _ => (startLimit, finishLimit),
            };
            (InstantWithStability lateStart, InstantWithStability lateFinish) = computeActivityLateDates(schedule, activity, (lateStartLimit, lateFinishLimit));
            // The late dates come from computeActivityLateDates applied to the milestone-adjusted
            // limits, and they are what predecessors later read as ceilings.
            backwardOutput.actRemLateStarts.rawArrayUnsafe[activity.id] = lateStart;
            backwardOutput.actRemLateFinishes.rawArrayUnsafe[activity.id] = lateFinish;

            // Floats are in working minutes of the activity's calendar; an unbounded late date
            // gives an unbounded float.
            int startTotalFloat = lateStart.IsMaxValue ? int.MaxValue : calendar.GetWorkingMinutesBetween(earlyStart, lateStart.Instant);
            int finishTotalFloat = lateFinish.IsMaxValue ? int.MaxValue : calendar.GetWorkingMinutesBetween(earlyFinish, lateFinish.Instant);
            if (!hasTarget)
            {
                int projectFinishFloat = calendar.GetWorkingMinutesBetween(earlyFinish, forwardOutput.projectFinish);
                finishTotalFloat = Math.Min(projectFinishFloat, finishTotalFloat);
                // The float is flagged as driven by the project finish when the project-finish
                // float is no larger than both floats. For example, start float 300, finish float
                // 500 and project-finish float 200 give a finish float of 200 and the flag true.
                backwardOutput.actTotalFloatDrivenByProjectFinish.rawArrayUnsafe[activity.id] = projectFinishFloat <= Math.Min(startTotalFloat, finishTotalFloat);
            }
            backwardOutput.actStartTotalFloats.rawArrayUnsafe[activity.id] = startTotalFloat;
            backwardOutput.actFinishTotalFloats.rawArrayUnsafe[activity.id] = finishTotalFloat;
        }

        /// <summary>
        /// Each step folds one field in as h = -1640531527 + (x + ((h &lt;&lt; 6) + (h &gt;&gt;
        /// 2))). The five collections are hashed through comp, then the three delays are added as
        /// they are. The fold order is fixed, so reordering the steps changes every hash.
        /// </summary>
        internal static int ComputeImpulseHash(IEqualityComparer comp, ImpulseData impulseData, Unit unitVar)
        {
            // The fold starts from zero. The additions wrap on overflow under C#'s default
            // unchecked arithmetic, and h >> 2 is an arithmetic shift on int.
            int hash = 0;
            hash = -1640531527 + (GenericHashWithComparerIntrinsic(comp, impulseData.PseudoShiftingALAPActivities) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (GenericHashWithComparerIntrinsic(comp, impulseData.ShiftingOutputStatuses) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (GenericHashWithComparerIntrinsic(comp, impulseData.IsBeingPushedOutputFlags) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (GenericHashWithComparerIntrinsic(comp, impulseData.WasPushedOutputFlags) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (GenericHashWithComparerIntrinsic(comp, impulseData.RemainingBeforeStallByActivity) + ((hash << 6) + (hash >> 2)));
            // The delay fields are plain ints, so they enter the fold directly without going
            // through the comparer.
            hash = -1640531527 + (impulseData.FinishJumpDelay + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (impulseData.StartJumpDelay + ((hash << 6) + (hash >> 2)));
            return -1640531527 + (impulseData.PotentialShiftingChangeDelay + ((hash << 6) + (hash >> 2)));
        }

        /// <summary>The typed ImpulseData.Equals with the comparer used for the five collections.</summary>
        internal static bool ImpulseDataEquals(ImpulseData impulseData, object obj, IEqualityComparer comp, Unit unitVar) =>
            obj is ImpulseData other
            && impulseData.PotentialShiftingChangeDelay == other.PotentialShiftingChangeDelay
            && impulseData.StartJumpDelay == other.StartJumpDelay
            && impulseData.FinishJumpDelay == other.FinishJumpDelay
            && GenericEqualityWithComparerIntrinsic(comp, impulseData.RemainingBeforeStallByActivity, other.RemainingBeforeStallByActivity)
            && GenericEqualityWithComparerIntrinsic(comp, impulseData.WasPushedOutputFlags, other.WasPushedOutputFlags)
            && GenericEqualityWithComparerIntrinsic(comp, impulseData.IsBeingPushedOutputFlags, other.IsBeingPushedOutputFlags)
            && GenericEqualityWithComparerIntrinsic(comp, impulseData.ShiftingOutputStatuses, other.ShiftingOutputStatuses)
            && GenericEqualityWithComparerIntrinsic(comp, impulseData.PseudoShiftingALAPActivities, other.PseudoShiftingALAPActivities);
    }
}
