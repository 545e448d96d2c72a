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
                numSamples.contents = numSamples.contents + 1;
                Array.Copy(forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe, actRemStartsCopy, actRemStartsCopy.Length);
                Engine.scheduleWithImpulse(Engine.Impulse.Forward, impulseData, parameters.target, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                updateMaxProjectFinish(maxProjectFinish, forwardPassOutput);
                int targetFinish = getTargetFinish.Invoke(forwardPassOutput);
                bool drivingPathsEquivalent = areDrivingPathsEquivalent(backwardPassOutputA.contents, backwardPassOutputB.contents, scheduleInputs);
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
                                    bool st = backwardPassOutputA.contents.actStartTotalFloats.rawArrayUnsafe[i] <= 0;
                                    bool ed = backwardPassOutputA.contents.actFinishTotalFloats.rawArrayUnsafe[i] <= 0;
                                    if (st || ed) {
                                        bool canJump = !((st && backwardPassOutputB.contents.actStartIsWeaklyCritical.rawArrayUnsafe[i])
                                                         || (ed && backwardPassOutputB.contents.actFinishIsWeaklyCritical.rawArrayUnsafe[i]));
                                        if (!canJump)
                                            finishJumps.Add(new FinishJump(i, true, canJump));
                                    }
                                    break;
                                }
                                case ActivityStatus.InProgress: {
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
                    if (finishJumps.Count > 0)
                        events.Add(new SimulationEvent(events.Count, intervalStart, intervalStart, targetFinish - currTargetFinish.contents, SimulationEventDetail.NewFinishJumps(finishJumps.ToArray())));
                } else if (!drivingPathsEquivalent) {
                    events.Add(new SimulationEvent(events.Count, intervalStart, intervalStart, 0, SimulationEventDetail.NewFinishJumps(Array.Empty<FinishJump>())));
                }
                BackwardPassOutput swap = backwardPassOutputA.contents;
                backwardPassOutputA.contents = backwardPassOutputB.contents;
                backwardPassOutputB.contents = swap;
                currTargetFinish.contents = targetFinish;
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
                            ActShiftingStatus isShiftingStore = actIsShifting.rawArrayUnsafe[i];
                            if ((isShiftingStore.payload & 6) == 0 || pseudoShiftingALAPActs.Contains(i)) {
                                nextFutureRemStart.contents = Math.Min(nextFutureRemStart.contents, remEarlyStart);
                            }
                        }
                    }
                }
                int nextPotentialIsShiftingChange = (impulseData.minUntilNextPotentialIsShiftingChange == int.MaxValue) ? int.MaxValue : (intervalStart + impulseData.minUntilNextPotentialIsShiftingChange);
                int nextStartJump = (impulseData.minUntilNextStartJump == int.MaxValue) ? int.MaxValue : (intervalStart + impulseData.minUntilNextStartJump);
                int nextFinishJump = (impulseData.minUntilNextFinishJump == int.MaxValue) ? int.MaxValue : (intervalStart + impulseData.minUntilNextFinishJump);
                int nextOosUnknownActual = (upcomingActualStarts.Count > 0) ? upcomingActualStarts.Peek().instant : int.MaxValue;
                int nextOosUnknownFinish = (upcomingActualFinishes.Count > 0) ? upcomingActualFinishes.Peek().instant : int.MaxValue;
                int normalExec = normallyExecutingActivities.Select(act => actMinRemainingBeforeStall[act]).Aggregate(int.MaxValue, Math.Min);
                int oosExec = outOfSequenceExecutingActivities.Select(act => actMinRemainingBeforeStall[act]).Aggregate(int.MaxValue, Math.Min);
                int res = Math.Min(normalExec, oosExec);
                int nextCandidateMinRemEnd = (res == int.MaxValue) ? int.MaxValue : (intervalStart + res);
                isCriticalShiftingActivity.contents = false;
                TypedIndexArray<int> actsTotalFloat = backwardPassOutputA.contents.actStartTotalFloats;
                TypedIndexArray<int> actsTotalFloat2 = backwardPassOutputA.contents.actFinishTotalFloats;
                bool searching = true;
                for (int i = 0; i < actIsShifting.rawArrayUnsafe.Length && searching; i++) {
                    ActivityInputs actInputs = scheduleInputs.activities.rawArrayUnsafe[i];
                    if ((actsTotalFloat2.rawArrayUnsafe[i] <= 0 && actInputs.actualFinish >= int.MaxValue) || (actsTotalFloat.rawArrayUnsafe[i] <= 0 && actInputs.actualStart >= int.MaxValue)) {
                        ActShiftingStatus isShiftingStore = actIsShifting.rawArrayUnsafe[i];
                        if ((isShiftingStore.payload & 6) != 0 && !pseudoShiftingALAPActs.Contains(i)) {
                            isCriticalShiftingActivity.contents = true;
                            searching = false;
                        }
                    }
                }
                int normalFloatConstraintResolution;
                if (isCriticalShiftingActivity.contents)
                    normalFloatConstraintResolution = int.MaxValue;
                else {
                    int otherNextPotentialChange = int.MaxValue;
                    foreach (int actIdx in postponingActivities) {
                        int otherMin1 = Math.Min(actsTotalFloat.rawArrayUnsafe[actIdx], actsTotalFloat2.rawArrayUnsafe[actIdx]);
                        int otherMin2 = (otherMin1 > parameters.nearCriticalMinutes) ? (otherMin1 - parameters.nearCriticalMinutes) : otherMin1;
                        otherNextPotentialChange = Math.Min(otherNextPotentialChange, otherMin2);
                    }
                    foreach (int actIdx in stallingActivities) {
                        int otherMin1 = actsTotalFloat2.rawArrayUnsafe[actIdx];
                        int otherMin2 = (otherMin1 > parameters.nearCriticalMinutes) ? (otherMin1 - parameters.nearCriticalMinutes) : otherMin1;
                        otherNextPotentialChange = Math.Min(otherNextPotentialChange, otherMin2);
                    }
                    int resolution = intervalStart + otherNextPotentialChange;
                    normalFloatConstraintResolution = (resolution < 0) ? int.MaxValue : resolution;
                }
                int nextReportedDay = (outOfSequenceExecutingActivities.Count > 0 || actDailyOutOfSequenceProgress.Count > 0)
                    ? ((intervalStart + baseDateDayOffset) / 1440 + 1) * 1440 - baseDateDayOffset
                    : int.MaxValue;
                int nextEvent3 = UtilFs.General.min10(nextPotentialIsShiftingChange, nextStartJump, nextFinishJump, nextOosUnknownActual, nextOosUnknownFinish, nextCandidateMinRemEnd, periodFinish, normalFloatConstraintResolution, nextFutureRemStart.contents, nextReportedDay);
                int jumpInstant = nextStartJump;
                executingActivitiesWithFinishJump.Clear();
                if (normallyExecutingActivities.Count > 0 || outOfSequenceExecutingActivities.Count > 0) {
                    for (int i = 0; i < scheduleInputs.calendars.rawArrayUnsafe.Length; i++) {
                        workingMinInIntervalByCalId.rawArrayUnsafe[i] = scheduleInputs.calendars.rawArrayUnsafe[i].GetWorkingMinutesBetween(intervalStart, nextEvent3);
                    }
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
                            int realtimeDistanceToNextNonworkingPeriod = scheduleInputs.calendars.rawArrayUnsafe[actInputs.calendarId].GetRealTimeDistanceToNextNonworkingPeriodUnsafe(nextEvent3);
                            if (realtimeDistanceToNextNonworkingPeriod <= 0) {
                                executingActivitiesWithFinishJump.Add(actIdx);
                                jumpInstant = nextEvent3;
                            }
                        }
                    }
                    foreach (int actIdx in outOfSequenceExecutingActivities) {
                        ActivityInputs actInputs = scheduleInputs.activities.rawArrayUnsafe[actIdx];
                        int actCalId = actInputs.calendarId;
                        int calWorkingMin = workingMinInIntervalByCalId.rawArrayUnsafe[actCalId];
                        int previousMinRemaining = actMinRemainingBeforeStall[actIdx];
                        int consumedMin = Math.Min(calWorkingMin, previousMinRemaining);
                        actMinRemainingBeforeStall[actIdx] = previousMinRemaining - consumedMin;
                        FSharpValueOption<int> existing = UtilFs.General.__neced109b72586d28fcac4bd5<int, int>(actDailyOutOfSequenceProgress, actIdx);
                        if (existing.IsSome) {
                            int newConsignedMin = existing.Value + consumedMin;
                            actDailyOutOfSequenceProgress[actIdx] = newConsignedMin;
                        } else {
                            actDailyOutOfSequenceProgress.Add(actIdx, consumedMin);
                        }
                    }
                }
                scheduleInputs.dataDate = nextEvent3;
                if (nextEvent3 == jumpInstant) {
                    foreach (int actIdx in executingActivitiesWithFinishJump) {
                        actIsShifting.rawArrayUnsafe[actIdx] = new ActShiftingStatus(true, true, (actIsShifting.rawArrayUnsafe[actIdx].payload & 1) != 0);
                    }
                    Engine.scheduleWithImpulse(Engine.Impulse.Backward, impulseData, parameters.target, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                } else {
                    Engine.schedule(parameters.target, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                }
                updateMaxProjectFinish(maxProjectFinish, forwardPassOutput);
                int targetFinish2 = getTargetFinish.Invoke(forwardPassOutput);
                int diff2 = targetFinish2 - currTargetFinish.contents;
                activityIntervals.Clear();
                foreach (int actIdx in postponingActivities) {
                    int totalFloat = Math.Min(actsTotalFloat.rawArrayUnsafe[actIdx], actsTotalFloat2.rawArrayUnsafe[actIdx]);
                    Criticality criticality2;
                    if (totalFloat <= 0) {
                        criticality2 = Criticality.Critical;
                    } else if (totalFloat <= parameters.nearCriticalMinutes) {
                        criticality2 = Criticality.NearCritical;
                    } else {
                        criticality2 = Criticality.NonCritical;
                    }
                    activityIntervals.Add(new ActivityInterval(actIdx, IntervalStatus.PostponingStart, criticality2));
                }
                foreach (int actIdx in stallingActivities) {
                    int totalFloat = actsTotalFloat2.rawArrayUnsafe[actIdx];
                    Criticality criticality2;
                    if (totalFloat <= 0) {
                        criticality2 = Criticality.Critical;
                    } else if (totalFloat <= parameters.nearCriticalMinutes) {
                        criticality2 = Criticality.NearCritical;
                    } else {
                        criticality2 = Criticality.NonCritical;
                    }
                    activityIntervals.Add(new ActivityInterval(actIdx, IntervalStatus.StallingFinish, criticality2));
                }
                foreach (int actIdx in normallyExecutingActivities) {
                    int totalFloat = Math.Min(actsTotalFloat.rawArrayUnsafe[actIdx], actsTotalFloat2.rawArrayUnsafe[actIdx]);
                    Criticality criticality2;
                    if (totalFloat <= 0) {
                        criticality2 = Criticality.Critical;
                    } else if (totalFloat <= parameters.nearCriticalMinutes) {
                        criticality2 = Criticality.NearCritical;
                    } else {
                        criticality2 = Criticality.NonCritical;
                    }
                    activityIntervals.Add(new ActivityInterval(actIdx, IntervalStatus.Executing, criticality2));
                }
                foreach (int actIdx in outOfSequenceExecutingActivities) {
                    activityIntervals.Add(new ActivityInterval(actIdx, IntervalStatus.ExecutingOutOfSequence, Criticality.NonCritical));
                }
                SimulationEvent buf = new SimulationEvent(events.Count, intervalStart, nextEvent3, diff2, SimulationEventDetail.NewInterval(activityIntervals.ToArray()));
                events.Add(buf);
                if (!areDrivingPathsEquivalent(backwardPassOutputA.contents, backwardPassOutputB.contents, scheduleInputs)) {
                    int[] pathsFound = getDrivingPaths(scheduleInputs, backwardPassOutputB.contents);
                    FSharpValueOption<int> cachedId = tryGetCachedDrivingPathsId(drivingPaths, pathsFound, scheduleInputs);
                    int driving;
                    if (cachedId.IsSome) {
                        driving = cachedId.Value;
                    } else {
                        driving = drivingPaths.Count;
                        drivingPaths.Add(pathsFound);
                    }
                    drivingPathsSequence.Add(createDrivingPathsInterval(currDrivingPaths.contents, currDrivingPathsFirstEvtIdx.contents, buf.idx - 1));
                    currDrivingPaths.contents = driving;
                    currDrivingPathsFirstEvtIdx.contents = buf.idx;
                }
                swap = backwardPassOutputA.contents;
                backwardPassOutputA.contents = backwardPassOutputB.contents;
                backwardPassOutputB.contents = swap;
                currTargetFinish.contents = targetFinish2;
                startingActivities.Clear();
                finishingActivities.Clear();
                while (upcomingActualStarts.Count > 0 && upcomingActualStarts.Peek().instant == nextEvent3) {
                    ActivityStartedEvent ev = upcomingActualStarts.Dequeue();
                    startingActivities.Add(ev.activityId);
                }
                while (upcomingActualFinishes.Count > 0 && upcomingActualFinishes.Peek().instant == nextEvent3) {
                    ActivityFinishedEvent ev = upcomingActualFinishes.Dequeue();
                    finishingActivities.Add(ev.activityId);
                }
                foreach (int actIdx in activitiesToRemove) {
                    ActivityInputs actInputs = scheduleInputs.activities.rawArrayUnsafe[actIdx];
                    if (actInputs.actualStart >= int.MaxValue && forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe[actIdx] == nextEvent3) {
                        startingActivities.Add(actIdx);
                        syntheticActualStarts.Add(new ActivityStartedEvent(actIdx, nextEvent3));
                    }
                    if (actInputs.actualFinish >= int.MaxValue && forwardPassOutput.actRemEarlyFinishes.rawArrayUnsafe[actIdx] == nextEvent3) {
                        finishingActivities.Add(actIdx);
                        syntheticActualFinishes.Add(new ActivityFinishedEvent(actIdx, nextEvent3));
                    }
                }
                if (nextEvent3 == jumpInstant) {
                    activitiesIgnoringStartJump.Clear();
                    foreach (int actIdx in finishingActivities) {
                        if (activeActivities.Contains(actIdx) && forwardPassOutput.actRemEarlyFinishes.rawArrayUnsafe[actIdx] == nextEvent3) {
                            activitiesIgnoringStartJump.Add(actIdx);
                            ActivityInputs actInputs = scheduleInputs.activities.rawArrayUnsafe[actIdx];
                            if (actInputs.actualStart >= int.MaxValue)
                                actInputs.actualStart = nextEvent3;
                            actInputs.actualFinish = nextEvent3;
                            actInputs.remainingDuration = 0;
                        }
                    }
                    Engine.schedule(parameters.target, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                    updateMaxProjectFinish(maxProjectFinish, forwardPassOutput);
                    int newTargetFinish = getTargetFinish.Invoke(forwardPassOutput);
                    bool newDriving = !areDrivingPathsEquivalent(backwardPassOutputA.contents, backwardPassOutputB.contents, scheduleInputs);
                    if (newDriving) {
                        int[] pathsFound = getDrivingPaths(scheduleInputs, backwardPassOutputB.contents);
                        FSharpValueOption<int> cachedId = tryGetCachedDrivingPathsId(drivingPaths, pathsFound, scheduleInputs);
                        int driving;
                        if (cachedId.IsSome) {
                            driving = cachedId.Value;
                        } else {
                            driving = drivingPaths.Count;
                            drivingPaths.Add(pathsFound);
                        }
                        drivingPathsSequence.Add(createDrivingPathsInterval(currDrivingPaths.contents, currDrivingPathsFirstEvtIdx.contents, events.Count - 1));
                        currDrivingPaths.contents = driving;
                        currDrivingPathsFirstEvtIdx.contents = events.Count;
                    }
                    if (newTargetFinish > currTargetFinish.contents) {
                        startJumps.Clear();
                        foreach (int actIdx in postponingActivities) {
                            bool st = backwardPassOutputA.contents.actStartTotalFloats.rawArrayUnsafe[actIdx] <= 0;
                            bool ed = backwardPassOutputA.contents.actFinishTotalFloats.rawArrayUnsafe[actIdx] <= 0;
                            if ((st || ed) && !activitiesIgnoringStartJump.Contains(actIdx)) {
                                bool canJump = !((st && backwardPassOutputB.contents.actStartIsWeaklyCritical.rawArrayUnsafe[actIdx])
                                                 || (ed && backwardPassOutputB.contents.actFinishIsWeaklyCritical.rawArrayUnsafe[actIdx]));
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
                            events.Add(new SimulationEvent(events.Count, nextEvent3, nextEvent3, newTargetFinish - currTargetFinish.contents, SimulationEventDetail.NewStartJumps(startJumps.ToArray())));
                    } else if (newDriving) {
                        events.Add(new SimulationEvent(events.Count, nextEvent3, nextEvent3, 0, SimulationEventDetail.NewStartJumps(Array.Empty<StartJump>())));
                    }
                    swap = backwardPassOutputA.contents;
                    backwardPassOutputA.contents = backwardPassOutputB.contents;
                    backwardPassOutputB.contents = swap;
                    currTargetFinish.contents = newTargetFinish;
                }
                applyActualsAndRecordRecovery(parameters, diff, events, scheduleInputs, engineBuffers, forwardPassOutput, actMinRemainingBeforeStall, actDailyOutOfSequenceProgress, getTargetFinish, startingActivities, finishingActivities, startingEarlyActivities, finishingEarlyActivities, earlyActuals, oosProgresses, oosConsumptionInstants, drivingPaths, drivingPathsSequence, actOosProgressRecoveryBuffer, backwardPassOutputA, backwardPassOutputB, maxProjectFinish, currTargetFinish, currDrivingPaths, currDrivingPathsFirstEvtIdx, nextEvent3, nextEvent3 == nextReportedDay);
                if (normallyExecutingActivities.Count > 0)
                    consumptionIntervals.Add(new DurationConsumptionInterval(intervalStart, nextEvent3, normallyExecutingActivities.ToArray()));
                if (nextEvent3 >= nextReportingMin.contents) {
                    reportFraction.Invoke((nextEvent3 - periodStart) * periodInvLength);
                    while (nextEvent3 >= nextReportingMin.contents) {
                        nextReportingMin.contents = nextReportingMin.contents + periodReportingUnit;
                    }
                }
                if (nextEvent3 >= periodFinish)
                    break;
                if ((numSamples.contents & 7) == 0)
                    token.ThrowIfCancellationRequested();
                intervalStart = nextEvent3;
            }
        }
    }
}
