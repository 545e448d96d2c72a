/*
 * Carries an ExportScheduleError inside an exception, so export code can throw a typed failure and
 * exportModifiedSchedule can unwrap it from Data0 when it catches it. Equality and hashing look
 * only at the wrapped error, not at the message or stack trace.
 */
namespace Drarotro;

using System;
using System.Collections;
using Microsoft.FSharp.Core;

public static partial class XerOutput
{
    [Serializable]
    internal class ExportScheduleErrorException : Exception, IStructuralEquatable
    {
        internal ExportScheduleError error;
        /// <summary>
        /// Stores the error. The parameterless and serialization constructors leave this field
        /// null.
        /// </summary>
        internal ExportScheduleErrorException(ExportScheduleError data0)
            : base() => error = data0;
        internal ExportScheduleErrorException()
            : base()
        { }
        protected ExportScheduleErrorException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context
        )
            : base(info, context)
        { }

        internal ExportScheduleError Data0 => error;
        /// <summary>
        /// Builds the message by formatting the whole exception with the F# %A printer instead of
        /// using a base message string.
        /// </summary>
        public override string Message =>
            ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<ExportScheduleErrorException, string>, Unit, string, string, ExportScheduleErrorException>("%+A")
            ).Invoke(this);

        /// <summary>
        /// The seed 0 adds (0 &lt;&lt; 6) + (0 &gt;&gt; 2) = 0, so the hash is -1640531527 plus the
        /// wrapped error's hash under comp.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is not null)
            {
                var hash = 0;
                hash = -1640531527 + (
                    Data0.GetHashCode(comp) + ((hash << 6) + (hash >> 2))
                );
                return hash;
            }
            else
                return 0;
        }
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Two of these exceptions are equal when their wrapped errors are equal under comp; other
        /// exception types and non-exceptions are unequal.
        /// </summary>
        public bool Equals(object? obj, IEqualityComparer comp)
        {
            if (this is not null)
            {
                if (obj is Exception other)
                {
                    if (other is ExportScheduleErrorException)
                    {
                        var thisError = Data0;
                        var otherError = ((ExportScheduleErrorException)other).Data0;
                        return thisError.Equals(otherError, comp);
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return obj is null;
        }
        internal bool Equals(Exception? obj)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    if (obj is ExportScheduleErrorException)
                    {
                        return Data0.Equals(((ExportScheduleErrorException)obj).Data0);
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return obj is null;
        }
        /// <summary>
        /// A non-exception is unequal. An exception goes to the internal overload, which compares
        /// Data0 with the error's typed Equals.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is Exception exception)
            {
                return Equals(exception);
            }
            else
                return false;
        }
    }
}
