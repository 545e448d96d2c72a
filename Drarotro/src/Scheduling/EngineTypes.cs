/*
 * The engine's small types: the packed constraint type and activity status, instants that carry
 * a stability flag, external early start dates, retained-ancestor flags, the impulse kinds, and
 * the output and scratch arrays that the forward and backward passes write in place.
 */
using System;
using System.Collections.Generic;
using UtilFs.Collections;

namespace Drarotro.Scheduling
{
    /// <summary>
    /// The constraint slot held in the low three bits of ActivityInputs.exists_activityConstraint.
    /// MandatoryStart / MandatoryFinish fix the start or finish at the date whatever the logic;
    /// StartOn / FinishOn hold it no earlier than the date; ExpectedFinish marks an activity that
    /// the ALAP finalisation moves as late as its successors allow.
    /// </summary>
    public enum ActivityConstraintType
    {
        None = 0,
        MandatoryStart = 1,
        MandatoryFinish = 2,
        StartOn = 3,
        FinishOn = 4,
        ExpectedFinish = 5,
    }

    public enum ActivityStatus : byte
    {
        NotStarted = 0,
        InProgress = 1,
        Completed = 2,
    }

    /// <summary>
    /// A time with a flag saying whether it is stable (an exact start edge) or not; ordered by
    /// instant, then unstable before stable. MaxValue means no date.
    /// </summary>
    public readonly record struct InstantWithStability(int Instant, bool IsStable) : IComparable<InstantWithStability>, IComparable
    {
        public static InstantWithStability MaxValue => new InstantWithStability(int.MaxValue, true);

        public static InstantWithStability CreateNoMaxValue(int instant, bool isStable) => new InstantWithStability(instant, isStable);

        public bool IsMaxValue => Instant == int.MaxValue;

        public int CompareTo(InstantWithStability other) =>
            Instant != other.Instant ? Instant.CompareTo(other.Instant) : IsStable.CompareTo(other.IsStable);

        public int CompareTo(object obj) => CompareTo((InstantWithStability)obj);
    }

    /// <summary>An early start an activity gets from outside its schedule; IsExplicit when the date was given, not derived.</summary>
    public readonly record struct ExternalEarlyStartDate(int Date, bool IsExplicit);

    /// <summary>Bit 2: a start-side ancestor is actively scheduled; bit 1: a finish-side one.</summary>
    public readonly record struct ActivityRetainedAncestorFlags(byte Flags)
    {
        public bool HasRetainedStartPred => (Flags & 2) != 0;

        public bool HasRetainedFinishPred => (Flags & 1) != 0;
    }

    public static partial class Engine
    {
        /// <summary>None: a plain pass. Forward: record shifting statuses and the minimums until
        /// the next change. Backward: map shifting activities' dates to finish edges.</summary>
        public enum Impulse
        {
            None = 0,
            Backward = 1,
            Forward = 2,
        }
    }

    /// <summary>What the forward pass writes: remaining early dates, statuses and driving dates, per activity and per relationship.</summary>
    public sealed class ForwardPassOutput
    {
        public int inputDataDate;
        public int projectFinish;
        public int postALAPProjectFinish;
        public readonly TypedIndexArray<int> actRemEarlyStarts;
        public readonly TypedIndexArray<int> actRemEarlyFinishes;
        public readonly TypedIndexArray<int> actLogicalEarlyStarts;
        public readonly TypedIndexArray<ActivityStatus> actStatuses;
        public readonly TypedIndexArray<ActivityRetainedAncestorFlags> actRetainedAncestorFlags;
        public readonly TypedIndexArray<int> relDrivingDates;
        public readonly TypedIndexArray<bool> relDrivingDateIsActive;
        public readonly Dictionary<int, int> trueRemFinishesForActivitiesAffectedByP6Bug = new Dictionary<int, int>();

        public ForwardPassOutput(int activityCount, int relationshipCount)
        {
            actRemEarlyStarts = new TypedIndexArray<int>(new int[activityCount]);
            actRemEarlyFinishes = new TypedIndexArray<int>(new int[activityCount]);
            actLogicalEarlyStarts = new TypedIndexArray<int>(new int[activityCount]);
            actStatuses = new TypedIndexArray<ActivityStatus>(new ActivityStatus[activityCount]);
            actRetainedAncestorFlags = new TypedIndexArray<ActivityRetainedAncestorFlags>(new ActivityRetainedAncestorFlags[activityCount]);
            relDrivingDates = new TypedIndexArray<int>(new int[relationshipCount]);
            relDrivingDateIsActive = new TypedIndexArray<bool>(new bool[relationshipCount]);
        }
    }

    /// <summary>What the backward pass writes: late dates, floats and criticality per activity, float and driving flag per relationship.</summary>
    public sealed class BackwardPassOutput
    {
        public int inputDataDate;
        public readonly TypedIndexArray<InstantWithStability> actRemLateStarts;
        public readonly TypedIndexArray<InstantWithStability> actRemLateFinishes;
        public readonly TypedIndexArray<InstantWithStability> actLogicalLateStarts;
        public readonly TypedIndexArray<int> actStartTotalFloats;
        public readonly TypedIndexArray<int> actFinishTotalFloats;
        public readonly TypedIndexArray<bool> actTotalFloatDrivenByProjectFinish;
        public readonly TypedIndexArray<int> actStartWeakCriticalityCutoff;
        public readonly TypedIndexArray<bool> actStartIsWeaklyCritical;
        public readonly TypedIndexArray<bool> actFinishIsWeaklyCritical;
        public readonly TypedIndexArray<int> relTotalFloat;
        public readonly TypedIndexArray<bool> relIsDriving;

        public BackwardPassOutput(int activityCount, int relationshipCount)
        {
            actRemLateStarts = new TypedIndexArray<InstantWithStability>(new InstantWithStability[activityCount]);
            actRemLateFinishes = new TypedIndexArray<InstantWithStability>(new InstantWithStability[activityCount]);
            actLogicalLateStarts = new TypedIndexArray<InstantWithStability>(new InstantWithStability[activityCount]);
            actStartTotalFloats = new TypedIndexArray<int>(new int[activityCount]);
            actFinishTotalFloats = new TypedIndexArray<int>(new int[activityCount]);
            actTotalFloatDrivenByProjectFinish = new TypedIndexArray<bool>(new bool[activityCount]);
            actStartWeakCriticalityCutoff = new TypedIndexArray<int>(new int[activityCount]);
            actStartIsWeaklyCritical = new TypedIndexArray<bool>(new bool[activityCount]);
            actFinishIsWeaklyCritical = new TypedIndexArray<bool>(new bool[activityCount]);
            relTotalFloat = new TypedIndexArray<int>(new int[relationshipCount]);
            relIsDriving = new TypedIndexArray<bool>(new bool[relationshipCount]);
        }
    }

    /// <summary>Scratch arrays of the SDA backward step: each activity's backward start, read when it is a successor.</summary>
    public sealed class ScheduleCalculationBuffers
    {
        public readonly TypedIndexArray<int> actBackwardRemStarts;

        public ScheduleCalculationBuffers(int activityCount)
        {
            actBackwardRemStarts = new TypedIndexArray<int>(new int[activityCount]);
        }
    }
}
