/*
 * Represents a latest-allowed date as one of two cases, StartOnOrBefore or FinishOnOrBefore, each
 * wrapping one DateTime and created through the NewStartOnOrBefore and NewFinishOnOrBefore
 * factories. The Tag property maps each case to an integer. The equality and ordering members
 * compare those tags first and only then the wrapped dates, and hashing mixes a per-case seed into
 * the date's hash, so the case matters as much as the date. ToString and the debugger display go
 * through FSharp.Core's structured printf formatting, and two nested debug-view classes expose the
 * wrapped date to the debugger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using Microsoft.FSharp.Core;

namespace Drarotro
{
    /// <summary>
    /// Abstract base for the two cases; its internal constructor stops code outside this assembly
    /// from deriving further subclasses.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class LateDateConstraint : IEquatable<LateDateConstraint>, IStructuralEquatable, IComparable<LateDateConstraint>, IComparable, IStructuralComparable
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal LateDateConstraint()
        {

        }

        /// <summary>
        /// Creates the case whose Tag is 0; the date is stored exactly as given, with no validation
        /// or Kind conversion.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static LateDateConstraint NewStartOnOrBefore(DateTime item)
        {
            return new StartOnOrBefore(item);
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsStartOnOrBefore
        {
            get
            {
                return this is StartOnOrBefore;
            }
        }

        /// <summary>
        /// Creates the case whose Tag is 1; like the other factory, it stores the date unchanged.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static LateDateConstraint NewFinishOnOrBefore(DateTime item)
        {
            return new FinishOnOrBefore(item);
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsFinishOnOrBefore
        {
            get
            {
                return this is FinishOnOrBefore;
            }
        }

        /// <summary>
        /// Checks only for FinishOnOrBefore, so any other instance, StartOnOrBefore included,
        /// reports 0; comparison depends on these values.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag
        {
            get
            {
                if (this is FinishOnOrBefore)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        internal object __DebugDisplay()
        {
            // Backs the DebuggerDisplay attributes on this class and both cases, rendering the
            // value through FSharp.Core structured formatting with a different format string from
            // ToString.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LateDateConstraint, string>>(new PrintfFormat<FSharpFunc<LateDateConstraint, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            // Formats the case name and its date with FSharp.Core's structured %+A formatting.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LateDateConstraint, string>>(new PrintfFormat<FSharpFunc<LateDateConstraint, string>, Unit, string, string, LateDateConstraint>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders first by Tag, so every StartOnOrBefore sorts before every FinishOnOrBefore
        /// whatever their dates. Dates are compared with DateTime.Compare only within the same
        /// case, and that compares ticks and ignores Kind. A null argument sorts below any
        /// instance, giving 1.
        /// </summary>
        public int CompareTo(LateDateConstraint obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Equal tags mean obj is the same case as this, which is what makes the casts
                    // of obj below valid.
                    if (this.Tag == obj.Tag)
                    {
                        if (this is StartOnOrBefore)
                        {
                            return DateTime.Compare(((StartOnOrBefore)this).item, ((StartOnOrBefore)obj).item);
                        }
                        else
                        {
                            return DateTime.Compare(((FinishOnOrBefore)this).item, ((FinishOnOrBefore)obj).item);
                        }
                    }
                    // Different cases, for example a StartOnOrBefore (tag 0) against a
                    // FinishOnOrBefore (tag 1), give a negative result even when the start date is
                    // the later one.
                    return Operators.Compare(this.Tag, obj.Tag);
                }
                return 1;
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// A non-null argument of another type makes the cast throw InvalidCastException; a null
        /// argument reaches the typed overload and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((LateDateConstraint)obj);
        }

        /// <summary>
        /// Same ordering as the typed overload; comp is never consulted, so a custom comparer
        /// cannot change how dates order.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            LateDateConstraint other = (LateDateConstraint)obj;
            if (this != null)
            {
                if (other != null)
                {
                    if (this.Tag == other.Tag)
                    {
                        if (this is StartOnOrBefore)
                        {
                            return DateTime.Compare(((StartOnOrBefore)this).item, ((StartOnOrBefore)other).item);
                        }
                        else
                        {
                            return DateTime.Compare(((FinishOnOrBefore)this).item, ((FinishOnOrBefore)other).item);
                        }
                    }
                    return Operators.Compare(this.Tag, other.Tag);
                }
                return 1;
            }
            else
            {
                if (other != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Mixes a per-case seed into the date hash, so the two cases holding the same date hash
        /// differently. For StartOnOrBefore the seed 0 gives (0&lt;&lt;6)+(0&gt;&gt;2)=0, so the
        /// result is -1640531527 plus the date hash. For FinishOnOrBefore the seed 1 gives 64+0=64,
        /// which adds 64 more. Sums wrap on overflow in C#'s default unchecked context.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is StartOnOrBefore)
            {
                StartOnOrBefore startOnOrBefore = (StartOnOrBefore)this;
                int hash = 0;
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, startOnOrBefore.item) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            else if (this is FinishOnOrBefore)
            {
                FinishOnOrBefore finishOnOrBefore = (FinishOnOrBefore)this;
                int hash = 1;
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, finishOnOrBefore.item) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            // Reached only by an instance that is neither case.
            return 0;
        }

        /// <summary>
        /// Hashes with FSharp.Core's generic equality comparer as comp.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// comp is never used here. Dates are compared with DateTime ==, which compares ticks only,
        /// so two dates differing just in Kind count as equal. Any obj that is not a
        /// LateDateConstraint, null included, gives false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                LateDateConstraint other = obj as LateDateConstraint;
                if (other != null)
                {
                    // Different tags mean different cases, which are never equal even when they
                    // hold the same date.
                    if (this.Tag == other.Tag)
                    {
                        if (this is StartOnOrBefore)
                        {
                            return ((StartOnOrBefore)this).item == ((StartOnOrBefore)other).item;
                        }
                        else
                        {
                            return ((FinishOnOrBefore)this).item == ((FinishOnOrBefore)other).item;
                        }
                    }
                    return false;
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Follows the same rules as the comparer overload: a null argument gives false, and two
        /// values of the same case are equal exactly when their dates have equal ticks.
        /// </summary>
        public bool Equals(LateDateConstraint obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.Tag == obj.Tag)
                    {
                        if (this is StartOnOrBefore)
                        {
                            return ((StartOnOrBefore)this).item == ((StartOnOrBefore)obj).item;
                        }
                        else
                        {
                            return ((FinishOnOrBefore)this).item == ((FinishOnOrBefore)obj).item;
                        }
                    }
                    return false;
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Null or an object of any other type returns false before the typed overload is reached.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            LateDateConstraint other = obj as LateDateConstraint;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }

        /// <summary>
        /// The case with Tag 0. Its date field is readonly and assigned only in the constructor, so
        /// an instance never changes after creation.
        /// </summary>
        [Serializable]
        [System.Diagnostics.DebuggerTypeProxy(typeof(StartOnOrBeforeDebugView))]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class StartOnOrBefore : LateDateConstraint
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly DateTime item;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StartOnOrBefore(DateTime item)
            {
                this.item = item;
            }
            /// <summary>
            /// Read-only public access to the stored date; the field itself is hidden from the
            /// debugger in favour of this property.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public DateTime Item
            {
                get
                {
                    return item;
                }
            }
        }

        /// <summary>
        /// The case with Tag 1, holding its date in a readonly field assigned only in the
        /// constructor.
        /// </summary>
        [Serializable]
        [System.Diagnostics.DebuggerTypeProxy(typeof(FinishOnOrBeforeDebugView))]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class FinishOnOrBefore : LateDateConstraint
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly DateTime item;

            [System.Diagnostics.DebuggerNonUserCode]
            internal FinishOnOrBefore(DateTime item)
            {
                this.item = item;
            }
            /// <summary>
            /// Read-only public access to the stored date; the field itself is hidden from the
            /// debugger in favour of this property.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public DateTime Item
            {
                get
                {
                    return item;
                }
            }
        }

        /// <summary>
        /// Named by the DebuggerTypeProxy attribute on StartOnOrBefore. The debugger builds it
        /// around the instance being inspected and shows its Item in place of the raw fields.
        /// </summary>
        internal class StartOnOrBeforeDebugView
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal LateDateConstraint.StartOnOrBefore _obj;
            [System.Diagnostics.DebuggerNonUserCode]
            public StartOnOrBeforeDebugView(LateDateConstraint.StartOnOrBefore obj)
            {
                _obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public DateTime Item
            {
                get
                {
                    return _obj.item;
                }
            }
        }

        /// <summary>
        /// Named by the DebuggerTypeProxy attribute on FinishOnOrBefore. Like the other view, it
        /// shows only the wrapped date as Item.
        /// </summary>
        internal class FinishOnOrBeforeDebugView
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal LateDateConstraint.FinishOnOrBefore _obj;
            [System.Diagnostics.DebuggerNonUserCode]
            public FinishOnOrBeforeDebugView(LateDateConstraint.FinishOnOrBefore obj)
            {
                _obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public DateTime Item
            {
                get
                {
                    return _obj.item;
                }
            }
        }
    }
}
