using System;
using System.Collections.Generic;
using UtilFs.Collections;
using Microsoft.FSharp.Core;
using static Drarotro.Scheduling.Calendars;

namespace Drarotro.Scheduling;

public static partial class Engine
{
    internal static ValueTuple<InstantWithStability, InstantWithStability> ResolveOpenEndedDates(ActivityInputs activity, InstantWithStability logicalStart, InstantWithStability logicalFinish, ProcessedCalendar calendar, Unit unitVar) {
        int instant; int instant_2; InstantWithStability instantWithStability; InstantWithStability b; ValueTuple<InstantWithStability, InstantWithStability> tupledArg; InstantWithStability instantWithStability_2;
        if (logicalStart.IsMaxValue) {
            instant = logicalFinish.Instant;
            instant_2 = calendar.ToWorkingTime(instant);
            if (logicalFinish.IsStable) {
                var calendar_2 = calendar;
                if (calendar_2.ToRealTimeStartUnsafe(instant_2) == instant) { instantWithStability = InstantWithStability.CreateNoMaxValue(instant, true); }
                else { instantWithStability = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(instant_2), true); }
            }
            else {
                var instantWithStability_3 = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(instant_2), true);
                if (LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(logicalFinish, instantWithStability_3)) { instantWithStability = logicalFinish; }
                else { instantWithStability = instantWithStability_3; }
            }
            b = instantWithStability;
            if (b.IsStable) { instantWithStability_2 = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeStart(instant_2 - activity.remainingDuration), true); }
            else { instantWithStability_2 = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinish(instant_2 - activity.remainingDuration), false); }
            tupledArg = new ValueTuple<InstantWithStability, InstantWithStability>(instantWithStability_2, b);
        }
        else if (logicalFinish.IsMaxValue) {
            instant = logicalStart.Instant;
            instant_2 = calendar.ToWorkingTime(instant);
            if (logicalStart.IsStable) {
                var calendar_3 = calendar;
                if (calendar_3.ToRealTimeStartUnsafe(instant_2) == instant) { instantWithStability = InstantWithStability.CreateNoMaxValue(instant, true); }
                else { instantWithStability = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(instant_2), false); }
            }
            else { instantWithStability = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(instant_2), false); }
            b = instantWithStability;
            var instantWithStability_4 = b;
            if (b.IsStable) { instantWithStability_2 = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeStart(instant_2 + activity.remainingDuration), true); }
            else { instantWithStability_2 = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinish(instant_2 + activity.remainingDuration), false); }
            tupledArg = new ValueTuple<InstantWithStability, InstantWithStability>(instantWithStability_4, instantWithStability_2);
        }
        else { return ComputeCalendarAdjustedDates(activity, logicalStart, logicalFinish, calendar, null); }
        return tupledArg;
    }
    internal static ValueTuple<InstantWithStability, InstantWithStability> ResolveZeroLengthDates(ActivityInputs activity, InstantWithStability logicalStart, InstantWithStability logicalFinish, ProcessedCalendar calendar, Unit unitVar) {
        InstantWithStability instantWithStability; int instant; int instant_2; InstantWithStability instantWithStability_2;
        if ((activity.predsOffset_activityType & 7) == 2) {
            if (LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(logicalStart, logicalFinish)) { instantWithStability = logicalStart; }
            else { instantWithStability = logicalFinish; }
            instant = instantWithStability.Instant;
            instant_2 = calendar.ToWorkingTime(instant);
            if (instantWithStability.IsStable) {
                var calendar_2 = calendar;
                if (calendar_2.ToRealTimeStartUnsafe(instant_2) == instant) { instantWithStability = InstantWithStability.CreateNoMaxValue(instant, true); }
                else { instantWithStability = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(instant_2), true); }
                instantWithStability_2 = instantWithStability;
                return new ValueTuple<InstantWithStability, InstantWithStability>(instantWithStability_2, instantWithStability_2);
            }
            var instantWithStability_3 = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(instant_2), true);
            if (!LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(instantWithStability, instantWithStability_3)) { instantWithStability = instantWithStability_3; }
            instantWithStability_2 = instantWithStability;
            return new ValueTuple<InstantWithStability, InstantWithStability>(instantWithStability_2, instantWithStability_2);
        }
        else if (activity.remainingDuration == 0 || (activity.predsOffset_activityType & 7) == 1) {
            if (LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(logicalStart, logicalFinish)) { instantWithStability = logicalStart; }
            else { instantWithStability = logicalFinish; }
            instant = instantWithStability.Instant;
            instant_2 = calendar.ToWorkingTime(instant);
            if (instantWithStability.IsStable) {
                var calendar_3 = calendar;
                if (calendar_3.ToRealTimeStartUnsafe(instant_2) == instant) { instantWithStability = InstantWithStability.CreateNoMaxValue(instant, true); }
                else {
                    instantWithStability = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(instant_2), false);
                }
                instantWithStability_2 = instantWithStability;
                return new ValueTuple<InstantWithStability, InstantWithStability>(instantWithStability_2, instantWithStability_2);
            }
            instantWithStability_2 = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(instant_2), false);
            return new ValueTuple<InstantWithStability, InstantWithStability>(instantWithStability_2, instantWithStability_2);
        }
        else { return ResolveOpenEndedDates(activity, logicalStart, logicalFinish, calendar, null); }
    }
    [CompilationArgumentCounts(new int[]{ 1, 1, 1 })]
    internal static ValueTuple<InstantWithStability, InstantWithStability> computeActivityLateDates<T>(ScheduleInputs<T> schedule, ActivityInputs activity, ValueTuple<InstantWithStability, InstantWithStability> logicalLateDates) {
        InstantWithStability logicalStart = logicalLateDates.Item1; InstantWithStability logicalFinish = logicalLateDates.Item2;
        int calendarId = activity.calendarId;
        var calendar = schedule.calendars.rawArrayUnsafe[calendarId];
        ValueTuple<InstantWithStability, InstantWithStability> tuple;
        if (logicalStart.IsMaxValue && logicalFinish.IsMaxValue) { tuple = new ValueTuple<InstantWithStability, InstantWithStability>(InstantWithStability.MaxValue, InstantWithStability.MaxValue); }
        else {
            if (activity.actualFinish < int.MaxValue) {
                InstantWithStability instantWithStability;
                if (LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(logicalStart, logicalFinish)) { instantWithStability = logicalStart; }
                else { instantWithStability = logicalFinish; }
                var instantWithStability_2 = instantWithStability;
                tuple = new ValueTuple<InstantWithStability, InstantWithStability>(instantWithStability_2, instantWithStability_2);
            }
            else { tuple = ResolveZeroLengthDates(activity, logicalStart, logicalFinish, calendar, null); }
        }
        ValueTuple<InstantWithStability, InstantWithStability> tupledArg = tuple;
        return new ValueTuple<InstantWithStability, InstantWithStability>(tupledArg.Item1, tupledArg.Item2);
    }
    internal static void ApplyShiftedRemainingDates(bool isForwardImpulse, HashSet<int> pseudoShiftingActsOutput, ForwardPassOutput forwardOutput, ActivityInputs activity, TypedIndexArray<int> actRemStarts, TypedIndexArray<int> actRemFinishes, ProcessedCalendar calendar, int minToShift, Unit unitVar) {
        ValueTuple<int, int> valueTuple; int id; int id_2; int newStart; int item; int id_3; int id_4;
        switch ((activity.predsOffset_activityType & 7) - 1) {
            case 0:
            {
                var calendar_4 = calendar;
                var calendar_5 = calendar;
                id = activity.id;
                newStart = calendar_4.ToRealTimeStart(calendar_5.ToWorkingTime(actRemStarts.rawArrayUnsafe[id]) + minToShift);
                valueTuple = new ValueTuple<int, int>(newStart, newStart);
                break;
            }
            case 1:
            {
                var calendar_6 = calendar;
                var calendar_7 = calendar;
                id = activity.id;
                newStart = calendar_6.ToRealTimeFinish(calendar_7.ToWorkingTime(actRemFinishes.rawArrayUnsafe[id]) + minToShift);
                valueTuple = new ValueTuple<int, int>(newStart, newStart);
                break;
            }
            default:
            {
                var calendar_8 = calendar;
                var calendar_9 = calendar;
                id = activity.id;
                newStart = calendar_8.ToRealTimeStart(calendar_9.ToWorkingTime(actRemStarts.rawArrayUnsafe[id]) + minToShift);
                var maximum = newStart;
                var calendar_10 = calendar;
                var calendar_11 = calendar;
                id_2 = activity.id;
                item = calendar_10.ToRealTimeFinish(calendar_11.ToWorkingTime(actRemFinishes.rawArrayUnsafe[id_2]) + minToShift);
                int maximum_2;
                if (newStart < item) { maximum_2 = item; }
                else { maximum_2 = newStart; }
                valueTuple = new ValueTuple<int, int>(maximum, maximum_2);
                break;
            }
        }
        var tupledArg = valueTuple;
        newStart = tupledArg.Item1; item = tupledArg.Item2;
        ForwardPassOutput forwardPassOutput = forwardOutput;
        var max_2 = forwardOutput.postALAPProjectFinish;
        int postALAPProjectFinish;
        if (max_2 < item) { postALAPProjectFinish = item; }
        else { postALAPProjectFinish = max_2; }
        forwardPassOutput.postALAPProjectFinish = postALAPProjectFinish;
        id_3 = activity.id;
        actRemStarts.rawArrayUnsafe[id_3] = newStart;
        id_4 = activity.id;
        actRemFinishes.rawArrayUnsafe[id_4] = item;
        if (isForwardImpulse) {
            pseudoShiftingActsOutput.Add(activity.id);
            return;
        }
    }
}
