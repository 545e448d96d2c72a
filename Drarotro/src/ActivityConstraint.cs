/*
 * Defines ActivityConstraint, a closed set of eight scheduling-constraint cases for an activity,
 * laid out in the F# discriminated-union shape that FSharp.Core recognizes through its
 * CompilationMapping attributes. Each case is identified by an integer tag held in the base class:
 * two cases carry no data and are served as shared instances, four carry a single DateTime, and
 * two carry a pair of an early-date and late-date constraint with one side optional. Callers build
 * values only through the static New* factories and the two static properties, then branch on Tag
 * or the Is* properties and cast to the nested case class to read Item. Ordering, equality and
 * hashing all hand off to ActivityConstraintModule functions once the null cases have been settled
 * here, while ToString and the debugger view go through F# %A formatting.
 */
namespace Drarotro
{
    using Microsoft.FSharp.Core;
    using static Microsoft.FSharp.Core.LanguagePrimitives;
    using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Vectorization;
    
    /// <summary>
    /// Base of every case. The constructor is internal, so outside this assembly values come only
    /// from the factories and static properties below. The case classes derive from it and the tag
    /// they pass to the base constructor is what every Is* check reads. GetHashCode and
    /// Equals(object) are sealed, so the case classes cannot replace the shared equality logic.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class ActivityConstraint : IEquatable<ActivityConstraint>, IComparable<ActivityConstraint>, IComparable, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// The no-data case with tag 0. Every read returns the same static instance, so two
        /// AsSoonAsPossible values are always the same reference.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static ActivityConstraint AsSoonAsPossible
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            get
            {
                return _unique_AsSoonAsPossible;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAsSoonAsPossible
        {
            [DebuggerNonUserCode]
            get
            {
                // Each Is* property only compares the stored tag with its case number (0 to 7), so
                // it is a cheap integer test that needs no type check or cast.
                return (Tag) == (0);
            }
        }

        /// <summary>
        /// Wraps the date in a new StartOn (tag 1). The DateTime is stored exactly as given;
        /// nothing here checks its range or Kind.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static ActivityConstraint NewStartOn(DateTime item)
        {
            return new StartOn(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsStartOn
        {
            [DebuggerNonUserCode]
            get
            {
                return (Tag) == (1);
            }
        }

        /// <summary>
        /// Builds a FinishOn case (tag 2) around the given date, with no validation.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static ActivityConstraint NewFinishOn(DateTime item)
        {
            return new FinishOn(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFinishOn
        {
            [DebuggerNonUserCode]
            get
            {
                return (Tag) == (2);
            }
        }

        /// <summary>
        /// Builds a MandatoryStart case (tag 3). It has the same shape as StartOn, so only the tag
        /// tells the two apart.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        public static ActivityConstraint NewMandatoryStart(DateTime item)
        {
            return new MandatoryStart(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsMandatoryStart
        {
            [DebuggerNonUserCode]
            get
            {
                return (Tag) == (3);
            }
        }

        /// <summary>
        /// Builds a MandatoryFinish case (tag 4). It has the same shape as FinishOn and differs
        /// only in its tag.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        public static ActivityConstraint NewMandatoryFinish(DateTime item)
        {
            return new MandatoryFinish(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsMandatoryFinish
        {
            [DebuggerNonUserCode]
            get
            {
                return (Tag) == (4);
            }
        }

        /// <summary>
        /// Builds an EarlyDate case (tag 5) from a pair whose first part is required and whose
        /// second part, a LateDateConstraint, is a value option that may be ValueNone.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        public static ActivityConstraint NewEarlyDate(ValueTuple<EarlyDateConstraint, FSharpValueOption<LateDateConstraint>> item)
        {
            return new EarlyDate(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsEarlyDate
        {
            [DebuggerNonUserCode]
            get
            {
                return (Tag) == (5);
            }
        }

        /// <summary>
        /// Builds a LateDate case (tag 6), the mirror of EarlyDate: the late-date part is required
        /// and the early-date part is the optional one.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
        public static ActivityConstraint NewLateDate(ValueTuple<LateDateConstraint, FSharpValueOption<EarlyDateConstraint>> item)
        {
            return new LateDate(item);
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsLateDate
        {
            [DebuggerNonUserCode]
            get
            {
                return (Tag) == (6);
            }
        }
        
        /// <summary>
        /// The second no-data case, with tag 7. Like AsSoonAsPossible it always returns one shared
        /// instance.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static ActivityConstraint AsLateAsPossible
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
            get
            {
                return _unique_AsLateAsPossible;
            }
        }
        
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAsLateAsPossible
        {
            [DebuggerNonUserCode]
            get
            {
                return (Tag) == (7);
            }
        }

        /// <summary>
        /// Case number from 0 to 7, fixed at construction. A switch on Tag followed by a cast to
        /// the matching nested class is how callers reach a case's Item.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }
        
        /// <summary>
        /// Backs the DebuggerDisplay attribute; the nq option makes the debugger show the returned
        /// text without surrounding quotes. It formats with a different %A specifier from ToString.
        /// </summary>
        [DebuggerNonUserCode, System.Runtime.CompilerServices.SpecialName]
        internal object __DebugDisplay()
        {
            return PrintFormatToString(new PrintfFormat<FSharpFunc<ActivityConstraint, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Produces F#-style structured text through PrintFormatToString with the %+A format, so
        /// case names and payloads appear in the output.
        /// </summary>
        public override string ToString()
        {
            return PrintFormatToString(new PrintfFormat<FSharpFunc<ActivityConstraint, string>, Unit, string, string, ActivityConstraint>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Null settles the result before any delegation: a null argument makes this instance
        /// greater (1), so null sorts first. Two non-null values are passed to
        /// ActivityConstraintModule.compare, with null as the last argument.
        /// </summary>
        public int CompareTo(ActivityConstraint obj)
        {
            return (this == (null)) ? ((obj == null) ? (0) : (-1)) : ((obj == null) ? (1) : (ActivityConstraintModule.compare(this, obj, null)));
        }

        /// <summary>
        /// The argument is cast directly, so passing an object of any other type throws
        /// InvalidCastException rather than returning a result.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((ActivityConstraint)obj);
        }

        /// <summary>
        /// Structural comparison. It applies the same null rules as CompareTo, casting obj on each
        /// use, then passes the supplied comparer to ActivityConstraintModule.compare_with so that
        /// nested values can be compared with it.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            return (this == (null)) ? (((ActivityConstraint)obj == null) ? (0) : (-1)) : (((ActivityConstraint)obj == null) ? (1) : (ActivityConstraintModule.compare_with(comp, this, (ActivityConstraint)obj, null)));
        }

        /// <summary>
        /// Structural hash computed by ActivityConstraintModule.hash_with with the given comparer.
        /// The null branch returns 0.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            return (this == (null))?(0):(ActivityConstraintModule.hash_with(comp, this, null));
        }

        /// <summary>
        /// Uses FSharp.Core's GenericEqualityComparer, so the plain hash and the structural hash
        /// agree whenever the same comparer is used, keeping Equals and GetHashCode consistent for
        /// dictionaries.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(GenericEqualityComparer);
        }

        /// <summary>
        /// Returns false for any object that is not an ActivityConstraint. Otherwise equality is
        /// decided by ActivityConstraintModule.equals_with using the supplied comparer.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            return (this == (null))? (obj == null) : ((obj is ActivityConstraint)?(ActivityConstraintModule.equals_with(this, (ActivityConstraint)obj, comp, null)):(false));
        }

        /// <summary>
        /// Typed equality, delegated to ActivityConstraintModule.equals. Because the no-data cases
        /// are singletons, reference identity already holds for them, but payload cases still need
        /// this value comparison.
        /// </summary>
        public bool Equals(ActivityConstraint obj)
        {
            return (this == (null))? (obj == null) : (ActivityConstraintModule.equals(this, obj, null));
        }

        /// <summary>
        /// Accepts only ActivityConstraint instances and routes them to the typed Equals, so every
        /// equality path ends in ActivityConstraintModule.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return (obj is ActivityConstraint)?(Equals((ActivityConstraint)obj)):(false);
        }

        /// <summary>
        /// Case with tag 1. The payload is exposed read-only through Item, and the debugger shows
        /// it through StartOnDebugProxy instead of the hidden field.
        /// </summary>
        [Serializable]
        [SpecialName, DebuggerTypeProxy(typeof(StartOnDebugProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class StartOn : ActivityConstraint
        {
            /// <summary>
            /// Readonly, so a case value cannot change after construction. The hash and equality
            /// results depend on it staying fixed.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly DateTime item;

            /// <summary>
            /// Passing 1 to the base constructor is what makes IsStartOn true. Each case class
            /// passes its own fixed number in the same way.
            /// </summary>
            [DebuggerNonUserCode]
            internal StartOn(DateTime item)
                : base(1)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public DateTime Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }

        [Serializable]
        [SpecialName, DebuggerTypeProxy(typeof(FinishOnDebugProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class FinishOn : ActivityConstraint
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly DateTime item;

            [DebuggerNonUserCode]
            internal FinishOn(DateTime item)
                : base(2)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public DateTime Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }

        [Serializable]
        [SpecialName, DebuggerTypeProxy(typeof(MandatoryStartDebugProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class MandatoryStart : ActivityConstraint
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly DateTime item;

            [DebuggerNonUserCode]
            internal MandatoryStart(DateTime item)
                : base(3)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public DateTime Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }

        [Serializable]
        [SpecialName, DebuggerTypeProxy(typeof(MandatoryFinishDebugProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class MandatoryFinish : ActivityConstraint
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly DateTime item;

            [DebuggerNonUserCode]
            internal MandatoryFinish(DateTime item)
                : base(4)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public DateTime Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }

        [Serializable]
        [SpecialName, DebuggerTypeProxy(typeof(EarlyDateDebugProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class EarlyDate : ActivityConstraint
        {
            /// <summary>
            /// Holds the required early-date part in Item1 and the optional late-date part in
            /// Item2. ValueTuple is a struct, so the pair is stored inline in this object.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly ValueTuple<EarlyDateConstraint, FSharpValueOption<LateDateConstraint>> item;

            [DebuggerNonUserCode]
            internal EarlyDate(
                ValueTuple<EarlyDateConstraint, FSharpValueOption<LateDateConstraint>> item
            )
                : base(5)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public ValueTuple<EarlyDateConstraint, FSharpValueOption<LateDateConstraint>> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }

        [Serializable]
        [SpecialName, DebuggerTypeProxy(typeof(LateDateDebugProxy)), DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class LateDate : ActivityConstraint
        {
            /// <summary>
            /// Field order is the reverse of EarlyDate: Item1 is the required LateDateConstraint
            /// and Item2 is the optional EarlyDateConstraint.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly ValueTuple<LateDateConstraint, FSharpValueOption<EarlyDateConstraint>> item;

            [DebuggerNonUserCode]
            internal LateDate(
                ValueTuple<LateDateConstraint, FSharpValueOption<EarlyDateConstraint>> item
            )
                : base(6)
            {
                this.item = item;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            [DebuggerNonUserCode]
            public ValueTuple<LateDateConstraint, FSharpValueOption<EarlyDateConstraint>> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return item;
                }
            }
        }
        
        /// <summary>
        /// Set once by the internal constructor. Every Is* property and Tag read this field.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Created when the type is initialised and returned by every AsSoonAsPossible read, so the
        /// no-data case is never allocated again.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal static readonly ActivityConstraint _unique_AsSoonAsPossible = new ActivityConstraint(0);

        /// <summary>
        /// Shared instance for tag 7, returned by every AsLateAsPossible read.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal static readonly ActivityConstraint _unique_AsLateAsPossible = new ActivityConstraint(7);

        /// <summary>
        /// Internal, so only the factories, the singletons and the nested case classes can choose a
        /// tag. The tag is not range-checked here.
        /// </summary>
        [DebuggerNonUserCode]
        internal ActivityConstraint(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Debugger view of StartOn. The debugger builds it from the instance and lists its public
        /// Item property, while the real field stays hidden through DebuggerBrowsable Never.
        /// </summary>
        [SpecialName]
        internal class StartOnDebugProxy
        {    
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal StartOn _obj;

            [DebuggerNonUserCode]
            public StartOnDebugProxy(StartOn obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public DateTime Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }
        
        [SpecialName]
        internal class FinishOnDebugProxy
        {
            
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal FinishOn _obj;

            [DebuggerNonUserCode]
            public FinishOnDebugProxy(FinishOn obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public DateTime Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }
        
        [SpecialName]
        internal class MandatoryStartDebugProxy
        {      
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal MandatoryStart _obj;

            [DebuggerNonUserCode]
            public MandatoryStartDebugProxy(MandatoryStart obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public DateTime Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }
        
        [SpecialName]
        internal class MandatoryFinishDebugProxy
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal MandatoryFinish _obj;

            [DebuggerNonUserCode]
            public MandatoryFinishDebugProxy(MandatoryFinish obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public DateTime Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }
        
        /// <summary>
        /// Debugger view of EarlyDate that exposes the whole (early, optional late) pair as one
        /// Item.
        /// </summary>
        [SpecialName]
        internal class EarlyDateDebugProxy
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal EarlyDate _obj;

            [DebuggerNonUserCode]
            public EarlyDateDebugProxy(EarlyDate obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public ValueTuple<EarlyDateConstraint, FSharpValueOption<LateDateConstraint>> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }
        
        /// <summary>
        /// Debugger view of LateDate. Like the other proxies, it reads the internal item field
        /// directly and keeps no state of its own beyond _obj.
        /// </summary>
        [SpecialName]
        internal class LateDateDebugProxy
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal LateDate _obj;

            [DebuggerNonUserCode]
            public LateDateDebugProxy(LateDate obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            [DebuggerNonUserCode]
            public ValueTuple<LateDateConstraint, FSharpValueOption<EarlyDateConstraint>> Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj.item;
                }
            }
        }
    }
}
