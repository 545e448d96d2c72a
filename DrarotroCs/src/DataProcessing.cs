/*
 * Finds the largest element of a non-empty int array using SIMD lanes, then finishes with a scalar
 * pass over the leftover tail.
 */
using System.Numerics;

namespace Drarotro.Cs
{
    public static class DataProcessing
    {
        public static int Max(int[] array)
        {
            if (array.Length == 0)
            {
                throw new ArgumentException("cannot be empty", nameof(array));
            }

            var increment = Vector<int>.Count;
            var maxVec = new Vector<int>(int.MinValue);
            int i;
            // This covers only whole vectors. With 8 lanes and 20 elements, it reads positions 0
            // to 15 and leaves 16 to 19 for the tail loop.
            for (i = 0; i <= array.Length - increment; i += increment)
            {
                var vec = new Vector<int>(array, i);
                maxVec = Vector.Max(maxVec, vec);
            }

            var max = int.MinValue;
            // Reduces the per-lane maxima to one value.
            for (var lane = 0; lane < increment; lane++)
            {
                max = Math.Max(max, maxVec[lane]);
            }

            for (; i < array.Length; i++)
            {
                max = Math.Max(max, array[i]);
            }

            return max;
        }

        /// <summary>
        /// Writes start, start + 1, start + 2, ... into every slot of array.
        /// </summary>
        public static void FillIncreasing(int[] array, int start)
        {
            for (var i = 0; i < array.Length; i++)
            {
                array[i] = start + i;
            }
        }
    }
}
