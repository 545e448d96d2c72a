/*
 * UtilFs.General: small helpers shared by Drarotro and Da. __neced109b72586d28fcac4bd5 is
 * Dictionary.TryGetValue returning a ValueOption; Map.tryGetv is Map.tryFind returning one.
 */
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace UtilFs
{
    public static class General
    {
        public static FSharpValueOption<TValue> __neced109b72586d28fcac4bd5<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key) =>
            dictionary.TryGetValue(key, out TValue value)
                ? FSharpValueOption<TValue>.NewValueSome(value)
                : FSharpValueOption<TValue>.ValueNone;

        public static class Map
        {
            public static FSharpValueOption<TValue> tryGetv<TKey, TValue>(TKey key, Microsoft.FSharp.Collections.FSharpMap<TKey, TValue> map) =>
                map.TryGetValue(key, out TValue value)
                    ? FSharpValueOption<TValue>.NewValueSome(value)
                    : FSharpValueOption<TValue>.ValueNone;
        }
    }
}
