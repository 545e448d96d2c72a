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

        /// <summary>The value option as an option.</summary>
        public static FSharpOption<T> toOption<T>(FSharpValueOption<T> option) =>
            option.IsSome ? FSharpOption<T>.Some(option.Item) : FSharpOption<T>.None;
    }
}
