/*
 * UtilFs.ValueOption: helpers over FSharpValueOption that Da calls.
 */
using Microsoft.FSharp.Core;

namespace UtilFs
{
    public static class ValueOption
    {
        /// <summary>The option's value, or defaultValue when it has none.</summary>
        public static T getOrElse<T>(T defaultValue, FSharpValueOption<T> option) =>
            option.IsSome ? option.Item : defaultValue;
    }
}
