using System.Resources;
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Linq;
using Microsoft.FSharp.Reflection;
using Microsoft.FSharp.NativeInterop;
using UtilFs.Collections;
namespace Drarotro.Scheduling
{
    public static partial class Engine
    {
        internal static void doALAPFinalizationAlternate<T>(ScheduleInputs<T> schedule, bool isForwardImpulse, HashSet<int> pseudoShiftingActsOutput, ForwardPassOutput output)
        {
            int projectFinish;
            ActivityInputs activity;
            Calendars.ProcessedCalendar calendar;
            TypedIndexArray<int> variable;
            TypedIndexArray<int> remainingEarlyFinishes;
            TypedIndexArray<int> relativeDrivingDates;
            RelationshipInputs relationship;
            Drarotro.RelationshipType relType;
            int num;
            int workDateOrDuration;
            int newLsAsWorkTime;
            int newLfAsWorkTime;
            ValueTuple<int, int> tuple;
            projectFinish = output.projectFinish;
            variable = output.actRemEarlyStarts;
            remainingEarlyFinishes = output.actRemEarlyFinishes;
            relativeDrivingDates = output.relDrivingDates;
            for (int index = schedule.activeActivityOffset; index <= schedule.topoSortedActivityIds.Length - 1; index++)
            {
                activity = schedule.activities.rawArrayUnsafe[schedule.topoSortedActivityIds[index]];
                if ((activity.exists_activityConstraint & 7) == 5 && activity.actualStart == int.MaxValue)
                {
                    calendar = schedule.calendars.rawArrayUnsafe[activity.calendarId];
                    num = int.MaxValue;
                    int num2 = int.MaxValue;
                    int succsOffset = activity.succsOffset;
                    while (succsOffset >= 0)
                    {
                        relationship = schedule.successorRelationships[succsOffset];
                        relType = (Drarotro.RelationshipType)((relationship.exists_ignored_hasLag_unused_isFinal_relType_id >> 25 & 3));
                        if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & -1073741824) == int.MinValue)
                        {
                            switch (relType)
                            {
                                case Drarotro.RelationshipType.FinishToStart:
                                case Drarotro.RelationshipType.StartToStart:
                                    workDateOrDuration = variable.rawArrayUnsafe[relationship.relatedId];
                                    break;
                                default:
                                    workDateOrDuration = remainingEarlyFinishes.rawArrayUnsafe[relationship.relatedId];
                                    break;
                            }
                            switch (relType)
                            {
                                case Drarotro.RelationshipType.FinishToStart:
                                case Drarotro.RelationshipType.FinishToFinish:
                                    newLsAsWorkTime = num2;
                                    newLfAsWorkTime = calendar.GetWorkingMinutesBetweenForPotentialNegativeStart(relativeDrivingDates.rawArrayUnsafe[relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 33554431], workDateOrDuration);

                                    num2 = ((newLsAsWorkTime < newLfAsWorkTime) ? newLsAsWorkTime : newLfAsWorkTime);
                                    break;
                                default:
                                    newLsAsWorkTime = num;
                                    newLfAsWorkTime = calendar.GetWorkingMinutesBetweenForPotentialNegativeStart(relativeDrivingDates.rawArrayUnsafe[relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 33554431], workDateOrDuration);

                                    num = ((newLsAsWorkTime < newLfAsWorkTime) ? newLsAsWorkTime : newLfAsWorkTime);
                                    break;
                            }
                        }
                        succsOffset++;
                        if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 134217728) != 0)
                        {
                            break;
                        }
                    }
                    workDateOrDuration = calendar.GetWorkingMinutesBetween(remainingEarlyFinishes.rawArrayUnsafe[activity.id], output.projectFinish);

                    int num3 = ((activity.actualStart < int.MaxValue) ? ((num2 < workDateOrDuration) ? num2 : workDateOrDuration) : ((((num < num2) ? num : num2) < workDateOrDuration) ? (((num < num2) ? num : num2)) : workDateOrDuration));
                    if (num3 > 0)
                    {
                        ValueTuple<int, int> tuple3;
                        switch ((activity.predsOffset_activityType & 7) - 1)
                        {
                            case 0:
                                int num4 = calendar.ToRealTimeStart(calendar.ToWorkingTime(variable.rawArrayUnsafe[activity.id]) + num3);
                                tuple3 = new ValueTuple<int, int>(num4, num4);
                                break;
                            case 1:
                                int num5 = calendar.ToRealTimeFinish(calendar.ToWorkingTime(remainingEarlyFinishes.rawArrayUnsafe[activity.id]) + num3);
                                tuple3 = new ValueTuple<int, int>(num5, num5);
                                break;
                            default:
                                int a = calendar.ToRealTimeStart(calendar.ToWorkingTime(variable.rawArrayUnsafe[activity.id]) + num3);
                                int b = calendar.ToRealTimeFinish(calendar.ToWorkingTime(remainingEarlyFinishes.rawArrayUnsafe[activity.id]) + num3);
                                tuple3 = new ValueTuple<int, int>(a, (a >= b) ? a : b);
                                break;
                        }
                        tuple = tuple3;
                        if (projectFinish < tuple.Item2)
                        {
                            projectFinish = tuple.Item2;
                        }
                        variable.rawArrayUnsafe[activity.id] = tuple.Item1;
                        remainingEarlyFinishes.rawArrayUnsafe[activity.id] = tuple.Item2;
                        if (isForwardImpulse)
                        {
                            pseudoShiftingActsOutput.Add(activity.id);
                        }
                    }
                }
            }
            output.postALAPProjectFinish = projectFinish;
        }

        internal static ValueTuple<int, int> forwardPassComputePreconstrainedRemDates(int dataDate, int logicalStart, int logicalFinish, ActivityInputs activity, Drarotro.ActivityType activityType, Calendars.ProcessedCalendar calendar, int remDuration, Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug, bool isP6Mode, bool hasBackwardImpulse)
        {
            int num;
            int num2;
            int num3;
            if (activityType == Drarotro.ActivityType.FinishMilestone)
            {
                if (activity.isFinished)
                {
                    num3 = activity.actualFinish;
                    num2 = ((dataDate < num3) ? dataDate : num3);
                    num = ((logicalFinish < num2) ? num2 : logicalFinish);
                }
                else
                {
                    num = calendar.ShiftToNextStartOrFinish(((logicalFinish < dataDate) ? dataDate : logicalFinish));
                }
                return new ValueTuple<int, int>(num, num);
            }
            return new LogicalWindowThunk(dataDate, logicalStart, logicalFinish, activity, calendar, remDuration, trueRemFinishesForActivitiesAffectedByP6Bug, isP6Mode, hasBackwardImpulse).Invoke(null);
        }

        public static ValueTuple<int, int> forwardPassComputeConstrainedRemDatesRetainedLogic(int dataDate, ActivityInputs activity, Drarotro.ActivityType activityType, ActivityConstraintType constraintType, Calendars.ProcessedCalendar calendar, int remDuration, int remStart, int remFinish, bool hasBackwardImpulse)
        {
            int num;
            int num2;
            int num4;
            int num5;
            if (constraintType == ActivityConstraintType.MandatoryStart)
            {
                num = (activity.exists_activityConstraint & int.MaxValue) >> 3;
                num2 = calendar.ToWorkingTime(((num < dataDate) ? dataDate : num));
                num4 = (hasBackwardImpulse ? calendar.ToRealTimeFinish(num2) : calendar.ToRealTimeStart(num2));
                num5 = calendar.ToRealTimeFinish(num2 + remDuration);
                return new ValueTuple<int, int>(num4, (num4 >= num5) ? num4 : num5);
            }
            return (constraintType == ActivityConstraintType.MandatoryFinish) ?
                new ActivityTypeWindowThunk(dataDate, activity, activityType, calendar, remDuration, hasBackwardImpulse).Invoke(null) :
                new ConstrainedRemDatesGeneralThunk(dataDate, activity, activityType, constraintType, calendar, remDuration, remStart, remFinish, hasBackwardImpulse).Invoke(null);
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        public static HashSet<int> emptyActIdsSet
        {
            get
            {
                return SchedulingDefaults.DefaultValues.ActivityIdSet;
            }
        }

        internal static ValueTuple<int, int> ComputeLogicalDatesWithFinish(int dataDate, Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug, ActivityInputs activity, Calendars.ProcessedCalendar calendar, int remDuration, int inputLogicalStart, int inputLogicalFinish, Unit unitVar)
        {
            int num = calendar.ToWorkingTime(inputLogicalFinish);
            int num2 = (num < remDuration) ? int.MinValue : calendar.ToRealTimeStart(num - remDuration);
            ValueTuple<int, int> tuple;
            if (inputLogicalStart >= num2 || dataDate > num2)
            {
                int num3 = (inputLogicalStart < dataDate) ? dataDate : inputLogicalStart;
                num = calendar.ToWorkingTime(num3);
                int num4 = calendar.ToRealTimeStart(num);
                int num5 = calendar.ToRealTimeFinish(num + remDuration);
                int num6 = (num4 < num5) ? num5 : num4;
                if (inputLogicalStart == num2)
                {
                    int num14 = calendar.ShiftToNextStartOrFinish(inputLogicalFinish);
                    if (num6 != num14)
                    {
                        trueRemFinishesForActivitiesAffectedByP6Bug.Add(activity.id, num14);
                    }
                }
                tuple = new ValueTuple<int, int>(num4, num6);
            }
            else
            {
                int num7 = num2;
                int num8 = calendar.ShiftToNextStartOrFinish(inputLogicalFinish);
                tuple = new ValueTuple<int, int>(num7, (num2 < num8) ? num8 : num2);
            }
            ValueTuple<int, int> tuple2 = tuple;
            num = tuple2.Item1;
            num2 = tuple2.Item2;
            if (activity.actualFinish >= int.MaxValue) return new ValueTuple<int, int>(num, num2);
            int num9 = activity.actualStart;
            int num10 = (dataDate < num9) ? dataDate : num9;
            int num11 = activity.actualFinish;
            int num12 = (dataDate < num11) ? dataDate : num11;
            int num13 = (inputLogicalStart < inputLogicalFinish) ? inputLogicalFinish : inputLogicalStart;
            return new ValueTuple<int, int>((num13 < num10) ? num10 : num13, (num13 < num12) ? num12 : num13);
        }

        internal static ValueTuple<int, int> ComputeLogicalDatesRetainedLogic(
            int dataDate, Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug, ActivityInputs activity,
            Calendars.ProcessedCalendar calendar, int remDuration, int inputLogicalStart, int inputLogicalFinish, Unit unitVar)
        {
            if (inputLogicalFinish <= int.MinValue)
                if (activity.actualFinish < int.MaxValue)
                {
                    int num = activity.actualStart;
                    int num2 = (dataDate < num) ? dataDate : num;
                    num = ((inputLogicalStart < num2) ? num2 : inputLogicalStart);
                    num2 = activity.actualFinish;
                    int num3 = (dataDate < num2) ? dataDate : num2;
                    num2 = ((inputLogicalStart < num3) ? num3 : inputLogicalStart);
                    return new ValueTuple<int, int>(num, num2);
                }
                else
                {
                    int num = calendar.ToWorkingTime(((inputLogicalStart < dataDate) ? dataDate : inputLogicalStart));
                    int num2 = calendar.ToRealTimeStartUnsafe(num);
                    int num3 = num2;
                    int num4 = calendar.ToRealTimeFinish(num + remDuration);
                    return new ValueTuple<int, int>(num3, (num2 < num4) ? num4 : num2);
                }
            else
                return ComputeLogicalDatesWithFinish(dataDate, trueRemFinishesForActivitiesAffectedByP6Bug, activity, calendar, remDuration, inputLogicalStart, inputLogicalFinish, null);
        }

        public static void forwardPassP6<T>(bool finalizeALAPs, ScheduleInputs<T> schedule, ForwardPassOutput output)
        {
            int num = schedule.dataDate;
            output.inputDataDate = num;
            TypedIndexArray<int> variable = output.actRemEarlyStarts;
            TypedIndexArray<int> remainingEarlyFinishes = output.actRemEarlyFinishes;
            TypedIndexArray<ActivityStatus> actStatuses = output.actStatuses;
            Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug = output.trueRemFinishesForActivitiesAffectedByP6Bug;
            trueRemFinishesForActivitiesAffectedByP6Bug.Clear();
            int num2 = 0;
            for (int index = schedule.activeActivityOffset; index <= schedule.topoSortedActivityIds.Length - 1; index++)
            {
                ActivityInputs activity = schedule.activities.rawArrayUnsafe[schedule.topoSortedActivityIds[index]];
                if ((activity.exists_activityConstraint & int.MinValue) != 0)
                {
                    ValueTuple<int, int> tuple;
                    if (schedule.useProgressOverride)
                    {
                        tuple = computeLogicalDatesP6ProgressOverride(schedule, activity, output);
                    }
                    else
                    {
                        tuple = computeLogicalDatesP6RetainedLogic(schedule, activity, output);
                    }
                    ValueTuple<int, int> tuple3;
                    ValueTuple<int, int> tuple4;
                    ExternalEarlyStartDate externalEarlyStartDate;
                    int num5;
                    ValueTuple<int, int> tuple2 = tuple;
                    int item = tuple2.Item1;
                    tuple = tuple2;
                    int item2 = tuple.Item2;
                    Drarotro.ActivityType type = (Drarotro.ActivityType)(activity.predsOffset_activityType & 7);
                    Calendars.ProcessedCalendar calendar = schedule.calendars.rawArrayUnsafe[activity.calendarId];
                    int inputInteger = activity.remainingDuration;
                    if (schedule.useProgressOverride)
                    {
                        if (activity.actualStart < int.MaxValue)
                        {
                            if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 2) != 0)
                            {
                                externalEarlyStartDate = schedule.activityExternalEarlyStarts[activity.id];
                                tuple3 = new ValueTuple<int, int>(externalEarlyStartDate.IsExplicit ? externalEarlyStartDate.Date : int.MinValue,
                                    (activity.actualFinish < int.MaxValue ? int.MinValue : item2));
                            }
                            else
                            {
                                tuple3 = new ValueTuple<int, int>(int.MinValue,
                                    (activity.actualFinish < int.MaxValue ? int.MinValue : item2));
                            }
                        }
                        else
                        {
                            tuple3 = new ValueTuple<int, int>(item,
                                (activity.actualFinish < int.MaxValue ? int.MinValue : item2));
                        }
                        tuple = tuple3;
                    }
                    else
                    {
                        tuple = new ValueTuple<int, int>(item, item2);
                    }
                    tuple4 = tuple;
                    int item3 = tuple4.Item1;
                    int item4 = tuple4.Item2;
                    int num9;
                    int num12;
                    ValueTuple<int, int> tuple11;
                    if (type == Drarotro.ActivityType.FinishMilestone)
                    {
                        if (activity.actualFinish < int.MaxValue)
                        {
                            num9 = activity.actualFinish;
                            int num10 = (num < num9) ? num : num9;
                            num12 = ((item4 < num10) ? num10 : item4);
                        }
                        else
                        {
                            Calendars.ProcessedCalendar calendar9 = calendar;
                            int num11 = (item4 < num) ? num : item4;
                            num12 = calendar9.ShiftToNextStartOrFinish(num11);
                        }
                        num9 = num12;
                        tuple11 = new ValueTuple<int, int>(num9, num9);
                    }
                    else
                    {
                        tuple11 = ComputeLogicalDatesRetainedLogic(num, trueRemFinishesForActivitiesAffectedByP6Bug, activity, calendar,
                            inputInteger, item3, item4, null);
                    }
                    tuple = tuple11;
                    item3 = tuple.Item1;
                    item4 = tuple.Item2;
                    ValueTuple<int, int> tuple12;
                    if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 4) != 0 && activity.actualStart == int.MaxValue)
                    {
                        ActivityConstraintType constraintType = (ActivityConstraintType)(activity.exists_activityConstraint & 7);
                        if (constraintType == ActivityConstraintType.MandatoryStart)
                        {
                            num12 = (activity.exists_activityConstraint & int.MaxValue) >> 3;
                            num9 = calendar.ToWorkingTime((num12 < num) ? num : num12);
                            int num15 = calendar.ToRealTimeStart(num9);
                            num5 = calendar.ToRealTimeFinish(num9 + inputInteger);
                            tuple12 = new ValueTuple<int, int>(num15, (num15 < num5) ? num5 : num15);
                        }
                        else if (constraintType == ActivityConstraintType.MandatoryFinish)
                        {
                            tuple12 = new ActivityTypeWindowThunk(num, activity, type, calendar,
                                inputInteger, false).Invoke(null);
                        }
                        else
                        {
                            tuple12 = new ConstrainedRemDatesGeneralThunk(num, activity, type, constraintType, calendar,
                                inputInteger, item3, item4, false).Invoke(null);
                        }
                    }
                    else
                        tuple12 = new ValueTuple<int, int>(item3, item4);

                    tuple2 = tuple12;
                    num5 = tuple2.Item1;
                    int num8 = tuple2.Item2;
                    num12 = activity.id;
                    variable.rawArrayUnsafe[num12] = num5;
                    num12 = activity.id;
                    remainingEarlyFinishes.rawArrayUnsafe[num12] = num8;
                    if (activity.actualFinish < int.MaxValue)
                    {
                        num12 = activity.id;
                        actStatuses.rawArrayUnsafe[num12] = ActivityStatus.Completed;
                        num12 = num2;
                        num9 = activity.actualFinish;
                        num2 = ((num12 < num9) ? num9 : num12);
                    }
                    else
                    {
                        num12 = activity.id;
                        TypedIndexArray<ActivityStatus> variable3 = actStatuses;
                        ActivityStatus[] rawArrayUnsafe = variable3.rawArrayUnsafe;
                        int index2 = num12;
                        ActivityStatus activityStatus;
                        if (activity.actualStart >= int.MaxValue)
                        {
                            activityStatus = ActivityStatus.NotStarted;
                        }
                        else
                        {
                            activityStatus = ActivityStatus.InProgress;
                        }
                        rawArrayUnsafe[index2] = activityStatus;
                        num12 = num2;
                        num9 = num8;
                        num2 = ((num12 < num9) ? num9 : num12);
                    }
                }
            }
            output.projectFinish = num2;
            if (finalizeALAPs)
            {
                doALAPFinalizationAlternate(schedule, false, emptyActIdsSet, output);
                return;
            }
            output.postALAPProjectFinish = output.projectFinish;
        }

        internal static ValueTuple<int, int> ComputeLogicalDatesBackwardImpulse(int dataDate, Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug, ActivityInputs activity, int logicalStart, int logicalFinish, Calendars.ProcessedCalendar calendar, int remDuration, bool hasBackwardImpulse, Unit unitVar)
        {
            int num = calendar.ToWorkingTime(logicalFinish);
            int num2;
            if (num < remDuration)
            {
                num2 = int.MinValue;
            }
            else
            {
                num2 = hasBackwardImpulse ? calendar.ToRealTimeFinish(num - remDuration) : calendar.ToRealTimeStart(num - remDuration);
            }
            ValueTuple<int, int> tuple;
            if (logicalStart >= num2 || dataDate > num2)
            {
                num = calendar.ToWorkingTime((logicalStart < dataDate) ? dataDate : logicalStart);
                int num3 = hasBackwardImpulse ? calendar.ToRealTimeFinish(num) : calendar.ToRealTimeStart(num);
                int num4 = calendar.ToRealTimeFinish(num + remDuration);
                int num5 = (num3 < num4) ? num4 : num3;
                if (logicalStart == num2)
                {
                    int num6 = calendar.ShiftToNextStartOrFinish(logicalFinish);
                    if (num5 != num6)
                    {
                        trueRemFinishesForActivitiesAffectedByP6Bug.Add(activity.id, num6);
                    }
                }
                tuple = new ValueTuple<int, int>(num3, num5);
            }
            else
            {
                int num7 = calendar.ShiftToNextStartOrFinish(logicalFinish);
                tuple = new ValueTuple<int, int>(num2, (num2 < num7) ? num7 : num2);
            }
            if (activity.actualFinish >= int.MaxValue) return tuple;
            int num8 = (dataDate < activity.actualStart) ? dataDate : activity.actualStart;
            int num9 = (dataDate < activity.actualFinish) ? dataDate : activity.actualFinish;
            int num10 = (logicalStart < logicalFinish) ? logicalFinish : logicalStart;
            return new ValueTuple<int, int>((logicalStart < num8) ? num8 : logicalStart, (num10 < num9) ? num9 : num10);
        }

        internal static ValueTuple<int, int> ComputeLogicalDatesBackwardImpulseGuarded(int dataDate, Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug, ActivityInputs activity, int logicalStart, int logicalFinish, Calendars.ProcessedCalendar calendar, int remDuration, bool hasBackwardImpulse, Unit unitVar)
        {
            if (logicalFinish > int.MinValue)
            {
                return ComputeLogicalDatesBackwardImpulse(dataDate, trueRemFinishesForActivitiesAffectedByP6Bug, activity, logicalStart, logicalFinish, calendar, remDuration, hasBackwardImpulse, null);
            }
            if (activity.actualFinish < int.MaxValue)
            {
                int num = (dataDate < activity.actualStart) ? dataDate : activity.actualStart;
                int num2 = (dataDate < activity.actualFinish) ? dataDate : activity.actualFinish;
                return new ValueTuple<int, int>((logicalStart < num) ? num : logicalStart, (logicalStart < num2) ? num2 : logicalStart);
            }
            int num3 = calendar.ToWorkingTime((logicalStart < dataDate) ? dataDate : logicalStart);
            int num4 = hasBackwardImpulse ? calendar.ToRealTimeFinishUnsafe(num3) : calendar.ToRealTimeStartUnsafe(num3);
            int num5 = calendar.ToRealTimeFinish(num3 + remDuration);
            return new ValueTuple<int, int>(num4, (num4 < num5) ? num5 : num4);
        }
    }
}
