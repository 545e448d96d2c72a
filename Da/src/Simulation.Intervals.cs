/*
 * The simulation's run through a period (simulateIntervals): from instant to instant, the
 * engine's schedule, the finish and start jumps of the target finish, the interval's activities
 * and their criticality, duration consumed, and the finish snapshot's actuals as they come.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using UtilFs.Collections;
using Drarotro.Scheduling;
using static Drarotro.Scheduling.Calendars;
using static Drarotro.Scheduling.Engine;
using Customization;

namespace Da {
    public static partial class Simulation {
        /// <summary>
        /// Walks the period from intervalStart to periodFinish one interval at a time. Each pass
        /// reschedules with a forward impulse at the interval's start and records finish jumps. It
        /// then sorts the flagged activities into postponing, stalling, executing and
        /// out-of-sequence groups, and picks the interval's finish from ten candidate instants.
        /// Next it consumes working time, reschedules at the finish and records the Interval event.
        /// Finally it takes the actuals due at the finish, records start jumps at a jump instant,
        /// and calls applyActualsAndRecordRecovery. The lists and sets are scratch space cleared
        /// each pass, while the FSharpRef values carry state across passes and back to the caller.
        /// </summary>
        internal static void simulateIntervals(CancellationToken token, FSharpFunc<double, Unit> reportFraction,
            SimulationParameters parameters, CustomizedDiff diff, List<SimulationEvent> events, int periodStart,
            int periodFinish, double periodInvLength, int baseDateDayOffset, int periodReportingUnit,
            ScheduleInputs<Types.UnifiedCalendarVersion> scheduleInputs, ScheduleCalculationBuffers engineBuffers,
            ForwardPassOutput forwardPassOutput, int[] activitiesToRemove, List<ActivityStartedEvent> syntheticActualStarts,
            List<ActivityFinishedEvent> syntheticActualFinishes, Queue<ActivityStartedEvent> upcomingActualStarts,
            Queue<ActivityFinishedEvent> upcomingActualFinishes, Dictionary<int, int> actMinRemainingBeforeStall,
            TypedIndexArray<int> workingMinInIntervalByCalId, Dictionary<int, int> actDailyOutOfSequenceProgress,
            TypedIndexArray<bool> actWasPushed, TypedIndexArray<bool> actIsBeingPushed, TypedIndexArray<ActShiftingStatus> actIsShifting,
            HashSet<int> pseudoShiftingALAPActs, ImpulseData impulseData, FSharpFunc<ForwardPassOutput, int> getTargetFinish, int[] actRemStartsCopy,
            List<int> normallyExecutingActivities, List<int> outOfSequenceExecutingActivities, List<int> postponingActivities,
            List<int> stallingActivities, HashSet<int> activeActivities, List<int> startingActivities, List<int> finishingActivities,
            HashSet<ValueTuple<int, int>> startingEarlyActivities, HashSet<ValueTuple<int, int>> finishingEarlyActivities,
            List<int> executingActivitiesWithFinishJump, HashSet<int> activitiesIgnoringStartJump,
            List<StartJump> startJumps, List<FinishJump> finishJumps,
            List<ActivityInterval> activityIntervals, List<EarlyActual> earlyActuals, List<OutOfSequenceActivityProgress> oosProgresses,
            List<DurationConsumptionInterval> consumptionIntervals,
            List<OutOfSequenceDurationConsumptionInstant> oosConsumptionInstants, List<int[]> drivingPaths, List<DrivingPathsInterval> drivingPathsSequence,
            List<ValueTuple<int, int>> actOosProgressRecoveryBuffer,
            FSharpRef<BackwardPassOutput> backwardPassOutputA, FSharpRef<BackwardPassOutput> backwardPassOutputB, FSharpRef<int> maxProjectFinish,
            FSharpRef<int> currTargetFinish,
            FSharpRef<int> nextFutureRemStart, FSharpRef<bool> isCriticalShiftingActivity, FSharpRef<int> currDrivingPaths,
            FSharpRef<int> currDrivingPathsFirstEvtIdx, FSharpRef<int> numSamples, FSharpRef<int> nextReportingMin, int intervalStart) {
            while (true) {
                // numSamples counts passes across calls; every eighth pass checks for
                // cancellation.
                numSamples.contents = numSamples.contents + 1;
                // The remaining early starts are copied before the impulse reschedule overwrites
                // them. This lets the finish-jump check tell which activities were due at
                // intervalStart beforehand.
                Array.Copy(forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe, actRemStartsCopy, actRemStartsCopy.Length);
                // As everywhere here, the new pass goes to B while A holds the last one, and the
                // refs are swapped once the comparisons are done.
                Engine.scheduleWithImpulse(Engine.Impulse.Forward, impulseData, parameters.target, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                updateMaxProjectFinish(maxProjectFinish, forwardPassOutput);
                int targetFinish = getTargetFinish.Invoke(forwardPassOutput);
                bool drivingPathsEquivalent = areDrivingPathsEquivalent(backwardPassOutputA.contents, backwardPassOutputB.contents, scheduleInputs);
                // On a change of driving paths, the path set is reused by index if seen before, or
                // else appended. The running paths interval ends at the last event so far, and the
                // new one starts at events.Count, the index of the next event added.
                if (!drivingPathsEquivalent) {
                    int[] pathsFound = getDrivingPaths(scheduleInputs, backwardPassOutputB.contents);
                    FSharpValueOption<int> cachedId = tryGetCachedDrivingPathsId(drivingPaths, pathsFound, scheduleInputs);
                    int newDrivingPaths;
                    if (cachedId.IsSome) {
                        newDrivingPaths = cachedId.Value;
                    } else {
                        newDrivingPaths = drivingPaths.Count;
                        drivingPaths.Add(pathsFound);
                    }
                    drivingPathsSequence.Add(createDrivingPathsInterval(currDrivingPaths.contents, currDrivingPathsFirstEvtIdx.contents, events.Count - 1));
                    currDrivingPaths.contents = newDrivingPaths;
                    currDrivingPathsFirstEvtIdx.contents = events.Count;
                }
                // The target finish moved later at intervalStart. The loop looks for activities
                // that were due at intervalStart before the reschedule, were not pushed, and have
                // the top bit of exists_activityConstraint set. Only activities that cannot jump
                // are recorded, so the last FinishJump argument is false in each entry.
                if (targetFinish > currTargetFinish.contents) {
                    finishJumps.Clear();
                    TypedIndexArray<ActivityStatus> actStatuses = forwardPassOutput.actStatuses;
                    TypedIndexArray<ActivityInputs> activities = scheduleInputs.activities;
                    for (int i = 0; i < actRemStartsCopy.Length; i++) {
                        if (actRemStartsCopy[i] == intervalStart && !actWasPushed.rawArrayUnsafe[i]) {
                            ActivityInputs actInputs = activities.rawArrayUnsafe[i];
                            if ((actInputs.exists_activityConstraint & int.MinValue) != 0) {
                                switch (actStatuses.rawArrayUnsafe[i]) {
                                case ActivityStatus.NotStarted: {
                                    // A not-started activity counts when its start or finish had
                                    // float 0 or less in the previous pass. It cannot jump when a
                                    // critical side is weakly critical in the new pass.
                                    bool startIsCritical = backwardPassOutputA.contents.actStartTotalFloats.rawArrayUnsafe[i] <= 0;
                                    bool finishIsCritical = backwardPassOutputA.contents.actFinishTotalFloats.rawArrayUnsafe[i] <= 0;
                                    if (startIsCritical || finishIsCritical) {
                                        bool canJump = !((startIsCritical && backwardPassOutputB.contents.actStartIsWeaklyCritical.rawArrayUnsafe[i])
                                                         || (finishIsCritical && backwardPassOutputB.contents.actFinishIsWeaklyCritical.rawArrayUnsafe[i]));
                                        if (!canJump)
                                            finishJumps.Add(new FinishJump(i, true, canJump));
                                    }
                                    break;
                                }
                                case ActivityStatus.InProgress: {
                                    // An in-progress activity counts only when it has no minutes
                                    // left before stalling and its finish had float 0 or less. The
                                    // indexer throws if the activity has no stall entry.
                                    if (actMinRemainingBeforeStall[i] == 0 && backwardPassOutputA.contents.actFinishTotalFloats.rawArrayUnsafe[i] <= 0) {
                                        bool canJump = !backwardPassOutputB.contents.actFinishIsWeaklyCritical.rawArrayUnsafe[i];
                                        if (!canJump)
                                            finishJumps.Add(new FinishJump(i, false, canJump));
                                    }
                                    break;
                                }
                                }
                            }
                        }
                    }
                    // The FinishJumps event is an instant at intervalStart carrying the whole
                    // change of target finish.
                    if (finishJumps.Count > 0)
                        events.Add(new SimulationEvent(events.Count, intervalStart, intervalStart, targetFinish - currTargetFinish.contents, SimulationEventDetail.NewFinishJumps(finishJumps.ToArray())));
                } else if (!drivingPathsEquivalent) {
                    events.Add(new SimulationEvent(events.Count, intervalStart, intervalStart, 0, SimulationEventDetail.NewFinishJumps(Array.Empty<FinishJump>())));
                }
                // Swap so that A holds this pass; the float and criticality reads below use it.
                BackwardPassOutput swap = backwardPassOutputA.contents;
                backwardPassOutputA.contents = backwardPassOutputB.contents;
                backwardPassOutputB.contents = swap;
                currTargetFinish.contents = targetFinish;
                // The groups are rebuilt from scratch each pass. Only activities with the top bit
                // of exists_activityConstraint set are sorted, and int.MaxValue in actualStart or
                // actualFinish means none.
                normallyExecutingActivities.Clear();
                outOfSequenceExecutingActivities.Clear();
                postponingActivities.Clear();
                stallingActivities.Clear();
                activeActivities.Clear();
                nextFutureRemStart.contents = int.MaxValue;
                for (int i = 0; i < forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe.Length; i++) {
                    ActivityInputs actInputs = scheduleInputs.activities.rawArrayUnsafe[i];
                    if ((actInputs.exists_activityConstraint & int.MinValue) != 0) {
                        int remEarlyStart = forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe[i];
                        // Activities due now are sorted as follows. A pushed one counts only as
                        // out-of-sequence executing (started, unfinished, with minutes left before
                        // stall) and is not active. An unstarted one is postponing. A started,
                        // unfinished one is stalling when it has no minutes left before stall, and
                        // executing otherwise. Finished ones join no group.
                        if (remEarlyStart == intervalStart) {
                            if (actIsBeingPushed.rawArrayUnsafe[i]) {
                                if (actInputs.actualStart < int.MaxValue && !(actInputs.actualFinish < int.MaxValue) && actMinRemainingBeforeStall[i] > 0)
                                    outOfSequenceExecutingActivities.Add(i);
                            } else if (actInputs.actualStart >= int.MaxValue) {
                                postponingActivities.Add(i);
                                activeActivities.Add(i);
                            } else if (actInputs.actualFinish >= int.MaxValue) {
                                if (actMinRemainingBeforeStall[i] == 0)
                                    stallingActivities.Add(i);
                                else
                                    normallyExecutingActivities.Add(i);
                                activeActivities.Add(i);
                            }
                        } else if (remEarlyStart > intervalStart) {
                            if (actInputs.actualStart < int.MaxValue && !(actInputs.actualFinish < int.MaxValue) && actMinRemainingBeforeStall[i] > 0)
                                outOfSequenceExecutingActivities.Add(i);
                            ActShiftingStatus shiftingStatus = actIsShifting.rawArrayUnsafe[i];
                            if ((shiftingStatus.payload & 6) == 0 || pseudoShiftingALAPActs.Contains(i)) {
                                nextFutureRemStart.contents = Math.Min(nextFutureRemStart.contents, remEarlyStart);
                            }
                        }
                    }
                }
                // The impulse gives offsets from intervalStart. int.MaxValue means none and is
                // kept as is, since adding it would overflow.
                int nextPotentialIsShiftingChange = (impulseData.minUntilNextPotentialIsShiftingChange == int.MaxValue) ? int.MaxValue : (intervalStart + impulseData.minUntilNextPotentialIsShiftingChange);
                int nextStartJump = (impulseData.minUntilNextStartJump == int.MaxValue) ? int.MaxValue : (intervalStart + impulseData.minUntilNextStartJump);
                int nextFinishJump = (impulseData.minUntilNextFinishJump == int.MaxValue) ? int.MaxValue : (intervalStart + impulseData.minUntilNextFinishJump);
                // The heads of the actual queues give the next known actual start and finish.
                int nextOosUnknownActual = (upcomingActualStarts.Count > 0) ? upcomingActualStarts.Peek().instant : int.MaxValue;
                int nextOosUnknownFinish = (upcomingActualFinishes.Count > 0) ? upcomingActualFinishes.Peek().instant : int.MaxValue;
                // The earliest instant an executing activity could run out of minutes before
                // stalling, counting its working minutes as real minutes from intervalStart. For
                // example, 120 minutes left at 1000 gives 1120.
                int normalMinRemaining = normallyExecutingActivities.Select(act => actMinRemainingBeforeStall[act]).Aggregate(int.MaxValue, Math.Min);
                int oosMinRemaining = outOfSequenceExecutingActivities.Select(act => actMinRemainingBeforeStall[act]).Aggregate(int.MaxValue, Math.Min);
                int minRemainingBeforeStall = Math.Min(normalMinRemaining, oosMinRemaining);
                int nextCandidateMinRemEnd = (minRemainingBeforeStall == int.MaxValue) ? int.MaxValue : (intervalStart + minRemainingBeforeStall);
                // A critical activity that is shifting (bits 1 and 2 set, not pseudo-shifting
                // ALAP) and still has an open start or finish turns off the float-based candidate
                // below. The search stops at the first one found.
                isCriticalShiftingActivity.contents = false;
                TypedIndexArray<int> startTotalFloats = backwardPassOutputA.contents.actStartTotalFloats;
                TypedIndexArray<int> finishTotalFloats = backwardPassOutputA.contents.actFinishTotalFloats;
                bool searching = true;
                for (int i = 0; i < actIsShifting.rawArrayUnsafe.Length && searching; i++) {
                    ActivityInputs actInputs = scheduleInputs.activities.rawArrayUnsafe[i];
                    if ((finishTotalFloats.rawArrayUnsafe[i] <= 0 && actInputs.actualFinish >= int.MaxValue) || (startTotalFloats.rawArrayUnsafe[i] <= 0 && actInputs.actualStart >= int.MaxValue)) {
                        ActShiftingStatus shiftingStatus = actIsShifting.rawArrayUnsafe[i];
                        if ((shiftingStatus.payload & 6) != 0 && !pseudoShiftingALAPActs.Contains(i)) {
                            isCriticalShiftingActivity.contents = true;
                            searching = false;
                        }
                    }
                }
                int normalFloatConstraintResolution;
                if (isCriticalShiftingActivity.contents)
                    normalFloatConstraintResolution = int.MaxValue;
                else {
                    // Otherwise, the candidate is the earliest instant at which a postponing or
                    // stalling activity's float could cross a threshold: down to
                    // nearCriticalMinutes if above it, or else down to 0. With nearCriticalMinutes
                    // 480, float 600 gives 120 and float 300 gives 300. Postponing activities use
                    // the lesser of start and finish float, and stalling ones use the finish
                    // float.
                    int otherNextPotentialChange = int.MaxValue;
                    foreach (int actIdx in postponingActivities) {
                        int actFloat = Math.Min(startTotalFloats.rawArrayUnsafe[actIdx], finishTotalFloats.rawArrayUnsafe[actIdx]);
                        int untilCriticalityChange = (actFloat > parameters.nearCriticalMinutes) ? (actFloat - parameters.nearCriticalMinutes) : actFloat;
                        otherNextPotentialChange = Math.Min(otherNextPotentialChange, untilCriticalityChange);
                    }
                    foreach (int actIdx in stallingActivities) {
                        int actFloat = finishTotalFloats.rawArrayUnsafe[actIdx];
                        int untilCriticalityChange = (actFloat > parameters.nearCriticalMinutes) ? (actFloat - parameters.nearCriticalMinutes) : actFloat;
                        otherNextPotentialChange = Math.Min(otherNextPotentialChange, untilCriticalityChange);
                    }
                    // With no such activity, the sum wraps past int.MaxValue to a negative number
                    // for any positive intervalStart, and that is mapped back to int.MaxValue.
                    int resolution = intervalStart + otherNextPotentialChange;
                    normalFloatConstraintResolution = (resolution < 0) ? int.MaxValue : resolution;
                }
                // While anything executes out of sequence or progress is pending, the next day
                // boundary is a candidate, counted in days aligned by baseDateDayOffset. Example:
                // offset 360 and intervalStart 1000 give (1360 / 1440 + 1) * 1440 - 360 = 1080.
                // Reaching it makes the actuals call fold the day's progress.
                int nextReportedDay = (outOfSequenceExecutingActivities.Count > 0 || actDailyOutOfSequenceProgress.Count > 0)
                    ? ((intervalStart + baseDateDayOffset) / 1440 + 1) * 1440 - baseDateDayOffset
                    : int.MaxValue;
                // periodFinish is one of the ten candidates, and the loop ends once an interval
                // reaches it.
                int intervalFinish = UtilFs.General.min10(nextPotentialIsShiftingChange, nextStartJump, nextFinishJump, nextOosUnknownActual, nextOosUnknownFinish, nextCandidateMinRemEnd, periodFinish, normalFloatConstraintResolution, nextFutureRemStart.contents, nextReportedDay);
                // The jump instant is the next start jump, unless an executing activity below runs
                // out right at nonworking time, which moves it to intervalFinish.
                int jumpInstant = nextStartJump;
                executingActivitiesWithFinishJump.Clear();
                // Working minutes per calendar in the interval are computed only when something
                // executes.
                if (normallyExecutingActivities.Count > 0 || outOfSequenceExecutingActivities.Count > 0) {
                    for (int i = 0; i < scheduleInputs.calendars.rawArrayUnsafe.Length; i++) {
                        workingMinInIntervalByCalId.rawArrayUnsafe[i] = scheduleInputs.calendars.rawArrayUnsafe[i].GetWorkingMinutesBetween(intervalStart, intervalFinish);
                    }
                    // A normally executing activity consumes its calendar's working minutes,
                    // capped at its minutes left before stall, from both that count and its
                    // remaining duration. Example: 480 working minutes and 300 left means 300 are
                    // consumed and 0 remain, so the activity stalls next pass. An activity whose
                    // remaining duration reaches 0 where the calendar shows no real time until
                    // nonworking time is marked for a finish jump at intervalFinish.
                    foreach (int actIdx in normallyExecutingActivities) {
                        ActivityInputs actInputs = scheduleInputs.activities.rawArrayUnsafe[actIdx];
                        int actCalId = actInputs.calendarId;
                        int calWorkingMin = workingMinInIntervalByCalId.rawArrayUnsafe[actCalId];
                        int previousMinRemaining = actMinRemainingBeforeStall[actIdx];
                        int consumedMin = Math.Min(calWorkingMin, previousMinRemaining);
                        actMinRemainingBeforeStall[actIdx] = previousMinRemaining - consumedMin;
                        int beforeConsumption = actInputs.remainingDuration;
                        int afterConsumption = beforeConsumption - consumedMin;
                        actInputs.remainingDuration = afterConsumption;
                        if (afterConsumption == 0) {
                            int realtimeDistanceToNextNonworkingPeriod = scheduleInputs.calendars.rawArrayUnsafe[actInputs.calendarId].GetRealTimeDistanceToNextNonworkingPeriodUnsafe(intervalFinish);
                            if (realtimeDistanceToNextNonworkingPeriod <= 0) {
                                executingActivitiesWithFinishJump.Add(actIdx);
                                jumpInstant = intervalFinish;
                            }
                        }
                    }
                    // Out-of-sequence work only lowers the minutes before stall and adds to the
                    // day's progress map. Its remaining duration changes later, when the actuals
                    // call folds the progress at the day boundary.
                    foreach (int actIdx in outOfSequenceExecutingActivities) {
                        ActivityInputs actInputs = scheduleInputs.activities.rawArrayUnsafe[actIdx];
                        int actCalId = actInputs.calendarId;
                        int calWorkingMin = workingMinInIntervalByCalId.rawArrayUnsafe[actCalId];
                        int previousMinRemaining = actMinRemainingBeforeStall[actIdx];
                        int consumedMin = Math.Min(calWorkingMin, previousMinRemaining);
                        actMinRemainingBeforeStall[actIdx] = previousMinRemaining - consumedMin;
                        FSharpValueOption<int> existing = UtilFs.General.tryGetv<int, int>(actDailyOutOfSequenceProgress, actIdx);
                        if (existing.IsSome) {
                            int newConsumedMin = existing.Value + consumedMin;
                            actDailyOutOfSequenceProgress[actIdx] = newConsumedMin;
                        } else {
                            actDailyOutOfSequenceProgress.Add(actIdx, consumedMin);
                        }
                    }
                }
                // The data date moves to the interval's finish before rescheduling.
                scheduleInputs.dataDate = intervalFinish;
                // At a jump instant, the activities marked for a finish jump get a shifting status
                // with the first two flags set and bit 0 kept, and the reschedule uses a backward
                // impulse. Otherwise a plain schedule runs.
                if (intervalFinish == jumpInstant) {
                    foreach (int actIdx in executingActivitiesWithFinishJump) {
                        actIsShifting.rawArrayUnsafe[actIdx] = new ActShiftingStatus(true, true, (actIsShifting.rawArrayUnsafe[actIdx].payload & 1) != 0);
                    }
                    Engine.scheduleWithImpulse(Engine.Impulse.Backward, impulseData, parameters.target, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                } else {
                    Engine.schedule(parameters.target, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                }
                updateMaxProjectFinish(maxProjectFinish, forwardPassOutput);
                int intervalTargetFinish = getTargetFinish.Invoke(forwardPassOutput);
                int targetFinishChange = intervalTargetFinish - currTargetFinish.contents;
                // Each group's activities are recorded with criticality from the floats captured
                // from A, the pass at the interval's start. Float 0 or less is critical, float up
                // to nearCriticalMinutes is near-critical, and anything above is non-critical; for
                // example, with 480, a float of 200 is near-critical.
                activityIntervals.Clear();
                foreach (int actIdx in postponingActivities) {
                    int totalFloat = Math.Min(startTotalFloats.rawArrayUnsafe[actIdx], finishTotalFloats.rawArrayUnsafe[actIdx]);
                    Criticality criticality;
                    if (totalFloat <= 0) {
                        criticality = Criticality.Critical;
                    } else if (totalFloat <= parameters.nearCriticalMinutes) {
                        criticality = Criticality.NearCritical;
                    } else {
                        criticality = Criticality.NonCritical;
                    }
                    activityIntervals.Add(new ActivityInterval(actIdx, IntervalStatus.PostponingStart, criticality));
                }
                foreach (int actIdx in stallingActivities) {
                    int totalFloat = finishTotalFloats.rawArrayUnsafe[actIdx];
                    Criticality criticality;
                    if (totalFloat <= 0) {
                        criticality = Criticality.Critical;
                    } else if (totalFloat <= parameters.nearCriticalMinutes) {
                        criticality = Criticality.NearCritical;
                    } else {
                        criticality = Criticality.NonCritical;
                    }
                    activityIntervals.Add(new ActivityInterval(actIdx, IntervalStatus.StallingFinish, criticality));
                }
                foreach (int actIdx in normallyExecutingActivities) {
                    int totalFloat = Math.Min(startTotalFloats.rawArrayUnsafe[actIdx], finishTotalFloats.rawArrayUnsafe[actIdx]);
                    Criticality criticality;
                    if (totalFloat <= 0) {
                        criticality = Criticality.Critical;
                    } else if (totalFloat <= parameters.nearCriticalMinutes) {
                        criticality = Criticality.NearCritical;
                    } else {
                        criticality = Criticality.NonCritical;
                    }
                    activityIntervals.Add(new ActivityInterval(actIdx, IntervalStatus.Executing, criticality));
                }
                // Out-of-sequence execution is always recorded as non-critical.
                foreach (int actIdx in outOfSequenceExecutingActivities) {
                    activityIntervals.Add(new ActivityInterval(actIdx, IntervalStatus.ExecutingOutOfSequence, Criticality.NonCritical));
                }
                // The Interval event spans intervalStart to intervalFinish and carries the change
                // of target finish that the interval's consumption caused.
                SimulationEvent intervalEvent = new SimulationEvent(events.Count, intervalStart, intervalFinish, targetFinishChange, SimulationEventDetail.NewInterval(activityIntervals.ToArray()));
                events.Add(intervalEvent);
                if (!areDrivingPathsEquivalent(backwardPassOutputA.contents, backwardPassOutputB.contents, scheduleInputs)) {
                    int[] pathsFound = getDrivingPaths(scheduleInputs, backwardPassOutputB.contents);
                    FSharpValueOption<int> cachedId = tryGetCachedDrivingPathsId(drivingPaths, pathsFound, scheduleInputs);
                    int newDrivingPaths;
                    if (cachedId.IsSome) {
                        newDrivingPaths = cachedId.Value;
                    } else {
                        newDrivingPaths = drivingPaths.Count;
                        drivingPaths.Add(pathsFound);
                    }
                    drivingPathsSequence.Add(createDrivingPathsInterval(currDrivingPaths.contents, currDrivingPathsFirstEvtIdx.contents, intervalEvent.idx - 1));
                    currDrivingPaths.contents = newDrivingPaths;
                    currDrivingPathsFirstEvtIdx.contents = intervalEvent.idx;
                }
                // Swap so that A holds the pass at intervalFinish.
                swap = backwardPassOutputA.contents;
                backwardPassOutputA.contents = backwardPassOutputB.contents;
                backwardPassOutputB.contents = swap;
                currTargetFinish.contents = intervalTargetFinish;
                // The actuals due exactly at intervalFinish are taken from the queue heads; later
                // ones stay queued.
                startingActivities.Clear();
                finishingActivities.Clear();
                while (upcomingActualStarts.Count > 0 && upcomingActualStarts.Peek().instant == intervalFinish) {
                    ActivityStartedEvent ev = upcomingActualStarts.Dequeue();
                    startingActivities.Add(ev.activityId);
                }
                while (upcomingActualFinishes.Count > 0 && upcomingActualFinishes.Peek().instant == intervalFinish) {
                    ActivityFinishedEvent ev = upcomingActualFinishes.Dequeue();
                    finishingActivities.Add(ev.activityId);
                }
                // Activities in activitiesToRemove get synthetic actuals at the instant their
                // forecast start or finish is reached. These are applied along with the real ones
                // and kept in the synthetic lists.
                foreach (int actIdx in activitiesToRemove) {
                    ActivityInputs actInputs = scheduleInputs.activities.rawArrayUnsafe[actIdx];
                    if (actInputs.actualStart >= int.MaxValue && forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe[actIdx] == intervalFinish) {
                        startingActivities.Add(actIdx);
                        syntheticActualStarts.Add(new ActivityStartedEvent(actIdx, intervalFinish));
                    }
                    if (actInputs.actualFinish >= int.MaxValue && forwardPassOutput.actRemEarlyFinishes.rawArrayUnsafe[actIdx] == intervalFinish) {
                        finishingActivities.Add(actIdx);
                        syntheticActualFinishes.Add(new ActivityFinishedEvent(actIdx, intervalFinish));
                    }
                }
                // At a jump instant, finishing activities that were active and forecast to finish
                // now are finished directly (start set if missing, remaining 0) and kept out of
                // the start jumps. The schedule is then run again.
                if (intervalFinish == jumpInstant) {
                    activitiesIgnoringStartJump.Clear();
                    foreach (int actIdx in finishingActivities) {
                        if (activeActivities.Contains(actIdx) && forwardPassOutput.actRemEarlyFinishes.rawArrayUnsafe[actIdx] == intervalFinish) {
                            activitiesIgnoringStartJump.Add(actIdx);
                            ActivityInputs actInputs = scheduleInputs.activities.rawArrayUnsafe[actIdx];
                            if (actInputs.actualStart >= int.MaxValue)
                                actInputs.actualStart = intervalFinish;
                            actInputs.actualFinish = intervalFinish;
                            actInputs.remainingDuration = 0;
                        }
                    }
                    Engine.schedule(parameters.target, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                    updateMaxProjectFinish(maxProjectFinish, forwardPassOutput);
                    int newTargetFinish = getTargetFinish.Invoke(forwardPassOutput);
                    bool drivingPathsChanged = !areDrivingPathsEquivalent(backwardPassOutputA.contents, backwardPassOutputB.contents, scheduleInputs);
                    if (drivingPathsChanged) {
                        int[] pathsFound = getDrivingPaths(scheduleInputs, backwardPassOutputB.contents);
                        FSharpValueOption<int> cachedId = tryGetCachedDrivingPathsId(drivingPaths, pathsFound, scheduleInputs);
                        int newDrivingPaths;
                        if (cachedId.IsSome) {
                            newDrivingPaths = cachedId.Value;
                        } else {
                            newDrivingPaths = drivingPaths.Count;
                            drivingPaths.Add(pathsFound);
                        }
                        drivingPathsSequence.Add(createDrivingPathsInterval(currDrivingPaths.contents, currDrivingPathsFirstEvtIdx.contents, events.Count - 1));
                        currDrivingPaths.contents = newDrivingPaths;
                        currDrivingPathsFirstEvtIdx.contents = events.Count;
                    }
                    // Start jumps follow the finish-jump rules: postponing activities are judged
                    // by start or finish float, while stalling and finish-jump activities are
                    // judged by finish float. Only those that cannot jump are recorded, and the
                    // event is an instant at intervalFinish.
                    if (newTargetFinish > currTargetFinish.contents) {
                        startJumps.Clear();
                        foreach (int actIdx in postponingActivities) {
                            bool startIsCritical = backwardPassOutputA.contents.actStartTotalFloats.rawArrayUnsafe[actIdx] <= 0;
                            bool finishIsCritical = backwardPassOutputA.contents.actFinishTotalFloats.rawArrayUnsafe[actIdx] <= 0;
                            if ((startIsCritical || finishIsCritical) && !activitiesIgnoringStartJump.Contains(actIdx)) {
                                bool canJump = !((startIsCritical && backwardPassOutputB.contents.actStartIsWeaklyCritical.rawArrayUnsafe[actIdx])
                                                 || (finishIsCritical && backwardPassOutputB.contents.actFinishIsWeaklyCritical.rawArrayUnsafe[actIdx]));
                                if (!canJump)
                                    startJumps.Add(new StartJump(actIdx, true, canJump));
                            }
                        }
                        foreach (int actIdx in stallingActivities) {
                            if (backwardPassOutputA.contents.actFinishTotalFloats.rawArrayUnsafe[actIdx] <= 0 && !activitiesIgnoringStartJump.Contains(actIdx)) {
                                bool canJump = !backwardPassOutputB.contents.actFinishIsWeaklyCritical.rawArrayUnsafe[actIdx];
                                if (!canJump)
                                    startJumps.Add(new StartJump(actIdx, false, canJump));
                            }
                        }
                        foreach (int actIdx in executingActivitiesWithFinishJump) {
                            ActivityInputs actInputs = scheduleInputs.activities.rawArrayUnsafe[actIdx];
                            if (actInputs.remainingDuration == 0 && backwardPassOutputA.contents.actFinishTotalFloats.rawArrayUnsafe[actIdx] <= 0 && !activitiesIgnoringStartJump.Contains(actIdx)) {
                                bool canJump = !backwardPassOutputB.contents.actFinishIsWeaklyCritical.rawArrayUnsafe[actIdx];
                                if (!canJump)
                                    startJumps.Add(new StartJump(actIdx, false, canJump));
                            }
                        }

                        if (startJumps.Count > 0)
                            events.Add(new SimulationEvent(events.Count, intervalFinish, intervalFinish, newTargetFinish - currTargetFinish.contents, SimulationEventDetail.NewStartJumps(startJumps.ToArray())));
                    } else if (drivingPathsChanged) {
                        // When the target finish did not move later but the driving paths changed,
                        // an empty StartJumps event with zero change marks the instant.
                        events.Add(new SimulationEvent(events.Count, intervalFinish, intervalFinish, 0, SimulationEventDetail.NewStartJumps(Array.Empty<StartJump>())));
                    }
                    swap = backwardPassOutputA.contents;
                    backwardPassOutputA.contents = backwardPassOutputB.contents;
                    backwardPassOutputB.contents = swap;
                    currTargetFinish.contents = newTargetFinish;
                }
                // The day boundary is the designated instant for folding out-of-sequence progress.
                applyActualsAndRecordRecovery(parameters, diff, events, scheduleInputs, engineBuffers, forwardPassOutput, actMinRemainingBeforeStall, actDailyOutOfSequenceProgress, getTargetFinish, startingActivities, finishingActivities, startingEarlyActivities, finishingEarlyActivities, earlyActuals, oosProgresses, oosConsumptionInstants, drivingPaths, drivingPathsSequence, actOosProgressRecoveryBuffer, backwardPassOutputA, backwardPassOutputB, maxProjectFinish, currTargetFinish, currDrivingPaths, currDrivingPathsFirstEvtIdx, intervalFinish, intervalFinish == nextReportedDay);
                // Only normal execution is recorded here as duration consumed over the interval;
                // out-of-sequence consumption goes to oosConsumptionInstants in the actuals call.
                if (normallyExecutingActivities.Count > 0)
                    consumptionIntervals.Add(new DurationConsumptionInterval(intervalStart, intervalFinish, normallyExecutingActivities.ToArray()));
                // Progress is reported as the fraction of the period passed, and then
                // nextReportingMin moves in steps of periodReportingUnit past intervalFinish.
                // Example: periodStart 0, periodInvLength 0.0001 and a finish of 2500 give 0.25.
                if (intervalFinish >= nextReportingMin.contents) {
                    reportFraction.Invoke((intervalFinish - periodStart) * periodInvLength);
                    while (intervalFinish >= nextReportingMin.contents) {
                        nextReportingMin.contents = nextReportingMin.contents + periodReportingUnit;
                    }
                }
                if (intervalFinish >= periodFinish)
                    break;
                // (numSamples & 7) == 0 holds on every eighth pass.
                if ((numSamples.contents & 7) == 0)
                    token.ThrowIfCancellationRequested();
                // The next interval starts where this one finished.
                intervalStart = intervalFinish;
            }
        }
    }
}
