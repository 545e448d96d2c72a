/*
 * UtilFs.General: small helpers shared by Drarotro and Da. tryGetv is
 * Dictionary.TryGetValue returning a ValueOption; Map.tryGetv is Map.tryFind returning one.
 */
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace UtilFs
{
    public static class General
    {
        /// <summary>
        /// A found key gives ValueSome even when its stored value is null or zero; only an absent
        /// key gives ValueNone, and a null key makes TryGetValue throw.
        /// </summary>
        public static FSharpValueOption<TValue> tryGetv<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key) =>
            dictionary.TryGetValue(key, out TValue value)
                ? FSharpValueOption<TValue>.NewValueSome(value)
                : FSharpValueOption<TValue>.ValueNone;

        /// <summary>The least of ten values.</summary>
        public static int min10(int a, int b, int c, int d, int e, int f, int g, int h, int i, int j) =>
            System.Math.Min(System.Math.Min(System.Math.Min(a, b), System.Math.Min(c, d)),
                System.Math.Min(System.Math.Min(System.Math.Min(e, f), System.Math.Min(g, h)), System.Math.Min(i, j)));

        /// <summary>
        /// Nested so callers write General.Map.tryGetv; it takes the key before the map, the
        /// reverse order of the dictionary overload above.
        /// </summary>
        public static class Map
        {
            /// <summary>
            /// FSharpMap.TryGetValue does the lookup, so the cost is a balanced-tree search,
            /// logarithmic in the map's count.
            /// </summary>
            public static FSharpValueOption<TValue> tryGetv<TKey, TValue>(TKey key, Microsoft.FSharp.Collections.FSharpMap<TKey, TValue> map) =>
                map.TryGetValue(key, out TValue value)
                    ? FSharpValueOption<TValue>.NewValueSome(value)
                    : FSharpValueOption<TValue>.ValueNone;
        }
    }
}
