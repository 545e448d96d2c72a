/*
 * Holds immutable chart value types whose equality is structural. GanttWbsActivityUnificationTree
 * keeps seven lookup arrays for rows, WBS nodes, fade flags and activity-row segments. Its
 * equality walks those arrays in one fixed order and stops at the first field that differs, while
 * its hashing is handed to Gantt.hashUnificationTree. ActivityColumnKind and
 * RelationshipColumnKind are tag-only unions: each case property builds a value carrying a small
 * integer tag, and every test, comparison, hash and equality check reads only that tag. Column
 * ordering therefore follows tag order, and a default-initialised value reads as the tag-0 case.
 */
using Framework;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Linq.RuntimeHelpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UtilFs.Collections;
namespace Da
{
    public static partial class Gantt
    {
        public sealed partial class GanttWbsActivityUnificationTree : IEquatable<Gantt.GanttWbsActivityUnificationTree>, IStructuralEquatable {
            /// <summary>
            /// Assigns each of the seven arguments to its own field without any checks, so a null
            /// or a size mismatch between the arrays is kept as given. Both Equals overloads
            /// compare these same seven values in this same order. A field added here must be added
            /// to both overloads, or two trees that differ only in that field would compare equal.
            /// </summary>
            public GanttWbsActivityUnificationTree(TypedIndexArray<ActivityOrWbsNode> rowDirectory, TypedIndexArray<int> wbsRowLookup, TypedIndexArray<bool> fadeWhenExpandedInfo, int[] flattenedNodeActivityBuffers, Gantt.WbsNodeStructureInfo[] wbsNodeStructure, int[] flattenedActivityRowIds, TypedIndexArray<ValueTuple<int, int>> activityRowSegments) {
                this.rowDirectory = rowDirectory;
                this.wbsRowLookup = wbsRowLookup;
                this.fadeWhenExpandedInfo = fadeWhenExpandedInfo;
                this.flattenedNodeActivityBuffers = flattenedNodeActivityBuffers;
                this.wbsNodeStructure = wbsNodeStructure;
                this.flattenedActivityRowIds = flattenedActivityRowIds;
                this.activityRowSegments = activityRowSegments;
            }

            /// <summary>
            /// Renders the tree through F# printf with the structured %+A format, which lays out
            /// the nested field values instead of printing only the type name.
            /// </summary>
            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Gantt.GanttWbsActivityUnificationTree, string>>(new PrintfFormat<FSharpFunc<Gantt.GanttWbsActivityUnificationTree, string>, Unit, string, string>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Passes the caller's comparer, this instance and null to Gantt.hashUnificationTree and
            /// returns its value. The parameterless GetHashCode also comes through here, so both
            /// hash paths share that one computation.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                if (this != null) {
                    return Gantt.hashUnificationTree(comp, this, null);
                }
                return 0;
            }

            /// <summary>
            /// Supplies FSharp.Core's GenericEqualityComparer, so hashing without a comparer and
            /// hashing with that standard comparer give the same number.
            /// </summary>
            public sealed override int GetHashCode() {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality under a caller-supplied comparer. Any object that is not a
            /// GanttWbsActivityUnificationTree, including null, gives false through the failed
            /// as-cast; otherwise the seven fields are compared pairwise with comp.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                if (this != null) {
                    Gantt.GanttWbsActivityUnificationTree other = obj as Gantt.GanttWbsActivityUnificationTree;
                    if (other != null) {
                        // Each nested check runs only if the previous field matched, so a mismatch
                        // in rowDirectory returns false without reading the later arrays. The
                        // fixed order is rowDirectory, wbsRowLookup, fadeWhenExpandedInfo,
                        // flattenedNodeActivityBuffers, wbsNodeStructure, flattenedActivityRowIds,
                        // activityRowSegments.
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TypedIndexArray<ActivityOrWbsNode>>(comp, this.rowDirectory, other.rowDirectory)) {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TypedIndexArray<int>>(comp, this.wbsRowLookup, other.wbsRowLookup)) {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TypedIndexArray<bool>>(comp, this.fadeWhenExpandedInfo, other.fadeWhenExpandedInfo)) {
                                    // FSharp.Core generic equality compares plain arrays element
                                    // by element. Two int[] buffers with the same contents but
                                    // separate identities therefore count as equal, and elements
                                    // of different arrays must line up index by index.
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<int[]>(comp, this.flattenedNodeActivityBuffers, other.flattenedNodeActivityBuffers)) {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Gantt.WbsNodeStructureInfo[]>(comp, this.wbsNodeStructure, other.wbsNodeStructure)) {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<int[]>(comp, this.flattenedActivityRowIds, other.flattenedActivityRowIds)) {
                                                // The last field decides the result directly, so
                                                // true comes back only when all seven pairs matched.
                                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TypedIndexArray<ValueTuple<int, int>>>(comp, this.activityRowSegments, other.activityRowSegments);
                                            }
                                            return false;
                                        }
                                        else {
                                            return false;
                                        }
                                    }
                                    else {
                                        return false;
                                    }
                                }
                                else {
                                    return false;
                                }
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return !(obj != null);
                }
            }

            /// <summary>
            /// Typed equality, used by Equals(object) and by generic collections. A null argument
            /// gives false, and the seven fields are compared in the same order as in the comparer
            /// overload. The comparisons go through FSharp.Core's GenericEqualityERIntrinsic rather
            /// than a passed-in comparer.
            /// </summary>
            public bool Equals(Gantt.GanttWbsActivityUnificationTree obj) {
                if (this != null) {
                    if (obj != null) {
                        // Example: two trees built from identical arrays except
                        // activityRowSegments pass the first six checks and fail only at the final
                        // comparison below.
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TypedIndexArray<ActivityOrWbsNode>>(this.rowDirectory, obj.rowDirectory)) {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TypedIndexArray<int>>(this.wbsRowLookup, obj.wbsRowLookup)) {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TypedIndexArray<bool>>(this.fadeWhenExpandedInfo, obj.fadeWhenExpandedInfo)) {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<int[]>(this.flattenedNodeActivityBuffers, obj.flattenedNodeActivityBuffers)) {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Gantt.WbsNodeStructureInfo[]>(this.wbsNodeStructure, obj.wbsNodeStructure)) {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<int[]>(this.flattenedActivityRowIds, obj.flattenedActivityRowIds)) {
                                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TypedIndexArray<ValueTuple<int, int>>>(this.activityRowSegments, obj.activityRowSegments);
                                            }
                                            return false;
                                        }
                                        else {
                                            return false;
                                        }
                                    }
                                    else {
                                        return false;
                                    }
                                }
                                else {
                                    return false;
                                }
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return !(obj != null);
                }
            }

            /// <summary>
            /// Routes any object to the typed Equals. A null or an object of another type fails the
            /// as-cast and yields false rather than an exception.
            /// </summary>
            public sealed override bool Equals(object obj) {
                Gantt.GanttWbsActivityUnificationTree other = obj as Gantt.GanttWbsActivityUnificationTree;
                if (other != null) {
                    return this.Equals(other);
                }
                return false;
            }
        }
        /// <summary>
        /// Selects one activity column, as one of twelve cases from Id (tag 0) to Navigation (tag
        /// 11). The value is a single int tag. Because this is a struct,
        /// default(ActivityColumnKind) has tag 0 and behaves exactly like Id.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Size = 1, CharSet = CharSet.Auto)]
        [RequireQualifiedAccess]
        [Struct]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public readonly struct ActivityColumnKind : IEquatable<Gantt.ActivityColumnKind>, IStructuralEquatable, IComparable<Gantt.ActivityColumnKind>, IComparable, IStructuralComparable {
            /// <summary>
            /// The case number, set once by a constructor, is the only state. The Is properties,
            /// Tag, CompareTo, GetHashCode and both Equals overloads all read this field.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            /// <summary>
            /// Each case property returns a fresh value carrying that case's tag. Values with
            /// matching tags are interchangeable: Id equals Id, and both hash to 0.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Gantt.ActivityColumnKind Id {
                [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
                get {
                    return new Gantt.ActivityColumnKind(0, false);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsId {
                get {
                    // Case tests compare against a literal tag. Renumbering a case means changing
                    // its property, its Is test and its mapping attribute together, or they will
                    // disagree.
                    return this._tag is 0;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Gantt.ActivityColumnKind Name {
                [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
                get {
                    return new Gantt.ActivityColumnKind(1, false);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsName {
                get {
                    return this._tag is 1;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Gantt.ActivityColumnKind RemDuration {
                [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
                get {
                    return new Gantt.ActivityColumnKind(2, false);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsRemDuration {
                get {
                    return this._tag is 2;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Gantt.ActivityColumnKind RemEarlyStart {
                [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
                get {
                    return new Gantt.ActivityColumnKind(3, false);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsRemEarlyStart {
                get {
                    return this._tag is 3;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Gantt.ActivityColumnKind RemEarlyFinish {
                [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
                get {
                    return new Gantt.ActivityColumnKind(4, false);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsRemEarlyFinish {
                get {
                    return this._tag is 4;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Gantt.ActivityColumnKind RemLateStart {
                // RemLateStart is built through the int-typed overload instead of the bool one.
                // The extra argument is discarded, so the value behaves like any other case's
                // value.
                [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
                get {
                    return new Gantt.ActivityColumnKind(5, 0);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsRemLateStart {
                get {
                    return this._tag is 5;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Gantt.ActivityColumnKind RemLateFinish {
                [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
                get {
                    return new Gantt.ActivityColumnKind(6, false);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsRemLateFinish {
                get {
                    return this._tag is 6;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Gantt.ActivityColumnKind TotalStartFloat {
                // From TotalStartFloat onward the three-argument overload is used. Only the first
                // argument, 7 here, is stored.
                [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
                get {
                    return new Gantt.ActivityColumnKind(7, 0, false);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsTotalStartFloat {
                get {
                    return this._tag is 7;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Gantt.ActivityColumnKind TotalFinishFloat {
                [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
                get {
                    return new Gantt.ActivityColumnKind(8, 0, false);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsTotalFinishFloat {
                get {
                    return this._tag is 8;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Gantt.ActivityColumnKind TotalFloat {
                [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
                get {
                    return new Gantt.ActivityColumnKind(9, 0, false);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsTotalFloat {
                get {
                    return this._tag is 9;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Gantt.ActivityColumnKind OnLongestPath {
                [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
                get {
                    return new Gantt.ActivityColumnKind(10, 0, false);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsOnLongestPath {
                get {
                    return this._tag is 10;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Gantt.ActivityColumnKind Navigation {
                // Navigation has the highest tag, 11, so CompareTo places it after every other
                // activity column.
                [CompilationMapping(SourceConstructFlags.UnionCase, 11)]
                get {
                    return new Gantt.ActivityColumnKind(11, 0, false);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsNavigation {
                get {
                    return this._tag is 11;
                }
            }

            /// <summary>
            /// The constructor overloads differ only in their trailing parameter types, which are
            /// never read. Every overload stores just the tag, so which overload a case uses has no
            /// effect on the resulting value.
            /// </summary>
            [DebuggerNonUserCode]
            internal ActivityColumnKind(int _tag, bool a) {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            internal ActivityColumnKind(int _tag, byte a) {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            internal ActivityColumnKind(int _tag, sbyte a) {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            internal ActivityColumnKind(int _tag, char a) {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            internal ActivityColumnKind(int _tag, short a) {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            internal ActivityColumnKind(int _tag, int a) {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            internal ActivityColumnKind(int _tag, ushort a) {
                this._tag = _tag;
            }

            /// <summary>
            /// The three-parameter overloads follow the same rule: a and b are discarded.
            /// </summary>
            [DebuggerNonUserCode]
            internal ActivityColumnKind(int _tag, uint a, bool b) {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            internal ActivityColumnKind(int _tag, uint a, byte b) {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            internal ActivityColumnKind(int _tag, uint a, sbyte b) {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            internal ActivityColumnKind(int _tag, uint a, char b) {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            internal ActivityColumnKind(int _tag, uint a, short b) {
                this._tag = _tag;
            }

            /// <summary>
            /// Exposes the raw case number, 0 to 11 for the cases defined here. It is the same
            /// number that GetHashCode returns and that CompareTo subtracts.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public int Tag {
                get {
                    return this._tag;
                }
            }

            /// <summary>
            /// Supplies the text shown by the struct's DebuggerDisplay attribute, using the %+0.8A
            /// format, while ToString uses plain %+A.
            /// </summary>
            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Gantt.ActivityColumnKind, string>>(new PrintfFormat<FSharpFunc<Gantt.ActivityColumnKind, string>, Unit, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Gantt.ActivityColumnKind, string>>(new PrintfFormat<FSharpFunc<Gantt.ActivityColumnKind, string>, Unit, string, string>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by tag difference, which sorts columns in case declaration order. Example:
            /// Name (1) against TotalFloat (9) gives 1 - 9 = -8, a negative result that puts Name
            /// first. With the defined tags 0 to 11, the result stays between -11 and 11.
            /// </summary>
            public int CompareTo(Gantt.ActivityColumnKind obj) {
                int thisTag = this._tag;
                int otherTag = obj._tag;
                if (thisTag == otherTag) {
                    return 0;
                }
                else {
                    return thisTag - otherTag;
                }
            }

            /// <summary>
            /// Unboxes the argument, so passing null or a boxed value of another type throws
            /// instead of returning a comparison result.
            /// </summary>
            public int CompareTo(object obj) {
                return this.CompareTo((Gantt.ActivityColumnKind)obj);
            }

            /// <summary>
            /// Ignores comp and repeats the tag subtraction, so it orders exactly as the typed
            /// CompareTo does. It also throws when obj is null or of another type.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) {
                Gantt.ActivityColumnKind other = (Gantt.ActivityColumnKind)obj;
                int thisTag = this._tag;
                int otherTag = other._tag;
                if (thisTag == otherTag) {
                    return 0;
                }
                else {
                    return thisTag - otherTag;
                }
            }

            /// <summary>
            /// Returns the tag itself as the hash, whatever comparer is given. TotalFloat hashes to
            /// 9, and two distinct cases never share a hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                return this._tag;
            }

            public override int GetHashCode() {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Type-tests before unboxing, so unlike CompareTo(object) a null or foreign object
            /// returns false rather than throwing. comp is never used.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                if (obj is Gantt.ActivityColumnKind) {
                    Gantt.ActivityColumnKind other = (Gantt.ActivityColumnKind)obj;
                    int thisTag = this._tag;
                    int otherTag = other._tag;
                    return thisTag == otherTag;
                }
                else {
                    return false;
                }
            }

            /// <summary>
            /// Two values are equal exactly when their tags match, since there is no other state to
            /// compare.
            /// </summary>
            public bool Equals(Gantt.ActivityColumnKind obj) {
                int thisTag = this._tag;
                int otherTag = obj._tag;
                return thisTag == otherTag;
            }

            /// <summary>
            /// Applies the same type test and then defers to the typed Equals, so boxed and unboxed
            /// comparisons always agree.
            /// </summary>
            public override bool Equals(object obj) {
                if (obj is Gantt.ActivityColumnKind) {
                    return this.Equals((Gantt.ActivityColumnKind)obj);
                }
                else {
                    return false;
                }
            }
        }
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Size = 1, CharSet = CharSet.Auto)]
        [RequireQualifiedAccess]
        [Struct]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public readonly partial struct RelationshipColumnKind : IEquatable<Gantt.RelationshipColumnKind>, IStructuralEquatable, IComparable<Gantt.RelationshipColumnKind>, IComparable, IStructuralComparable {
            /// <summary>
            /// RelationshipColumnKind selects a relationship column, RelType (0), Lag (1) or
            /// IsDriving (2), with the same tag-only design. This int is its whole state.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            /// <summary>
            /// The second constructor argument only selects an overload. RelType, Lag and IsDriving
            /// pass false, (byte)0 and (sbyte)0 respectively, and the stored tag alone identifies
            /// the case.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static RelationshipColumnKind RelType {
                [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
                get {
                    return new RelationshipColumnKind(0, false);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsRelType {
                get {
                    return this._tag is 0;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static RelationshipColumnKind Lag {
                [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
                get {
                    return new RelationshipColumnKind(1, (byte)0);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsLag {
                get {
                    return this._tag is 1;
                }
            }

            /// <summary>
            /// The case itself is named IsDriving, so its static property is IsDriving and its
            /// instance test is IsIsDriving. The static property returns a value with tag 2; the
            /// instance property asks whether this value has tag 2.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static RelationshipColumnKind IsDriving {
                [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
                get {
                    return new RelationshipColumnKind(2, (sbyte)0);
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsIsDriving {
                get {
                    return this._tag is 2;
                }
            }
        }
    }
}
