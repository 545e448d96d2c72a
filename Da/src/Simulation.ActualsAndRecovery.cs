/*
 * applyActualsAndRecordRecovery: the actuals and the out-of-sequence progress that reach an
 * instant of the simulation applied, and the recovery they make recorded as an event.
 */
using Customization;
using Da;
using Microsoft.FSharp.Core;
using Drarotro.Scheduling;
using static Drarotro.Scheduling.Calendars;
using System;
using System.Collections.Generic;
using System.Linq;
using Types;
using UtilFs;
using UtilFs.Collections;

namespace Da
{
    static public partial class Simulation
    {
        /// <summary>
        /// Runs once at the end of each simulated interval, with intervalFinish as the instant
        /// reached. It applies the actuals gathered in startingActivities and finishingActivities,
        /// and at a day boundary it folds the out-of-sequence progress accrued so far into
        /// remaining durations. It then reschedules once and records a Recovery event for the
        /// actuals that came early and for the progress folded in. backwardPassOutputA must hold
        /// the pass from before this call. The call leaves the newest pass in A, the new target
        /// finish in currTargetFinish, and the stall bookkeeping in actMinRemainingBeforeStall
        /// matched to the actuals.
        /// </summary>
        internal static void applyActualsAndRecordRecovery(Simulation.SimulationParameters parameters, Customization.CustomizedDiff diff, List<Simulation.SimulationEvent> events, Drarotro.Scheduling.ScheduleInputs<Types.UnifiedCalendarVersion> scheduleInputs, Drarotro.Scheduling.ScheduleCalculationBuffers engineBuffers, Drarotro.Scheduling.ForwardPassOutput forwardPassOutput, Dictionary<int, int> actMinRemainingBeforeStall, Dictionary<int, int> actDailyOutOfSequenceProgress, FSharpFunc<Drarotro.Scheduling.ForwardPassOutput, int> getTargetFinish, List<int> startingActivities, List<int> finishingActivities, HashSet<(int, int)> startingEarlyActivities, HashSet<(int, int)> finishingEarlyActivities, List<Simulation.EarlyActual> earlyActuals, List<Simulation.OutOfSequenceActivityProgress> oosProgresses, List<Simulation.OutOfSequenceDurationConsumptionInstant> oosConsumptionInstants, List<int[]> drivingPaths, List<Simulation.DrivingPathsInterval> drivingPathsSequence, List<(int, int)> actOosProgressRecoveryBuffer, FSharpRef<Drarotro.Scheduling.BackwardPassOutput> backwardPassOutputA, FSharpRef<Drarotro.Scheduling.BackwardPassOutput> backwardPassOutputB, FSharpRef<int> maxProjectFinish, FSharpRef<int> currTargetFinish, FSharpRef<int> currDrivingPaths, FSharpRef<int> currDrivingPathsFirstEvtIdx, int intervalFinish, bool isDesignatedOosMeasurementTime)
        {
            // Both sets are reused between calls and are read below as (activity, forecast
            // instant) pairs. Clearing them first keeps an earlier call's entries out when no
            // actuals arrive now.
            startingEarlyActivities.Clear();
            finishingEarlyActivities.Clear();
            bool hasActuals = startingActivities.Count > 0 || finishingActivities.Count > 0;
            if (hasActuals)
            {
                Simulation.applyIntervalActuals(scheduleInputs, forwardPassOutput, actDailyOutOfSequenceProgress, startingActivities, finishingActivities, startingEarlyActivities, finishingEarlyActivities, intervalFinish, null);
            }

            // Holds (activity, minutes consumed) pairs for this call only. It is filled while
            // folding progress and read when building the Recovery event.
            actOosProgressRecoveryBuffer.Clear();
            bool measuresOosProgress;
            // Progress is folded only at the instant the caller marks as designated, which is the
            // next day boundary, and only when some activity has accrued any. At other instants
            // the map keeps accumulating.
            if (isDesignatedOosMeasurementTime)
            {
                measuresOosProgress = actDailyOutOfSequenceProgress.Count > 0;
            }
            else
            {
                measuresOosProgress = false;
            }
            Dictionary<int, int>.Enumerator progressEnumerator;
            KeyValuePair<int, int> progressEntry;
            TypedIndexArray<Drarotro.Scheduling.ActivityInputs> activities;
            int newTargetFinish;
            Drarotro.Scheduling.ActivityInputs activity;
            int forecast;
            int actId;
            TypedIndexArray<int> earlyDates;
            int workingTimeDelta;
            if (measuresOosProgress)
            {
                progressEnumerator = actDailyOutOfSequenceProgress.GetEnumerator();
                try
                {
                    while (progressEnumerator.MoveNext())
                    {
                        progressEntry = progressEnumerator.Current;
                        activities = scheduleInputs.activities;
                        actId = progressEntry.Key;
                        activity = activities.rawArrayUnsafe[actId];
                        // The accrued progress is taken off the remaining duration, but never
                        // below the remaining duration in the finish snapshot (diff.after).
                        // Example: remaining 600, accrued 480 and snapshot remaining 240 give a
                        // measured 120, which is below 240. So the new remaining is 240, and 360
                        // minutes count as consumed.
                        int measuredRemaining = activity.remainingDuration - progressEntry.Value;
                        TypedIndexArray<int> finishRemainingDurations = diff.after.remainingDurations;
                        int finishRemaining = finishRemainingDurations.rawArrayUnsafe[actId];
                        int newRemaining;
                        if (measuredRemaining < finishRemaining)
                        {
                            newRemaining = finishRemaining;
                        }
                        else
                        {
                            newRemaining = measuredRemaining;
                        }

                        // Only a real change is recorded. The consumed minutes go to the recovery
                        // buffer for the event and, as a short, to oosConsumptionInstants stamped
                        // with intervalFinish.
                        if (activity.remainingDuration != newRemaining)
                        {
                            int consumed = activity.remainingDuration - newRemaining;
                            actOosProgressRecoveryBuffer.Add(new ValueTuple<int, int>(progressEntry.Key, consumed));
                            activity.remainingDuration = newRemaining;
                            oosConsumptionInstants.Add(new Simulation.OutOfSequenceDurationConsumptionInstant(intervalFinish, progressEntry.Key, (short)consumed));
                        }
                    }
                }
                finally
                {
                    progressEnumerator.Dispose();
                }

                // Cleared after folding so the next day accrues from zero. It is not cleared when
                // nothing was measured.
                actDailyOutOfSequenceProgress.Clear();
            }

            // A reschedule is needed only when actuals or folded progress changed the inputs.
            // Otherwise the outputs, the target finish and the stall bookkeeping stay as they
            // were.
            if ((hasActuals || measuresOosProgress))
            {
                // The new pass is written to B while A still holds the previous one. Criticality
                // below is read from A, and the driving-path check compares A with B.
                Drarotro.Scheduling.Engine.schedule(parameters.target, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                Simulation.updateMaxProjectFinish(maxProjectFinish, forwardPassOutput);
                newTargetFinish = getTargetFinish.Invoke(forwardPassOutput);
                // Both lists are reused between calls and are rebuilt here from the early sets and
                // the recovery buffer.
                earlyActuals.Clear();
                oosProgresses.Clear();
                HashSet<ValueTuple<int, int>>.Enumerator earlyActivityEnumerator = startingEarlyActivities.GetEnumerator();
                ValueTuple<int, int> earlyActivity;
                try
                {
                    while (earlyActivityEnumerator.MoveNext())
                    {
                        earlyActivity = earlyActivityEnumerator.Current;
                        forecast = earlyActivity.Item2;
                        actId = earlyActivity.Item1;
                        activities = scheduleInputs.activities;
                        activity = activities.rawArrayUnsafe[actId];
                        // Activities whose type code, the low three bits of
                        // predsOffset_activityType, equals 2 get no early-start record.
                        if ((activity.predsOffset_activityType & 7) != 2)
                        {
                            bool wasCritical;
                            // An early start counts as critical only when the reschedule moved the
                            // target finish earlier. In that case it depends on the activity's
                            // weak criticality in the previous pass (A).
                            if (newTargetFinish >= currTargetFinish.contents)
                            {
                                wasCritical = false;
                            }
                            else
                            {
                                TypedIndexArray<bool> isWeaklyCritical = backwardPassOutputA.contents.actStartIsWeaklyCritical;
                                if (isWeaklyCritical.rawArrayUnsafe[actId])
                                {
                                    wasCritical = true;
                                }
                                else
                                {
                                    isWeaklyCritical = backwardPassOutputA.contents.actFinishIsWeaklyCritical;
                                    if (isWeaklyCritical.rawArrayUnsafe[actId])
                                    {
                                        // The low three bits of exists_activityConstraint give the
                                        // constraint kind, and bits 3 to 30 give the constraint
                                        // date. Kind 3 is critical when the remaining early start
                                        // is before the later of the logical early start and the
                                        // constraint date; for example, logical 1000, constraint
                                        // 1200 and remaining 1100 give true. Kind 4 is critical
                                        // when the remaining early start is before the logical
                                        // one, or else when the remaining early finish is before
                                        // the constraint date. Any other kind compares only the
                                        // two starts.
                                        switch ((activity.exists_activityConstraint & 7) - 3)
                                        {
                                            case 0:
                                                earlyDates = forwardPassOutput.actRemEarlyStarts;
                                                int remEarlyStart = earlyDates.rawArrayUnsafe[actId];
                                                earlyDates = forwardPassOutput.actLogicalEarlyStarts;
                                                int logicalEarlyStart = earlyDates.rawArrayUnsafe[actId];
                                                int constraintDate = (activity.exists_activityConstraint & int.MaxValue) >> 3;
                                                int constrainedStart;
                                                if (logicalEarlyStart < constraintDate)
                                                {
                                                    constrainedStart = constraintDate;
                                                }
                                                else
                                                {
                                                    constrainedStart = logicalEarlyStart;
                                                }

                                                wasCritical = (remEarlyStart < constrainedStart);
                                                break;
                                            case 1:
                                                earlyDates = forwardPassOutput.actRemEarlyStarts;
                                                int remStart = earlyDates.rawArrayUnsafe[actId];
                                                earlyDates = forwardPassOutput.actLogicalEarlyStarts;
                                                if (remStart < earlyDates.rawArrayUnsafe[actId])
                                                {
                                                    wasCritical = true;
                                                }
                                                else
                                                {
                                                    earlyDates = forwardPassOutput.actRemEarlyFinishes;
                                                    wasCritical = (earlyDates.rawArrayUnsafe[actId] < (activity.exists_activityConstraint & int.MaxValue) >> 3);
                                                }

                                                break;
                                            default:
                                                earlyDates = forwardPassOutput.actRemEarlyStarts;
                                                int remainingEarlyStart = earlyDates.rawArrayUnsafe[actId];
                                                earlyDates = forwardPassOutput.actLogicalEarlyStarts;
                                                wasCritical = (remainingEarlyStart < earlyDates.rawArrayUnsafe[actId]);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        wasCritical = false;
                                    }
                                }
                            }

                            // Working minutes on the activity's own calendar between
                            // intervalFinish and the instant paired with the activity in the set.
                            workingTimeDelta = scheduleInputs.calendars.rawArrayUnsafe[activity.calendarId].GetWorkingMinutesBetweenUnsafe(intervalFinish, forecast);
                            earlyActuals.Add(new Simulation.EarlyActual(actId, forecast, workingTimeDelta, isStart: true, wasInFinishEarlyPassAfterStall: false, wasCritical));
                        }
                    }
                }
                finally
                {
                    earlyActivityEnumerator.Dispose();
                }

                earlyActivityEnumerator = finishingEarlyActivities.GetEnumerator();
                bool wasInFinishEarlyPassAfterStall;
                try
                {
                    while (earlyActivityEnumerator.MoveNext())
                    {
                        earlyActivity = earlyActivityEnumerator.Current;
                        forecast = earlyActivity.Item2;
                        actId = earlyActivity.Item1;
                        activities = scheduleInputs.activities;
                        activity = activities.rawArrayUnsafe[actId];
                        // Type code 1 gets no early-finish record, as the start loop leaves out
                        // code 2.
                        if ((activity.predsOffset_activityType & 7) != 1)
                        {
                            bool wasCritical;
                            // For finishes, only the finish's weak criticality in the previous
                            // pass counts, and again only when the target finish moved earlier.
                            if (newTargetFinish < currTargetFinish.contents)
                            {
                                wasCritical = backwardPassOutputA.contents.actFinishIsWeaklyCritical.rawArrayUnsafe[actId];
                            }
                            else
                            {
                                wasCritical = false;
                            }

                            workingTimeDelta = scheduleInputs.calendars.rawArrayUnsafe[activity.calendarId].GetWorkingMinutesBetweenUnsafe(intervalFinish, forecast);
                            // True when the activity has no entry in actMinRemainingBeforeStall.
                            // This call removes the entries of its finishing activities only
                            // further below, so an activity whose start was recorded still has one
                            // here.
                            wasInFinishEarlyPassAfterStall = !actMinRemainingBeforeStall.ContainsKey(actId);
                            earlyActuals.Add(new Simulation.EarlyActual(actId, forecast, workingTimeDelta, isStart: false, wasInFinishEarlyPassAfterStall, wasCritical));
                        }
                    }
                }
                finally
                {
                    earlyActivityEnumerator.Dispose();
                }

                List<ValueTuple<int, int>>.Enumerator recoveryEnumerator = actOosProgressRecoveryBuffer.GetEnumerator();
                try
                {
                    while (recoveryEnumerator.MoveNext())
                    {
                        ValueTuple<int, int> oosRecovery = recoveryEnumerator.Current;
                        int progress = oosRecovery.Item2;
                        actId = oosRecovery.Item1;
                        bool wasCritical;
                        // Folded progress is judged like an early finish: it is critical only if
                        // the target finish moved earlier and the finish was weakly critical in
                        // the previous pass.
                        if (newTargetFinish < currTargetFinish.contents)
                        {
                            wasCritical = backwardPassOutputA.contents.actFinishIsWeaklyCritical.rawArrayUnsafe[actId];
                        }
                        else
                        {
                            wasCritical = false;
                        }

                        oosProgresses.Add(new Simulation.OutOfSequenceActivityProgress(actId, (short)progress, wasCritical));
                    }
                }
                finally
                {
                    recoveryEnumerator.Dispose();
                }

                Simulation.SimulationEvent simulationEvent;
                int[] pathsFound;
                FSharpValueOption<int> cachedId;
                // A Recovery event is added only when something came early or progress was folded.
                // Actuals that arrive on forecast still reschedule and swap passes, but they add
                // no event.
                if (earlyActuals.Count > 0 || oosProgresses.Count > 0)
                {
                    // The event's index equals its position in events. Its start and finish are
                    // both intervalFinish, and its change is the new target finish minus the one
                    // before this call, which is negative when the finish moved earlier.
                    int eventIdx = events.Count;
                    int eventStart = intervalFinish;
                    int eventFinish = intervalFinish;
                    int targetFinishChange = newTargetFinish - currTargetFinish.contents;
                    Simulation.OutOfSequenceActivityProgress[] oosProgressArray;
                    // Empty lists map to the shared empty array instead of a new zero-length one.
                    if (oosProgresses.Count == 0)
                    {
                        oosProgressArray = Array.Empty<Simulation.OutOfSequenceActivityProgress>();
                    }
                    else
                    {
                        oosProgressArray = oosProgresses.ToArray();
                    }

                    Simulation.EarlyActual[] earlyActualArray;
                    if (earlyActuals.Count == 0)
                    {
                        earlyActualArray = Array.Empty<Simulation.EarlyActual>();
                    }
                    else
                    {
                        earlyActualArray = earlyActuals.ToArray();
                    }

                    simulationEvent = new Simulation.SimulationEvent(eventIdx, eventStart, eventFinish, targetFinishChange, Simulation.SimulationEventDetail.NewRecovery(new Simulation.RecoveryDetails(oosProgressArray, earlyActualArray)));
                    events.Add(simulationEvent);
                    // When the driving paths differ between the previous and the new pass, the
                    // path set is looked up among those seen before and reused by index, or else
                    // appended with index drivingPaths.Count. The running paths interval is closed
                    // at the event before this one, and a new one starts at this event.
                    if (!areDrivingPathsEquivalent(backwardPassOutputA.contents, backwardPassOutputB.contents, scheduleInputs))
                    {
                        pathsFound = getDrivingPaths(scheduleInputs, backwardPassOutputB.contents);
                        cachedId = tryGetCachedDrivingPathsId(drivingPaths, pathsFound, scheduleInputs);
                        int pathsId;
                        if (cachedId.IsNone)
                        {
                            int newPathsId = drivingPaths.Count;
                            drivingPaths.Add(pathsFound);
                            pathsId = newPathsId;
                        }
                        else
                        {
                            pathsId = cachedId.Item;
                        }

                        drivingPathsSequence.Add(createDrivingPathsInterval(currDrivingPaths.contents, currDrivingPathsFirstEvtIdx.contents, simulationEvent.idx - 1));
                        currDrivingPaths.contents = pathsId;
                        currDrivingPathsFirstEvtIdx.contents = simulationEvent.idx;
                    }
                }

                // Swapping makes A the newest pass for the next comparison and hands B back as
                // scratch for the next schedule call. Both refs are shared with the caller, so the
                // swap persists after the call returns.
                Drarotro.Scheduling.BackwardPassOutput swap = backwardPassOutputA.contents;
                backwardPassOutputA.contents = backwardPassOutputB.contents;
                backwardPassOutputB.contents = swap;
                currTargetFinish.contents = newTargetFinish;
                // Each activity that starts gets the minutes it may still consume before stalling:
                // its remaining duration minus the finish snapshot's, floored at 0. Example:
                // remaining 900 and snapshot 300 give 600. Dictionary.Add throws if the activity
                // already has an entry, so an activity must not start twice.
                List<int>.Enumerator actEnumerator = startingActivities.GetEnumerator();
                try
                {
                    while (actEnumerator.MoveNext())
                    {
                        int startingActId = actEnumerator.Current;
                        TypedIndexArray<int> finishRemainingDurations = diff.after.remainingDurations;
                        int finishRemaining = finishRemainingDurations.rawArrayUnsafe[startingActId];
                        activities = scheduleInputs.activities;
                        int remainingDelta = activities.rawArrayUnsafe[startingActId].remainingDuration - finishRemaining;
                        int minRemaining;
                        if (0 < remainingDelta)
                        {
                            minRemaining = remainingDelta;
                        }
                        else
                        {
                            minRemaining = 0;
                        }

                        actMinRemainingBeforeStall.Add(startingActId, minRemaining);
                    }
                }
                finally
                {
                    actEnumerator.Dispose();
                }

                actEnumerator = finishingActivities.GetEnumerator();
                try
                {
                    while (actEnumerator.MoveNext())
                    {
                        int finishingActId = actEnumerator.Current;
                        // A finishing activity's entry is removed. An activity with no entry is
                        // accepted only if the diff lists it as finished without a start;
                        // otherwise the run stops with an exception.
                        if (!actMinRemainingBeforeStall.Remove(finishingActId) && !diff.finishedWithoutStart.Contains(finishingActId))
                        {
                            throw new Exception("finishing act wasn't in actMinRemainingBeforeStall");
                        }
                    }
                }
                finally
                {
                    actEnumerator.Dispose();
                }
            }
        }
    }
}
