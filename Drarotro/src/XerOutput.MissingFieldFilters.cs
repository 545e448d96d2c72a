namespace Drarotro;

using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

public static partial class XerOutput
{
    [Serializable]
    internal sealed class UnmappedEntryFilter : FSharpFunc<KeyValuePair<string, int>, bool>
    {
        public override bool Invoke(KeyValuePair<string, int> kvp) => kvp.Value == -1;

        internal static readonly UnmappedEntryFilter Instance = new();
    }

    [Serializable]
    internal sealed class UnmappedEntryPredicate : FSharpFunc<KeyValuePair<string, int>, bool>
    {
        public override bool Invoke(KeyValuePair<string, int> kvp) => kvp.Value == -1;

        internal static readonly UnmappedEntryPredicate Instance = new();
    }

    [Serializable]
    internal sealed class UnmappedKeyFilter : FSharpFunc<KeyValuePair<string, int>, bool>
    {
        public override bool Invoke(KeyValuePair<string, int> kvp) => kvp.Value == -1;

        internal static readonly UnmappedKeyFilter Instance = new();
    }

    [Serializable]
    internal sealed class UnmappedItemFilter : FSharpFunc<KeyValuePair<string, int>, bool>
    {
        public override bool Invoke(KeyValuePair<string, int> kvp) => kvp.Value == -1;

        internal static readonly UnmappedItemFilter Instance = new();
    }
}
