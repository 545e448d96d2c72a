/*
 * Fills Calendars.IndexValues with 0, 1, 2, … and Calendars.NegatedIndexValues with 0, -1, -2, …,
 * loads each into a Vector<int>, and allocates two zeroed scratch arrays one vector wide. The
 * static constructor runs once, before any of these fields is first read, so every reader sees
 * them filled.
 */
using Microsoft.FSharp.Collections;

namespace Vectorization
{
    internal static class VectorIndexTables
    {
        internal static readonly System.Numerics.Vector<int> IndexVector;
        internal static readonly int[] IndexScratch;
        internal static readonly System.Numerics.Vector<int> NegatedIndexVector;
        internal static readonly int[] NegatedIndexScratch;
        internal static int Cursor;

        static VectorIndexTables()
        {
            IndexScratch = ArrayModule.ZeroCreate<int>(System.Numerics.Vector<int>.Count);
            int index = 0;
            while (index < Drarotro.Scheduling.Calendars.IndexValues.Length)
            {
                Drarotro.Scheduling.Calendars.IndexValues[index] = index;
                index = index + 1;
            }
            // Vector<int>(int[]) reads the first Vector<int>.Count entries and throws if
            // IndexValues is shorter; with eight lanes the vector holds 0 through 7.
            IndexVector = new System.Numerics.Vector<int>(Drarotro.Scheduling.Calendars.IndexValues);
            NegatedIndexScratch = ArrayModule.ZeroCreate<int>(System.Numerics.Vector<int>.Count);
            int negatedIndex = 0;
            while (negatedIndex < Drarotro.Scheduling.Calendars.NegatedIndexValues.Length)
            {
                Drarotro.Scheduling.Calendars.NegatedIndexValues[negatedIndex] = 0 - negatedIndex;
                negatedIndex = negatedIndex + 1;
            }
            NegatedIndexVector = new System.Numerics.Vector<int>(Drarotro.Scheduling.Calendars.NegatedIndexValues);
        }
    }
}
