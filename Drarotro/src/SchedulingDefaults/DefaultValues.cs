/*
 * Holds process-wide defaults: an empty ImpulseData, an empty activity-id set and a counter that
 * starts at zero.
 */
using System;
using System.Collections.Generic;

namespace SchedulingDefaults
{
    internal static class DefaultValues
    {
        /// <summary>
        /// Int32.MaxValue fills the three numeric slots. The dictionary and hash set are mutable,
        /// so anything added through one reference is seen by every user of this instance.
        /// </summary>
        internal static readonly Drarotro.Scheduling.Engine.ImpulseData EmptyImpulse =
            new Drarotro.Scheduling.Engine.ImpulseData(
                Int32.MaxValue,
                Int32.MaxValue,
                Int32.MaxValue,
                new Dictionary<int, int>(),
                UtilFs.Collections.TypedIndexArray<bool>.Empty,
                UtilFs.Collections.TypedIndexArray<bool>.Empty,
                UtilFs.Collections.TypedIndexArray<Drarotro.Scheduling.Engine.ActShiftingStatus>.Empty,
                new HashSet<int>());

        internal static readonly HashSet<int> EmptyActivityIds = new HashSet<int>();

        internal static int ImpulseCount = 0;
    }
}
