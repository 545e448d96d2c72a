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
        internal static void applyActualsAndRecordRecovery(Simulation.SimulationParameters parameters, Customization.CustomizedDiff diff, List<Simulation.SimulationEvent> events, Drarotro.Scheduling.ScheduleInputs<Types.UnifiedCalendarVersion> scheduleInputs, Drarotro.Scheduling.ScheduleCalculationBuffers engineBuffers, Drarotro.Scheduling.ForwardPassOutput forwardPassOutput, Dictionary<int, int> actMinRemainingBeforeStall, Dictionary<int, int> actDailyOutOfSequenceProgress, FSharpFunc<Drarotro.Scheduling.ForwardPassOutput, int> getTargetFinish, List<int> startingActivities, List<int> finishingActivities, HashSet<(int, int)> startingEarlyActivities, HashSet<(int, int)> finishingEarlyActivities, List<Simulation.EarlyActual> earlyActuals, List<Simulation.OutOfSequenceActivityProgress> oosProgresses, List<Simulation.OutOfSequenceDurationConsumptionInstant> oosConsumptionInstants, List<int[]> drivingPaths, List<Simulation.DrivingPathsInterval> drivingPathsSequence, List<(int, int)> actOosProgressRecoveryBuffer, FSharpRef<Drarotro.Scheduling.BackwardPassOutput> backwardPassOutputA, FSharpRef<Drarotro.Scheduling.BackwardPassOutput> backwardPassOutputB, FSharpRef<int> maxProjectFinish, FSharpRef<int> currTargetFinish, FSharpRef<int> currDrivingPaths, FSharpRef<int> currDrivingPathsFirstEvtIdx, int intervalFinish, bool isDesignatedOosMeasurementTime)
        {
            startingEarlyActivities.Clear();
            finishingEarlyActivities.Clear();
            bool flag = ((startingActivities.Count > 0) ? true : (finishingActivities.Count > 0));
            bool flag2 = flag;
            if (flag2)
            {
                Simulation.applyIntervalActuals(scheduleInputs, forwardPassOutput, actDailyOutOfSequenceProgress, startingActivities, finishingActivities, startingEarlyActivities, finishingEarlyActivities, intervalFinish, null);
            }

            actOosProgressRecoveryBuffer.Clear();
            bool flag3;
            if (isDesignatedOosMeasurementTime)
            {
                flag3 = actDailyOutOfSequenceProgress.Count > 0;
            }
            else
            {
                flag3 = false;
            }
            bool flag4 = flag3;
            Dictionary<int, int>.Enumerator enumerator;
            KeyValuePair<int, int> current;
            TypedIndexArray<Drarotro.Scheduling.ActivityInputs> activities;
            int idx;
            Drarotro.Scheduling.ActivityInputs activity;
            int num;
            int num2;
            TypedIndexArray<int> actRemainingDuration;
            int idx2;
            if (flag4)
            {
                enumerator = actDailyOutOfSequenceProgress.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        current = enumerator.Current;
                        activities = scheduleInputs.activities;
                        idx = current.Key;
                        activity = activities.rawArrayUnsafe[idx];
                        num = activity.remainingDuration - current.Value;
                        actRemainingDuration = diff.after.remainingDurations;
                        idx2 = current.Key;
                        num2 = actRemainingDuration.rawArrayUnsafe[idx2];
                        int num3;
                        if (num < num2)
                        {
                            num3 = num2;
                        }
                        else
                        {
                            num3 = num;
                        }

                        idx = num3;
                        if (activity.remainingDuration != idx)
                        {
                            num = activity.remainingDuration - idx;
                            actOosProgressRecoveryBuffer.Add(new ValueTuple<int, int>(current.Key, num));
                            activity.remainingDuration = idx;
                            oosConsumptionInstants.Add(new Simulation.OutOfSequenceDurationConsumptionInstant(intervalFinish, current.Key, (short)num));
                        }
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }

                actDailyOutOfSequenceProgress.Clear();
            }

            if ((flag || flag4))
            {
                Drarotro.Scheduling.Engine.schedule(parameters.target, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputB.contents);
                Simulation.updateMaxProjectFinish(maxProjectFinish, forwardPassOutput);
                idx = getTargetFinish.Invoke(forwardPassOutput);
                earlyActuals.Clear();
                oosProgresses.Clear();
                HashSet<ValueTuple<int, int>>.Enumerator setEnumerator = startingEarlyActivities.GetEnumerator();
                ValueTuple<int, int> pair;
                try
                {
                    while (setEnumerator.MoveNext())
                    {
                        pair = setEnumerator.Current;
                        num = pair.Item2;
                        num2 = pair.Item1;
                        activities = scheduleInputs.activities;
                        activity = activities.rawArrayUnsafe[num2];
                        if ((activity.predsOffset_activityType & 7) != 2)
                        {
                            bool flag6;
                            if (idx >= currTargetFinish.contents)
                            {
                                flag6 = false;
                            }
                            else
                            {
                                TypedIndexArray<bool> actStartIsWeaklyCritical = backwardPassOutputA.contents.actStartIsWeaklyCritical;
                                if (actStartIsWeaklyCritical.rawArrayUnsafe[num2])
                                {
                                    flag6 = true;
                                }
                                else
                                {
                                    actStartIsWeaklyCritical = backwardPassOutputA.contents.actFinishIsWeaklyCritical;
                                    if (actStartIsWeaklyCritical.rawArrayUnsafe[num2])
                                    {
                                        switch ((activity.exists_activityConstraint & 7) - 3)
                                        {
                                            case 0:
                                                actRemainingDuration = forwardPassOutput.actRemEarlyStarts;
                                                int num4 = actRemainingDuration.rawArrayUnsafe[num2];
                                                actRemainingDuration = forwardPassOutput.actLogicalEarlyStarts;
                                                idx2 = actRemainingDuration.rawArrayUnsafe[num2];
                                                int num5 = (activity.exists_activityConstraint & 2147483647) >> 3;
                                                int num6;
                                                if (idx2 < num5)
                                                {
                                                    num6 = num5;
                                                }
                                                else
                                                {
                                                    num6 = idx2;
                                                }

                                                flag6 = (num4 < num6);
                                                break;
                                            case 1:
                                                actRemainingDuration = forwardPassOutput.actRemEarlyStarts;
                                                int num7 = actRemainingDuration.rawArrayUnsafe[num2];
                                                actRemainingDuration = forwardPassOutput.actLogicalEarlyStarts;
                                                if (num7 < actRemainingDuration.rawArrayUnsafe[num2])
                                                {
                                                    flag6 = true;
                                                }
                                                else
                                                {
                                                    actRemainingDuration = forwardPassOutput.actRemEarlyFinishes;
                                                    flag6 = (actRemainingDuration.rawArrayUnsafe[num2] < (activity.exists_activityConstraint & 2147483647) >> 3);
                                                }

                                                break;
                                            default:
                                                actRemainingDuration = forwardPassOutput.actRemEarlyStarts;
                                                int num8 = actRemainingDuration.rawArrayUnsafe[num2];
                                                actRemainingDuration = forwardPassOutput.actLogicalEarlyStarts;
                                                flag6 = (num8 < actRemainingDuration.rawArrayUnsafe[num2]);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        flag6 = false;
                                    }
                                }
                            }

                            bool wasCritical = flag6;
                            TypedIndexArray<ProcessedCalendar> calendar = scheduleInputs.calendars;
                            idx2 = activity.calendarId;
                            ProcessedCalendar processedCalendar = calendar.rawArrayUnsafe[idx2];
                            idx2 = processedCalendar.GetWorkingMinutesBetweenUnsafe(intervalFinish, num);
                            earlyActuals.Add(new Simulation.EarlyActual(num2, num, idx2, isStart: true, wasInFinishEarlyPassAfterStall: false, wasCritical));
                        }
                    }
                }
                finally
                {
                    setEnumerator.Dispose();
                }

                setEnumerator = finishingEarlyActivities.GetEnumerator();
                bool wasInFinishEarlyPassAfterStall;
                try
                {
                    while (setEnumerator.MoveNext())
                    {
                        pair = setEnumerator.Current;
                        num = pair.Item2;
                        num2 = pair.Item1;
                        activities = scheduleInputs.activities;
                        activity = activities.rawArrayUnsafe[num2];
                        if ((activity.predsOffset_activityType & 7) != 1)
                        {
                            bool flag7;
                            if (idx < currTargetFinish.contents)
                            {
                                TypedIndexArray<bool> actStartIsWeaklyCritical = backwardPassOutputA.contents.actFinishIsWeaklyCritical;
                                flag7 = actStartIsWeaklyCritical.rawArrayUnsafe[num2];
                            }
                            else
                            {
                                flag7 = false;
                            }

                            bool wasCritical2 = flag7;
                            TypedIndexArray<ProcessedCalendar> calendar = scheduleInputs.calendars;
                            idx2 = activity.calendarId;
                            ProcessedCalendar processedCalendar = calendar.rawArrayUnsafe[idx2];
                            idx2 = processedCalendar.GetWorkingMinutesBetweenUnsafe(intervalFinish, num);
                            wasInFinishEarlyPassAfterStall = !actMinRemainingBeforeStall.ContainsKey(num2);
                            earlyActuals.Add(new Simulation.EarlyActual(num2, num, idx2, isStart: false, wasInFinishEarlyPassAfterStall, wasCritical2));
                        }
                    }
                }
                finally
                {
                    setEnumerator.Dispose();
                }

                List<ValueTuple<int, int>>.Enumerator enumerator2 = actOosProgressRecoveryBuffer.GetEnumerator();
                try
                {
                    while (enumerator2.MoveNext())
                    {
                        ValueTuple<int, int> current2 = enumerator2.Current;
                        num = current2.Item2;
                        num2 = current2.Item1;
                        bool wasCritical2;
                        if (idx < currTargetFinish.contents)
                        {
                            TypedIndexArray<bool> actStartIsWeaklyCritical = backwardPassOutputA.contents.actFinishIsWeaklyCritical;
                            wasCritical2 = actStartIsWeaklyCritical.rawArrayUnsafe[num2];
                        }
                        else
                        {
                            wasCritical2 = false;
                        }

                        oosProgresses.Add(new Simulation.OutOfSequenceActivityProgress(num2, (short)num, wasCritical2));
                    }
                }
                finally
                {
                    enumerator2.Dispose();
                }

                Simulation.SimulationEvent simulationEvent;
                int[] collection;
                FSharpValueOption<int> fSharpValueOption;
                if (earlyActuals.Count > 0 || oosProgresses.Count > 0)
                {
                    int num9 = events.Count * 1;
                    int p = intervalFinish;
                    int p2 = intervalFinish;
                    int targetFinishChange = idx - currTargetFinish.contents;
                    Simulation.OutOfSequenceActivityProgress[] oosProgresses2;
                    if (oosProgresses.Count == 0)
                    {
                        oosProgresses2 = Array.Empty<Simulation.OutOfSequenceActivityProgress>();
                    }
                    else
                    {
                        oosProgresses2 = oosProgresses.ToArray();
                    }

                    Simulation.EarlyActual[] earlyProgress;
                    if (earlyActuals.Count == 0)
                    {
                        earlyProgress = Array.Empty<Simulation.EarlyActual>();
                    }
                    else
                    {
                        earlyProgress = earlyActuals.ToArray();
                    }

                    simulationEvent = new Simulation.SimulationEvent(num9, p, p2, targetFinishChange, Simulation.SimulationEventDetail.NewRecovery(new Simulation.RecoveryDetails(oosProgresses2, earlyProgress)));
                    events.Add(simulationEvent);
                    if (!areDrivingPathsEquivalent(backwardPassOutputA.contents, backwardPassOutputB.contents, scheduleInputs))
                    {
                        collection = getDrivingPaths(scheduleInputs, backwardPassOutputB.contents);
                        fSharpValueOption = tryGetCachedDrivingPathsId(drivingPaths, collection, scheduleInputs);
                        int item;
                        if (fSharpValueOption.Tag == 0)
                        {
                            num = drivingPaths.Count * 1;
                            drivingPaths.Add(collection);
                            item = num;
                        }
                        else
                        {
                            item = fSharpValueOption.Item;
                        }

                        num = item;
                        drivingPathsSequence.Add(createDrivingPathsInterval(currDrivingPaths.contents, currDrivingPathsFirstEvtIdx.contents, simulationEvent.idx - 1));
                        currDrivingPaths.contents = num;
                        currDrivingPathsFirstEvtIdx.contents = simulationEvent.idx;
                    }
                }

                Drarotro.Scheduling.BackwardPassOutput backwardPassOutput = backwardPassOutputA.contents;
                backwardPassOutputA.contents = backwardPassOutputB.contents;
                backwardPassOutputB.contents = backwardPassOutput;
                currTargetFinish.contents = idx;
                List<int>.Enumerator enumerator4 = startingActivities.GetEnumerator();
                try
                {
                    while (enumerator4.MoveNext())
                    {
                        int current3 = enumerator4.Current;
                        actRemainingDuration = diff.after.remainingDurations;
                        num2 = actRemainingDuration.rawArrayUnsafe[current3];
                        Dictionary<int, int> dictionary = actMinRemainingBeforeStall;
                        int key = current3;
                        activities = scheduleInputs.activities;
                        idx2 = activities.rawArrayUnsafe[current3].remainingDuration - num2;
                        int value;
                        if (0 < idx2)
                        {
                            value = idx2;
                        }
                        else
                        {
                            value = 0;
                        }

                        dictionary.Add(key, value);
                    }
                }
                finally
                {
                    enumerator4.Dispose();
                }

                enumerator4 = finishingActivities.GetEnumerator();
                try
                {
                    while (enumerator4.MoveNext())
                    {
                        int current4 = enumerator4.Current;
                        if (!actMinRemainingBeforeStall.Remove(current4) && !diff.finishedWithoutStart.Contains(current4))
                        {
                            throw new Exception("finishing act wasn't in actMinRemainingBeforeStall");
                        }
                    }
                }
                finally
                {
                    enumerator4.Dispose();
                }
            }
        }
    }
}
