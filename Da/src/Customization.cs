/*
 * A period of an analysed dataset: the time between two consecutive snapshots.
 */
using System.Collections.Generic;
using Da;

namespace Customization
{
    /// <summary>
    /// Period periodIndex, from snapshot before to snapshot after; activitiesToRemove exist in
    /// before and not in after; finishedWithoutStart are the activities after finishes without a start (they need no
    /// execution to finish).
    /// </summary>
    public sealed record CustomizedDiff(int periodIndex, DelayCalculation.UnifiedSnapshot before, DelayCalculation.UnifiedSnapshot after, int[] activitiesToRemove, HashSet<int> finishedWithoutStart);
}
