/*
 * UtilFs.Collections helpers that Da calls: chunking an array into runs of neighbours, and adding
 * an array's items to a HashSet (addRange).
 */
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace UtilFs.Collections
{
    public static class ArrayUtil
    {
        /// <summary>Splits array into runs of consecutive items: a new run starts where sameChunk(previous, item) is false.</summary>
        public static T[][] chunk<T>(FSharpFunc<T, FSharpFunc<T, bool>> sameChunk, T[] array)
        {
            var chunks = new List<T[]>();
            var current = new List<T>();
            for (int i = 0; i < array.Length; i++)
            {
                if (i > 0 && !FSharpFunc<T, T>.InvokeFast(sameChunk, array[i - 1], array[i]))
                {
                    chunks.Add(current.ToArray());
                    current.Clear();
                }
                current.Add(array[i]);
            }
            if (current.Count > 0)
                chunks.Add(current.ToArray());
            return chunks.ToArray();
        }
    }

    public static class HashSetUtil
    {
        /// <summary>Adds every item of items to set.</summary>
        public static void addRange<T>(HashSet<T> set, T[] items)
        {
            foreach (T item in items)
                set.Add(item);
        }
    }
}
