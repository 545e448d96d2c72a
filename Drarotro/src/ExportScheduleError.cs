/*
 * Models the ways a schedule export can fail as a tagged union. A base ExportScheduleError holds
 * an integer tag. Four subclasses (InputFileNotFound, InputFileOpenUnknown,
 * OutputFileCreateUnknown and Unknown) each carry an Exception, and InvalidHeaderLine is one
 * shared instance with no payload. Callers get values only through the static New factories or the
 * InvalidHeaderLine property, because every constructor is internal, and they test the case with
 * the Is properties or Tag. Equality and hashing compare tags first and then the wrapped
 * exceptions through FSharp.Core's generic comparison, while ToString and the debugger display go
 * through the F# %A printer.
 */
namespace Drarotro;

using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;

public static partial class XerOutput
{
    /// <summary>
    /// The SumType CompilationMapping attribute, together with the UnionCase and Field attributes
    /// below, lets F# reflection and the %A printer treat this class hierarchy as a union.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class ExportScheduleError : IEquatable<ExportScheduleError>, IStructuralEquatable
    {
        /// <summary>
        /// Holds a case number from 0 to 4. Every switch below dispatches on it, and the casts
        /// inside those switches rely on each subclass passing its own fixed tag to this base.
        /// </summary>
        internal readonly int _tag;

        /// <summary>
        /// Being internal stops outside code from creating a base instance with an arbitrary tag;
        /// the subclasses and the InvalidHeaderLine instance call it.
        /// </summary>
        internal ExportScheduleError(int _tag)
        {
            this._tag = _tag;
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static ExportScheduleError NewInputFileNotFound(Exception item)
        {
            return new InputFileNotFound(item);
        }

        /// <summary>
        /// Each Is property reads Tag instead of testing the runtime type, so it agrees with the
        /// switch-based equality and hashing.
        /// </summary>
        public bool IsInputFileNotFound => Tag == 0;

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static ExportScheduleError NewInputFileOpenUnknown(Exception item)
        {
            return new InputFileOpenUnknown(item);
        }

        public bool IsInputFileOpenUnknown => Tag == 1;

        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static ExportScheduleError NewOutputFileCreateUnknown(Exception item)
        {
            return new OutputFileCreateUnknown(item);
        }

        public bool IsOutputFileCreateUnknown => Tag == 2;

        /// <summary>
        /// Tag 3 has no payload, so one instance is shared, and every read of InvalidHeaderLine
        /// returns this same object.
        /// </summary>
        internal static readonly ExportScheduleError _unique_InvalidHeaderLine = new ExportScheduleError(_tag: 3);
        public static ExportScheduleError InvalidHeaderLine { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get => _unique_InvalidHeaderLine; }

        public bool IsInvalidHeaderLine => Tag == 3;

        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        public static ExportScheduleError NewUnknown(Exception item)
        {
            return new Unknown(item);
        }

        public bool IsUnknown => Tag == 4;

        public int Tag => _tag;

        /// <summary>
        /// Gives the debugger summary named by the DebuggerDisplay attributes, formatting through
        /// the F# %A printer with a format string that differs from the one ToString uses.
        /// </summary>
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<ExportScheduleError, string>, Unit, string, string, string>("%+0.8A")
            ).Invoke(this);
        }
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<ExportScheduleError, string>, Unit, string, string, ExportScheduleError>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// Mixes the tag into the hash of the wrapped exception, and comp decides how that
        /// exception is hashed. The result is -1640531527 plus the exception hash plus (tag
        /// &lt;&lt; 6) + (tag &gt;&gt; 2). That last term is 0 for tag 0, 64 for tag 1, 128 for tag
        /// 2 and 256 + 1 = 257 for tag 4, so different cases wrapping the same exception get
        /// different hashes.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is not null)
            {
                var hash = 0;
                switch (Tag)
                {
                    case 0:
                    {
                        var notFound = (InputFileNotFound)this;
                        hash = 0;
                        hash = -1640531527 + (
                            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Exception>(comp, notFound.item)
                            + ((hash << 6) + (hash >> 2))
                        );
                    }
                        return hash;

                    case 1:
                    {
                        var openUnknown = (InputFileOpenUnknown)this;
                        hash = 1;
                        hash = -1640531527 + (
                            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Exception>(comp, openUnknown.item)
                            + ((hash << 6) + (hash >> 2))
                        );
                    }
                        return hash;

                    case 2:
                    {
                        var createUnknown = (OutputFileCreateUnknown)this;
                        hash = 2;
                        hash = -1640531527 + (
                            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Exception>(comp, createUnknown.item)
                            + ((hash << 6) + (hash >> 2))
                        );
                    }
                        return hash;

                    case 4:
                    {
                        var unknown = (Unknown)this;
                        hash = 4;
                        hash = -1640531527 + (
                            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Exception>(comp, unknown.item)
                            + ((hash << 6) + (hash >> 2))
                        );
                    }
                        return hash;

                    // Tag 3, InvalidHeaderLine, has no exception to hash and lands here, so its
                    // hash is the tag itself, 3.
                    default:
                        return _tag;
                }
            }
            else
                return 0;
        }
        /// <summary>
        /// Delegates to the comparer overload with FSharp.Core's GenericEqualityComparer, so this
        /// parameterless hash follows the same tag-then-exception scheme.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Gives structural equality with a caller-chosen comparer. Anything that is not an
        /// ExportScheduleError, or that has a different tag, is unequal; for the same tag, comp
        /// compares the two wrapped exceptions.
        /// </summary>
        public bool Equals(object? obj, IEqualityComparer comp)
        {
            if (this is not null)
            {
                if (obj is ExportScheduleError other)
                {
                    // Tags are matched before any cast, which is what lets both sides be cast to
                    // the same subclass in each branch.
                    if (_tag == other._tag)
                    {
                        switch (Tag)
                        {
                            case 0:
                            {
                                var x = (InputFileNotFound)this;
                                var y = (InputFileNotFound)other;
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Exception>(
                                    comp,
                                    x.item,
                                    y.item
                                );
                            }

                            case 1:
                            {
                                var x = (InputFileOpenUnknown)this;
                                var y = (InputFileOpenUnknown)other;
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Exception>(
                                    comp,
                                    x.item,
                                    y.item
                                );
                            }

                            case 2:
                            {
                                var x = (OutputFileCreateUnknown)this;
                                var y = (OutputFileCreateUnknown)other;
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Exception>(
                                    comp,
                                    x.item,
                                    y.item
                                );
                            }

                            case 4:
                            {
                                var x = (Unknown)this;
                                var y = (Unknown)other;
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Exception>(
                                    comp,
                                    x.item,
                                    y.item
                                );
                            }

                            // Two InvalidHeaderLine values carry no data, so they count as equal
                            // once their tags match.
                            default:
                                return true;
                        }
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
        /// Gives typed equality without a comparer. The tag rules are the same as in the comparer
        /// overload, but the wrapped exceptions are compared with GenericEqualityERIntrinsic.
        /// </summary>
        public bool Equals(ExportScheduleError? obj)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    if (_tag == obj._tag)
                    {
                        switch (Tag)
                        {
                            case 0:
                            {
                                var x = (InputFileNotFound)this;
                                var y = (InputFileNotFound)obj;
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Exception>(x.item, y.item);
                            }

                            case 1:
                            {
                                var x = (InputFileOpenUnknown)this;
                                var y = (InputFileOpenUnknown)obj;
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Exception>(x.item, y.item);
                            }

                            case 2:
                            {
                                var x = (OutputFileCreateUnknown)this;
                                var y = (OutputFileCreateUnknown)obj;
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Exception>(x.item, y.item);
                            }

                            case 4:
                            {
                                var x = (Unknown)this;
                                var y = (Unknown)obj;
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Exception>(x.item, y.item);
                            }

                            default:
                                return true;
                        }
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
        /// Any object that is not an ExportScheduleError, null included, is unequal; every other
        /// object goes to the typed overload.
        /// </summary>
        public sealed override bool Equals(object? obj)
        {
            if (obj is ExportScheduleError other)
            {
                return Equals(other);
            }
            else
                return false;
        }

        /// <summary>
        /// The debugger uses this proxy for InputFileNotFound, through its DebuggerTypeProxy
        /// attribute, to show the wrapped exception as Item.
        /// </summary>
        internal class InputFileNotFoundDebugView
        {
            internal InputFileNotFound _obj;
            public InputFileNotFoundDebugView(InputFileNotFound obj)
            {
                _obj = obj;
            }
            public Exception Item => _obj.item;
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(InputFileNotFoundDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class InputFileNotFound : ExportScheduleError
        {
            /// <summary>
            /// Holds the wrapped exception, which the base class reads directly for equality and
            /// hashing and which Item exposes publicly.
            /// </summary>
            internal readonly Exception item;
            /// <summary>
            /// Being internal makes NewInputFileNotFound the way in. It fixes tag 0, which the base
            /// switches cast on.
            /// </summary>
            internal InputFileNotFound(Exception item)
                : base(_tag: 0)
            {
                this.item = item;
            }
            /// <summary>
            /// The attribute records this property as field 0 of union case 0; the other cases mark
            /// theirs the same way with their own case number.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public Exception Item => item;
        }

        internal class InputFileOpenUnknownDebugView
        {
            internal InputFileOpenUnknown _obj;
            public InputFileOpenUnknownDebugView(InputFileOpenUnknown obj)
            {
                _obj = obj;
            }
            public Exception Item => _obj.item;
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(InputFileOpenUnknownDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class InputFileOpenUnknown : ExportScheduleError
        {
            internal readonly Exception item;
            /// <summary>
            /// Fixes tag 1 for the base switches; instances come from NewInputFileOpenUnknown.
            /// </summary>
            internal InputFileOpenUnknown(Exception item)
                : base(_tag: 1)
            {
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public Exception Item => item;
        }

        internal class OutputFileCreateUnknownDebugView
        {
            internal OutputFileCreateUnknown _obj;
            public OutputFileCreateUnknownDebugView(OutputFileCreateUnknown obj)
            {
                _obj = obj;
            }
            public Exception Item => _obj.item;
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(OutputFileCreateUnknownDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class OutputFileCreateUnknown : ExportScheduleError
        {
            internal readonly Exception item;
            /// <summary>
            /// Fixes tag 2 for the base switches; instances come from NewOutputFileCreateUnknown.
            /// </summary>
            internal OutputFileCreateUnknown(Exception item)
                : base(_tag: 2)
            {
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public Exception Item => item;
        }

        internal class UnknownDebugView
        {
            internal Unknown _obj;
            public UnknownDebugView(Unknown obj)
            {
                _obj = obj;
            }
            public Exception Item => _obj.item;
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(UnknownDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Unknown : ExportScheduleError
        {
            internal readonly Exception item;
            /// <summary>
            /// Uses tag 4 and skips 3, which belongs to the payload-free InvalidHeaderLine
            /// instance.
            /// </summary>
            internal Unknown(Exception item)
                : base(_tag: 4)
            {
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            public Exception Item => item;
        }
    }
}
