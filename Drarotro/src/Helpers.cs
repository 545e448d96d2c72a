/*
 * Helpers shared by the engine, the ScheduleInputs builder and Da: an activity's predecessor and
 * successor links as spans, the mapping of an activity's actual dates and constraint into engine
 * minutes, and AutoIncrementDictionary (gives each new key the next id).
 */
using System;
using System.Collections.Generic;
using Drarotro.Scheduling;

namespace Drarotro
{
    public static class Helpers
    {
        /// <summary>The links stored from start up to and including the one with the isFinal bit; empty when start is negative.</summary>
        private static Span<RelationshipInputs> LinksFrom(RelationshipInputs[] links, int start)
        {
            if (start < 0)
                return Span<RelationshipInputs>.Empty;
            int end = start;
            while (!links[end].IsFinal)
                end++;
            return links.AsSpan(start, end - start + 1);
        }

        public static Span<RelationshipInputs> getActivityPredecessorRelationships<T>(ScheduleInputs<T> schedule, ActivityInputs activity) =>
            LinksFrom(schedule.predecessorRelationships.rawArrayUnsafe, activity.PredsOffset);

        public static Span<RelationshipInputs> getActivitySuccessorRelationships<T>(ScheduleInputs<T> schedule, ActivityInputs activity) =>
            LinksFrom(schedule.successorRelationships, activity.succsOffset);

        /// <summary>Actual start and finish in minutes from baseDate; int.MaxValue where there is none.</summary>
        public static ValueTuple<int, int> mapActualDates(DateTime baseDate, Activity act) =>
            (act.ActualStart.IsSome ? Calendars.dateTimeToMin(baseDate, act.ActualStart.Value) : int.MaxValue,
             act.ActualFinish.IsSome ? Calendars.dateTimeToMin(baseDate, act.ActualFinish.Value) : int.MaxValue);

        /// <summary>
        /// The constraint as the engine packs it: (date in minutes &lt;&lt; 3) + ActivityConstraintType.
        /// Start On / Finish On and the early-date constraints hold the start or finish no earlier
        /// than the date; the mandatory ones fix it; late-date constraints only act through an
        /// early-date constraint paired with them; As Late As Possible has no date.
        /// </summary>
        public static int mapActivityConstraint(DateTime baseDate, ActivityConstraint constraint)
        {
            int Pack(ActivityConstraintType type, DateTime date) => ActivityInputs.GetActivityConstraint(type, Calendars.dateTimeToMin(baseDate, date));
            int Early(EarlyDateConstraint early) => early switch
            {
                EarlyDateConstraint.StartOnOrAfter s => Pack(ActivityConstraintType.StartOn, s.Item),
                EarlyDateConstraint.FinishOnOrAfter f => Pack(ActivityConstraintType.FinishOn, f.Item),
                _ => 0,
            };
            return constraint switch
            {
                ActivityConstraint.StartOn c => Pack(ActivityConstraintType.StartOn, c.Item),
                ActivityConstraint.FinishOn c => Pack(ActivityConstraintType.FinishOn, c.Item),
                ActivityConstraint.MandatoryStart c => Pack(ActivityConstraintType.MandatoryStart, c.Item),
                ActivityConstraint.MandatoryFinish c => Pack(ActivityConstraintType.MandatoryFinish, c.Item),
                ActivityConstraint.EarlyDate c => Early(c.Item.Item1),
                ActivityConstraint.LateDate c => c.Item.Item2.IsSome ? Early(c.Item.Item2.Value) : 0,
                _ when constraint.IsAsLateAsPossible => ActivityInputs.GetActivityConstraint(ActivityConstraintType.ExpectedFinish, 0),
                _ => 0,
            };
        }

        /// <summary>A dictionary that gives each new key the next id, counting from 0.</summary>
        public sealed class AutoIncrementDictionary<T> : Dictionary<T, int>
        {
            public int GetOrIncrement(T key)
            {
                if (!TryGetValue(key, out int id))
                {
                    id = Count;
                    Add(key, id);
                }
                return id;
            }
        }
    }
}
