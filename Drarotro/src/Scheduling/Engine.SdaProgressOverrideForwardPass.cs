/*
 * Computes remaining early start and finish, status and project finish for every active activity,
 * walking them in topological order and writing results in place into arrays indexed by activity
 * id. Each activity's logical dates go through ComputeLogicalDatesUnsafe or a milestone rule, then
 * through constraint handling. Under a forward impulse, they are also checked against
 * driving-relationship slack, which may snap the finish and set shifting flags.
 * ComputeLogicalDates records into the shared true remaining-finish dictionary, and the slack
 * checks read it back later in the same pass. The dictionary is cleared at the start of each pass,
 * and impulse minimums are published only after every activity is processed.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using UtilFs;
using UtilFs.Collections;

namespace Drarotro.Scheduling {

    public static partial class Engine {
        /// <summary>
        /// Builds remaining dates from a logical start and finish. It works back remDuration
        /// working units from the logical finish to get the finish-derived start. If the logical
        /// start or the data date is at or past that start, the dates are rebuilt forward from the
        /// later of the logical start and the data date. Otherwise the finish-derived start wins. A
        /// recorded actual finish overrides both results.
        /// </summary>
        internal static ValueTuple<int, int> ComputeLogicalDates (int dataDate, Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug, ActivityInputs activity, Calendars.ProcessedCalendar calendar, int remDuration, bool hasBackwardImpulse, int inputLogicalStart, int inputLogicalFinish, Unit unitVar) {
            // When fewer than remDuration working units precede the logical finish, no start can
            // be derived; int.MinValue then makes the forward branch below always win.
            var workingFinish = calendar.ToWorkingTime(inputLogicalFinish);
            var finishDerivedStart =
                workingFinish < remDuration
                    ? Int32.MinValue
                    : hasBackwardImpulse
                        ? calendar.ToRealTimeFinish(workingFinish - remDuration)
                        : calendar.ToRealTimeStart(workingFinish - remDuration);
            ValueTuple<int, int> remDates;
            // Non-short-circuit | evaluates both sides. Example: logical start 100, finish-derived
            // start 90 gives the forward branch from 100. Logical start 80, finish-derived start
            // 90 and data date 70 give the else branch, so the start moves to 90.
            if (inputLogicalStart >= finishDerivedStart | dataDate > finishDerivedStart) {
                var workingStart = calendar.ToWorkingTime(Math.Max(inputLogicalStart, dataDate));
                var forwardStart = hasBackwardImpulse ? calendar.ToRealTimeFinish(workingStart) : calendar.ToRealTimeStart(workingStart);
                // Max keeps the finish from preceding the start when the start-side and
                // finish-side mappings of the working instants differ.
                var forwardFinish = Math.Max(forwardStart, calendar.ToRealTimeFinish(workingStart + remDuration));
                // On an exact tie the forward rebuild and the shifted logical finish can disagree,
                // and the shifted finish is then stored per activity id. Dictionary.Add throws on
                // a repeated id, so each activity may reach this point at most once per pass.
                if (inputLogicalStart == finishDerivedStart) {
                    var trueFinish = calendar.ShiftToNextStartOrFinish(inputLogicalFinish);
                    if (forwardFinish != trueFinish) {
                        trueRemFinishesForActivitiesAffectedByP6Bug.Add(activity.id, trueFinish);
                    }
                }
                remDates = (forwardStart, forwardFinish);
            } else {
                // The finish is the logical finish moved to the next start-or-finish boundary of
                // the calendar; Max below stops it preceding the start.
                var constrainedFinish = calendar.ShiftToNextStartOrFinish(inputLogicalFinish);
                remDates = (finishDerivedStart, Math.Max(finishDerivedStart, constrainedFinish));
            }
            var remStart = remDates.Item1;
            var remFinish = remDates.Item2;
            // int.MaxValue means no actual, so this branch is for completed activities. Their
            // start is the actual start capped at the data date, raised to the logical start;
            // their finish is the actual finish capped at the data date, raised to the later
            // logical date.
            if (activity.actualFinish < Int32.MaxValue) {
                var cappedStart = Math.Min(dataDate, activity.actualStart);
                var cappedFinish = Math.Min(dataDate, activity.actualFinish);
                return (Math.Max(inputLogicalStart, cappedStart), Math.Max(Math.Max(inputLogicalStart, inputLogicalFinish), cappedFinish));
            }
            return (remStart, remFinish);
        }
        /// <summary>
        /// Entry point used by the forward pass. It delegates when a logical finish exists (not
        /// int.MinValue) and otherwise builds dates forward from the later of the logical start and
        /// the data date, using remDuration working units.
        /// </summary>
        internal static ValueTuple<int, int> ComputeLogicalDatesUnsafe (int dataDate, Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug, ActivityInputs activity, Calendars.ProcessedCalendar calendar, int remDuration, bool hasBackwardImpulse, int inputLogicalStart, int inputLogicalFinish, Unit unitVar) {
            if (inputLogicalFinish > Int32.MinValue) {return ComputeLogicalDates(dataDate, trueRemFinishesForActivitiesAffectedByP6Bug, activity, calendar, remDuration, hasBackwardImpulse, inputLogicalStart, inputLogicalFinish, null);}
            // Example: data date 500, actual start 300, actual finish 600, logical start
            // int.MinValue gives (300, 500), because the actual finish is capped at the data date.
            if (activity.actualFinish < Int32.MaxValue) {
                var cappedStart = Math.Min(dataDate, activity.actualStart);
                var cappedFinish = Math.Min(dataDate, activity.actualFinish);
                return (Math.Max(inputLogicalStart, cappedStart), Math.Max(inputLogicalStart, cappedFinish));
            }
            var laterStart = Math.Max(inputLogicalStart, dataDate);
            var workingStart = calendar.ToWorkingTime(laterStart);
            Int32 start;
            if (hasBackwardImpulse) {
                start = calendar.ToRealTimeFinishUnsafe(workingStart);
            } else {
                start = calendar.ToRealTimeStartUnsafe(workingStart);
            }
            var unconstrainedFinish = calendar.ToRealTimeFinish(workingStart + remDuration);
            // Max keeps the finish from preceding the start when the remaining duration is zero.
            Int32 finish = Math.Max(start, unconstrainedFinish);
            return (start, finish);
        }

        /// <summary>
        /// Runs one forward pass. Impulse.Backward makes shifting statuses choose the finish-side
        /// calendar mapping. Impulse.Forward adds driving-slack analysis and writes the impulseData
        /// arrays and minimums. finalizeALAPs chooses between running the ALAP finalisation and
        /// copying projectFinish into postALAPProjectFinish.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        public static void forwardPassSDAProgressOverride<T>(bool finalizeALAPs, ScheduleInputs<T> schedule, ForwardPassOutput output, Engine.Impulse impulse, Engine.ImpulseData impulseData) {
            var dataDate = schedule.dataDate;
            output.inputDataDate = dataDate;
            var remEarlyStarts = output.actRemEarlyStarts;
            var remEarlyFinishes = output.actRemEarlyFinishes;
            var statuses = output.actStatuses;
            var relDrivingDates = output.relDrivingDates;
            var remLags = schedule.remLags;
            var trueRemFinishesForActivitiesAffectedByP6Bug = output.trueRemFinishesForActivitiesAffectedByP6Bug;
            // Cleared before any activity is processed, because ComputeLogicalDates adds with Add,
            // which throws on an id left from an earlier pass, and stale finishes would feed the
            // slack checks.
            trueRemFinishesForActivitiesAffectedByP6Bug.Clear();
            bool hasBackwardImpulse, hasForwardImpulse;
            switch (impulse) {
                case Impulse.None:
                    (hasBackwardImpulse, hasForwardImpulse) = (false, false);
                    break;
                case Impulse.Backward:
                    (hasBackwardImpulse, hasForwardImpulse) = (true, false);
                    break;
                case Impulse.Forward:
                    // Only a forward impulse empties this set before it is handed to the ALAP
                    // finalisation.
                    impulseData.PseudoShiftingALAPActivities.Clear();
                    (hasBackwardImpulse, hasForwardImpulse) = (false, true);
                    break;
                default:
                    // Any other enum value aborts before any activity is processed.
                    throw new Exception("impossible");
            }
            var minRemainingBeforeStall = impulseData.RemainingBeforeStallByActivity;
            var actWasPushed = impulseData.WasPushedOutputFlags;
            var actIsBeingPushed = impulseData.IsBeingPushedOutputFlags;
            var actShiftingStatuses = impulseData.ShiftingOutputStatuses;
            var pseudoShiftingALAPActs = impulseData.PseudoShiftingALAPActivities;
            // int.MaxValue stands for no upcoming change; these minimums are accumulated across
            // all activities and published only under a forward impulse.
            var minUntilNextPotentialIsShiftingChange = Int32.MaxValue;
            var minUntilNextStartJump = Int32.MaxValue;
            var minUntilNextFinishJump = Int32.MaxValue;
            // Project finish accumulator; it stays 0 when no activity is processed.
            var projectFinish = 0;

            // Returns the finish ComputeLogicalDates recorded for this activity in this pass, or
            // the fallback when none was recorded.
            int trueRemFinishOr(int activityId, int fallback) {
                var found = UtilFs.General.tryGetv<int, int>(trueRemFinishesForActivitiesAffectedByP6Bug, activityId);
                return found.IsSome ? found.Item : fallback;
            }

            // Topological order means a predecessor processed in this pass has its shifting status
            // written before its successors read it; ids before activeActivityOffset are not
            // touched.
            for (var index = schedule.activeActivityOffset; index <= schedule.topoSortedActivityIds.Length - 1; index++) {
                var activity = schedule.activities.rawArrayUnsafe[schedule.topoSortedActivityIds[index]];
                // The sign bit of exists_activityConstraint gates processing. Without it, an
                // activity gets no dates or status and does not count toward the project finish.
                if ((activity.exists_activityConstraint & Int32.MinValue) != 0) {
                    var (logicalStart, logicalFinish) = computeLogicalDatesSDAProgressOverride(impulse, actShiftingStatuses, schedule, activity, output);
                    var activityType = (Drarotro.ActivityType)(activity.predsOffset_activityType & 0x0000_0007);
                    var constraintType = (ActivityConstraintType)(activity.exists_activityConstraint & 0x0000_0007);
                    var activityCalendar = schedule.calendars.rawArrayUnsafe[activity.calendarId];
                    var remDuration = activity.remainingDuration;
                    // Backward mapping applies only when this activity's own shifting status has a
                    // bit from mask 6 set.
                    var backwardIsInEffect = hasBackwardImpulse ? (actShiftingStatuses.rawArrayUnsafe[activity.id].StatusFlags & 6) != 0 : false;
                    // A logical date becomes int.MinValue once the matching actual exists, so
                    // progress rather than logic fixes it. A missing finish also sends
                    // ComputeLogicalDatesUnsafe down its forward-building path.
                    Int32 unstartedLogicalStart = activity.actualStart < Int32.MaxValue ? Int32.MinValue : logicalStart,
                        unfinishedLogicalFinish = activity.actualFinish < Int32.MaxValue ? Int32.MinValue : logicalFinish;

                    ValueTuple<int, int> remDates;
                    // A finish milestone uses one date for both ends. That date is its actual
                    // finish capped at the data date, or otherwise the later of the logical finish
                    // and the data date, moved to the next start-or-finish boundary.
                    if (activityType == Drarotro.ActivityType.FinishMilestone) {
                        var milestoneDate = activity.actualFinish < Int32.MaxValue
                            ? Math.Max(unfinishedLogicalFinish, Math.Min(dataDate, activity.actualFinish))
                            : activityCalendar.ShiftToNextStartOrFinish(Math.Max(unfinishedLogicalFinish, dataDate));
                        remDates = (milestoneDate, milestoneDate);
                    } else {
                        remDates = ComputeLogicalDatesUnsafe(dataDate, trueRemFinishesForActivitiesAffectedByP6Bug, activity, activityCalendar, remDuration, backwardIsInEffect, unstartedLogicalStart, unfinishedLogicalFinish, null);
                    }
                    var (remStart, remFinish) = remDates;

                    var hasMandatoryConstraint = constraintType == ActivityConstraintType.MandatoryStart | constraintType == ActivityConstraintType.MandatoryFinish;
                    ValueTuple<int, int> constrained;
                    // Bit value 4 marks a constraint. It applies to activities without an actual
                    // start, and to started ones only for mandatory start or mandatory finish
                    // constraints.
                    if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 4) != 0
                        && (activity.actualStart >= Int32.MaxValue || hasMandatoryConstraint)) {
                        if (constraintType == ActivityConstraintType.MandatoryStart) {
                            // The date sits above the three type bits, with the sign bit masked
                            // off. Example: field 0x8000_0051 gives type bits 1 and date 10.
                            var constraintDate = (activity.exists_activityConstraint & Int32.MaxValue) >> 3;
                            // The start is the later of the constraint date and the data date,
                            // mapped like a logical start; the finish adds the remaining working
                            // duration.
                            var workingStart = activityCalendar.ToWorkingTime(Math.Max(constraintDate, dataDate));
                            var mandatoryStart = backwardIsInEffect ? activityCalendar.ToRealTimeFinish(workingStart) : activityCalendar.ToRealTimeStart(workingStart);
                            constrained = (mandatoryStart, Math.Max(mandatoryStart, activityCalendar.ToRealTimeFinish(workingStart + remDuration)));
                        } else if (constraintType == ActivityConstraintType.MandatoryFinish) {
                            constrained = new MandatoryFinishWindowThunk(dataDate, activity, activityType, activityCalendar, remDuration, backwardIsInEffect).Invoke(null);
                        } else {
                            constrained = new ConstrainedRemDatesGeneralThunk(dataDate, activity, activityType, constraintType, activityCalendar, remDuration, remStart, remFinish, backwardIsInEffect).Invoke(null);
                        }
                    } else {
                        // Unconstrained or ineligible activities keep the dates from the logical
                        // computation.
                        constrained = (remStart, remFinish);
                    }
                    var (constrainedStart, constrainedFinish) = constrained;

                    Int32 finalStart, finalFinish;
                    if (hasForwardImpulse) {
                        // Completed activities are never pushed; in-progress ones are pushed only
                        // when their RemainingBeforeStallByActivity entry is 0.
                        var canBePushed = activity.actualFinish < Int32.MaxValue
                            ? false
                            : activity.actualStart < Int32.MaxValue
                                ? minRemainingBeforeStall[activity.id] == 0
                                : true;
                        // Only unfinished activities whose start isn't held by an active
                        // mandatory start or mandatory finish constraint scan their predecessors.
                        // Otherwise both slacks stay at int.MaxValue.
                        var followsDrivingPredecessors = activity.actualFinish >= Int32.MaxValue
                            && ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 4) == 0 || !hasMandatoryConstraint);
                        var isAtDataDate = constrainedStart == dataDate && canBePushed;
                        var startSlack = Int32.MaxValue;
                        var finishSlack = Int32.MaxValue;
                        var preds = Drarotro.Helpers.getActivityPredecessorRelationships(schedule, activity);
                        if (followsDrivingPredecessors) {
                            for (var predIndex = 0; predIndex < preds.Length; predIndex++) {
                                var rel = preds[predIndex];
                                var relFlags = rel.exists_ignored_hasLag_unused_isFinal_relType_id;
                                // A relationship counts only if it has bit 31 set and bit 30
                                // clear, and only if its predecessor has a shifting bit from mask
                                // 6.
                                if ((relFlags & unchecked((int)0xC000_0000)) != Int32.MinValue
                                    || (actShiftingStatuses.rawArrayUnsafe[rel.relatedId].StatusFlags & 6) == 0) {
                                    continue;
                                }
                                // The low 25 bits index the per-relationship driving dates and
                                // lags.
                                var relId = relFlags & 0x01FF_FFFF;
                                var drivingDate = relDrivingDates.rawArrayUnsafe[relId];
                                var pred = schedule.activities.rawArrayUnsafe[rel.relatedId];
                                var predCalendar = schedule.calendars.rawArrayUnsafe[pred.calendarId];
                                if (drivingDate < 0) { throw new Exception("fix"); }
                                // Bits 25 and 26 give the type. Types 0 and 1 measure slack to
                                // this activity's start and are skipped once it has started. Types
                                // 2 and 3 measure to its finish, preferring the recorded true
                                // finish. Types 1 and 3 are skipped once the predecessor has
                                // started. Slack is counted in working minutes on the
                                // predecessor's calendar.
                                var relType = (relFlags >> 25) & 3;
                                var (isDriving, slack) = relType switch {
                                    0 => activity.actualStart < Int32.MaxValue
                                        ? (false, Int32.MaxValue)
                                        : (true, predCalendar.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, constrainedStart)),
                                    1 => pred.actualStart < Int32.MaxValue | activity.actualStart < Int32.MaxValue
                                        ? (false, Int32.MaxValue)
                                        : (true, predCalendar.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, constrainedStart)),
                                    2 => (true, predCalendar.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, trueRemFinishOr(activity.id, constrainedFinish))),
                                    _ => pred.actualStart < Int32.MaxValue
                                        ? (false, Int32.MaxValue)
                                        : (true, predCalendar.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, trueRemFinishOr(activity.id, constrainedFinish)))
                                };
                                // Bit 29 marks a lag. For driving lagged relationships, the
                                // distance to the predecessor calendar's next nonworking period
                                // bounds the next jump: positive lags bound finish jumps, negative
                                // lags bound start jumps.
                                if ((relFlags & 0x2000_0000) != 0 && isDriving) {
                                    var lag = remLags.rawArrayUnsafe[relId];
                                    if (lag > 0) {
                                        minUntilNextFinishJump = Math.Min(minUntilNextFinishJump, predCalendar.GetRealTimeDistanceToNextNonworkingPeriod(drivingDate));
                                    } else if (lag < 0) {
                                        minUntilNextStartJump = Math.Min(minUntilNextStartJump, predCalendar.GetRealTimeDistanceToNextNonworkingPeriodForPotentialNegative(drivingDate));
                                    }
                                }
                                // Start-type and finish-type slacks are minimised separately
                                // because a snapped finish later recomputes only the finish side.
                                if (relType <= 1) {
                                    startSlack = Math.Min(startSlack, slack);
                                } else {
                                    finishSlack = Math.Min(finishSlack, slack);
                                }
                            }
                        }
                        // Reads the values still held from the previous pass, so a move later than
                        // last time also counts as pushed.
                        var wasPushed = startSlack == 0 | finishSlack == 0
                            | constrainedStart > remEarlyStarts.rawArrayUnsafe[activity.id]
                            | constrainedFinish > remEarlyFinishes.rawArrayUnsafe[activity.id];
                        Int32 pushedStart, pushedFinish;
                        // A pushed activity, or one sitting at the data date, has its finish
                        // re-expressed through working time with the start-side mapping; finish
                        // milestones take that date for both ends.
                        if (startSlack == 0 | finishSlack == 0 | isAtDataDate) {
                            var snappedFinish = activityCalendar.ToRealTimeStart(activityCalendar.ToWorkingTimeUnsafe(constrainedFinish));
                            (pushedStart, pushedFinish) = activityType == Drarotro.ActivityType.FinishMilestone
                                ? (snappedFinish, snappedFinish)
                                : (constrainedStart, snappedFinish);
                        } else {
                            (pushedStart, pushedFinish) = (constrainedStart, constrainedFinish);
                        }
                        // When snapping changed the finish, the data-date test is redone with the
                        // pushed start and finish slack is recomputed against the pushed finish.
                        // Non-milestones recheck only finish-type relationships; finish milestones
                        // also reset start slack and recheck all types.
                        if (constrainedFinish != pushedFinish) {
                            isAtDataDate = pushedStart == dataDate && canBePushed;
                            finishSlack = Int32.MaxValue;
                            if (activityType == Drarotro.ActivityType.FinishMilestone) {
                                startSlack = Int32.MaxValue;
                            }
                            if (followsDrivingPredecessors) {
                                for (var predIndex = 0; predIndex < preds.Length; predIndex++) {
                                    var rel = preds[predIndex];
                                    var relFlags = rel.exists_ignored_hasLag_unused_isFinal_relType_id;
                                    if ((relFlags & unchecked((int)0xC000_0000)) != Int32.MinValue
                                        || (actShiftingStatuses.rawArrayUnsafe[rel.relatedId].StatusFlags & 6) == 0) {
                                        continue;
                                    }
                                    var relType = (relFlags >> 25) & 3;
                                    if (activityType != Drarotro.ActivityType.FinishMilestone && relType < 2) {
                                        continue;
                                    }
                                    var pred = schedule.activities.rawArrayUnsafe[rel.relatedId];
                                    var predCalendar = schedule.calendars.rawArrayUnsafe[pred.calendarId];
                                    var drivingDate = relDrivingDates.rawArrayUnsafe[relFlags & 0x01FF_FFFF];
                                    if (drivingDate < 0) { throw new Exception("fix"); }
                                    // As in the first scan, types 1 and 3 give no slack once the
                                    // predecessor has started.
                                    var slack = (relType & 1) == 1 && pred.actualStart < Int32.MaxValue
                                        ? Int32.MaxValue
                                        : predCalendar.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, pushedFinish);
                                    finishSlack = Math.Min(finishSlack, slack);
                                }
                            }
                        }
                        var minSlack = Math.Min(startSlack, finishSlack);
                        var isPushed = minSlack == 0 | isAtDataDate;
                        // Completed non-milestones get separate start and finish flags from their
                        // own slacks, where zero start slack with equal dates also sets the finish
                        // flag. All other activities use isPushed for both flags.
                        var (startShifting, finishShifting) =
                            activity.actualFinish < Int32.MaxValue
                            && activityType != Drarotro.ActivityType.StartMilestone
                            && activityType != Drarotro.ActivityType.FinishMilestone
                                ? (startSlack == 0, finishSlack == 0 || (startSlack == 0 && pushedStart == pushedFinish))
                                : (isPushed, isPushed);
                        actWasPushed.rawArrayUnsafe[activity.id] = wasPushed;
                        actShiftingStatuses.rawArrayUnsafe[activity.id] = new ActShiftingStatus(startShifting, finishShifting, false);
                        actIsBeingPushed.rawArrayUnsafe[activity.id] = minSlack == 0;
                        // Zero slack is excluded, so this minimum is the nearest nonzero slack in
                        // working minutes.
                        minUntilNextPotentialIsShiftingChange = Math.Min(minUntilNextPotentialIsShiftingChange, minSlack == 0 ? Int32.MaxValue : minSlack);
                        // Pushed activities bound the next jumps by the distance from their pushed
                        // dates to the next nonworking period. Finish milestones skip the start
                        // bound and start milestones skip the finish bound.
                        if (isPushed) {
                            if (activityType != Drarotro.ActivityType.FinishMilestone) {
                                minUntilNextStartJump = Math.Min(minUntilNextStartJump, activityCalendar.GetRealTimeDistanceToNextNonworkingPeriod(pushedStart));
                            }
                            if (activityType != Drarotro.ActivityType.StartMilestone) {
                                minUntilNextFinishJump = Math.Min(minUntilNextFinishJump, activityCalendar.GetRealTimeDistanceToNextNonworkingPeriod(pushedFinish));
                            }
                        }
                        (finalStart, finalFinish) = (pushedStart, pushedFinish);
                    } else {
                        (finalStart, finalFinish) = (constrainedStart, constrainedFinish);
                    }
                    // Overwritten only after wasPushed has compared against the previous values.
                    remEarlyStarts.rawArrayUnsafe[activity.id] = finalStart;
                    remEarlyFinishes.rawArrayUnsafe[activity.id] = finalFinish;
                    // Status comes from the actuals alone. Example: an actual finish of 400 and
                    // computed finishes of 620 and 580 give projectFinish = 620.
                    if (activity.actualFinish < Int32.MaxValue) {
                        statuses.rawArrayUnsafe[activity.id] = ActivityStatus.Completed;
                        projectFinish = Math.Max(projectFinish, activity.actualFinish);
                    } else {
                        statuses.rawArrayUnsafe[activity.id] = activity.actualStart < Int32.MaxValue
                            ? ActivityStatus.InProgress
                            : ActivityStatus.NotStarted;
                        projectFinish = Math.Max(projectFinish, finalFinish);
                    }
                }
            }
            output.projectFinish = projectFinish;
            // Without finalisation, the post-ALAP finish equals projectFinish.
            if (finalizeALAPs) { doALAPFinalizationAlternate(schedule, hasForwardImpulse, pseudoShiftingALAPActs, output); }
            else { output.postALAPProjectFinish = output.projectFinish; }
            // Other impulse modes leave impulseData's minimums at their earlier values.
            if (hasForwardImpulse) {
                impulseData.minUntilNextPotentialIsShiftingChange = minUntilNextPotentialIsShiftingChange;
                impulseData.minUntilNextStartJump = minUntilNextStartJump;
                impulseData.minUntilNextFinishJump = minUntilNextFinishJump;
            }
        }
    }
}
