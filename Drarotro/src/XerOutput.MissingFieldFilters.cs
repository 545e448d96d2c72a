/*
 * Four serializable F# function objects, each a predicate over string-to-int pairs that is true
 * exactly when the int is -1, each exposed as one shared instance so F# code can pass it wherever
 * an FSharpFunc is expected. The four bodies are identical and differ only in their type.
 */
namespace Drarotro;

using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

public static partial class XerOutput
{
    [Serializable]
    internal sealed class MissingProjectFieldFilter : FSharpFunc<KeyValuePair<string, int>, bool>
    {
        /// <summary>
        /// The key is ignored; only a value of exactly -1 passes, so 0 or any other negative number
        /// fails.
        /// </summary>
        public override bool Invoke(KeyValuePair<string, int> kvp) => kvp.Value == -1;

        /// <summary>
        /// The class holds no state, so this one instance can serve every caller.
        /// </summary>
        internal static readonly MissingProjectFieldFilter Instance = new();
    }

    [Serializable]
    internal sealed class MissingTaskFieldFilter : FSharpFunc<KeyValuePair<string, int>, bool>
    {
        public override bool Invoke(KeyValuePair<string, int> kvp) => kvp.Value == -1;

        internal static readonly MissingTaskFieldFilter Instance = new();
    }

    [Serializable]
    internal sealed class MissingTaskPredFieldFilter : FSharpFunc<KeyValuePair<string, int>, bool>
    {
        public override bool Invoke(KeyValuePair<string, int> kvp) => kvp.Value == -1;

        internal static readonly MissingTaskPredFieldFilter Instance = new();
    }

    [Serializable]
    internal sealed class MissingOtherTableFieldFilter : FSharpFunc<KeyValuePair<string, int>, bool>
    {
        public override bool Invoke(KeyValuePair<string, int> kvp) => kvp.Value == -1;

        internal static readonly MissingOtherTableFieldFilter Instance = new();
    }
}
