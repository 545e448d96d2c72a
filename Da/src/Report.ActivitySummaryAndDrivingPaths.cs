/*
 * Defines immutable report records for activity summaries and driving paths, each with value-based
 * equality, hashing, ordering where declared, and "%+A" text output. The cheapest fields are
 * compared inline, and the remaining fields go to helper functions on Report, so equality,
 * ordering and hashing depend on those helpers too. DrivingPathInfo holds an ordered
 * DrivingPathActInfo array, and PeriodSummaryDrivingPathsInfo holds a jagged array of
 * ActivityLabel fragments. The parameterless GetHashCode overloads pass FSharp's
 * GenericEqualityComparer into the comparer-taking versions. The Equals(object) overloads shown
 * check the type and then call the typed Equals, so both entry points follow one set of rules.
 */
using System;
using PathFragment = Da.Report.ActivityLabel<string, string>;

namespace Da
{
    public static partial class Report
    {
        public sealed partial class ActivitySummary : global::System.IEquatable<ActivitySummary>, global::System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// FSharp's CompilationMapping attribute marks this as record field 6, its position in
            /// declared field order. The indices on these properties run 6 to 11 and match the last
            /// six constructor parameters in order.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
            public double emptyWorkDays
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    // Read-only: the value is fixed by the constructor, and the type has no setter
                    // or mutator.
                    return this._emptyWorkDays;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
            public bool isComplete
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._isComplete;
                }
            }

            /// <summary>
            /// Progress figures for the activity, stored as the reference passed to the
            /// constructor.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
            public global::Da.TimelineAggregation.ActivityProgressStats stats
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._stats;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
            public Da.Shared.ActivityTimelineData timelineData
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._timelineData;
                }
            }

            /// <summary>
            /// A struct option: ValueNone when no value was given, otherwise ValueSome with the
            /// string.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
            public global::Microsoft.FSharp.Core.FSharpValueOption<string> nearCriticalThreshold
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._nearCriticalThreshold;
                }
            }

            /// <summary>
            /// Report view model, stored as the given reference. Equality and hashing of the
            /// summary go through helper functions for the fields after the remaining-start
            /// duration, so whether this field takes part depends on those helpers.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
            public global::Da.Report.ReportDataVM vm
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._vm;
                }
            }

            /// <summary>
            /// Takes all twelve fields in record order and copies each into its backing field
            /// without checks. Null strings, NaN durations and null references are stored as given.
            /// </summary>
            public ActivitySummary(int id, string code, string name, double remDurationStartWorkDays, double remDurationFinishWorkDays, double totalAvailableWorkDays, double emptyWorkDays, bool isComplete, Da.TimelineAggregation.ActivityProgressStats stats, Da.Shared.ActivityTimelineData timelineData, global::Microsoft.FSharp.Core.FSharpValueOption<string> nearCriticalThreshold, Da.Report.ReportDataVM vm)
            {
                this._id = id;
                this._code = code;
                this._name = name;
                this._remDurationStartWorkDays = remDurationStartWorkDays;
                this._remDurationFinishWorkDays = remDurationFinishWorkDays;
                this._totalAvailableWorkDays = totalAvailableWorkDays;
                this._emptyWorkDays = emptyWorkDays;
                this._isComplete = isComplete;
                this._stats = stats;
                this._timelineData = timelineData;
                this._nearCriticalThreshold = nearCriticalThreshold;
                this._vm = vm;
            }

            public override string ToString()
            {
                // "%+A" formats the whole record structurally with field names, recursing into
                // nested values such as stats, timelineData and vm, so the text can be long for
                // large view models.
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<ActivitySummary, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<ActivitySummary, string>, Microsoft.FSharp.Core.Unit, string, string, ActivitySummary>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Comparer-aware hash used by structural collections. All field hashing is done by
            /// hashActivitySummary, which must agree with both Equals overloads for hashed lookups
            /// to work.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this == null)
                    return 0;
                return global::Da.Report.hashActivitySummary(comp, this, null);
            }

            public sealed override int GetHashCode()
            {
                // GenericEqualityComparer gives FSharp's default structural hashing, so plain .NET
                // dictionaries and sets see the same hash as FSharp structural code.
                return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality under a caller-supplied comparer. Any object that is not an
            /// ActivitySummary gives false.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this == null)
                    return obj == null;
                if (obj is ActivitySummary)
                {
                    ActivitySummary that = (ActivitySummary)obj;
                    // Nested conditionals: id first, then code, then name, with ordinal null-safe
                    // string comparison. The first mismatch yields false, so the later fields are
                    // not read.
                    if (this._id == that._id ? string.Equals(this._code, that._code) ? string.Equals(this._name, that._name) : false : false)
                    {
                        // Plain == is used here, so two NaN remDurationStartWorkDays values
                        // compare unequal on this path, unlike the typed Equals below. Fields from
                        // the remaining-finish duration onward are compared by
                        // activitySummariesEqualFromRemFinish using comp.
                        if (this._remDurationStartWorkDays == that._remDurationStartWorkDays)
                            return global::Da.Report.activitySummariesEqualFromRemFinish(this, that, comp, null);
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }

            /// <summary>
            /// Typed equality used by IEquatable and by Equals(object). A null argument gives
            /// false.
            /// </summary>
            public bool Equals(ActivitySummary obj)
            {
                if (this == null)
                    return obj == null;
                if (obj != null)
                {
                    ActivitySummary that = obj;
                    // Same identity check as above: id, code and name must all match before any
                    // duration is read.
                    if (this._id == that._id ? string.Equals(this._code, that._code) ? string.Equals(this._name, that._name) : false : false)
                    {
                        double x = this._remDurationStartWorkDays;
                        double y = that._remDurationStartWorkDays;
                        bool startEqual;
                        // Doubles are treated as equal when == holds or when both are NaN. For
                        // example, NaN vs NaN gives x == y false, x != x true and !(y == y) true,
                        // so startEqual is true. 1.5 vs NaN gives x != x false, so the values are
                        // unequal.
                        if (x == y)
                            startEqual = true;
                        else
                            startEqual = x != x && !(y == y);
                        if (startEqual == true)
                        {
                            // The finish duration reuses x and y with the same NaN-tolerant rule,
                            // so a NaN finish on both sides still counts as equal.
                            x = this._remDurationFinishWorkDays;
                            y = that._remDurationFinishWorkDays;
                            bool finishEqual;
                            if (x == y)
                                finishEqual = true;
                            else
                                finishEqual = x != x && !(y == y);
                            // Fields from totalAvailableWorkDays onward are compared by
                            // activitySummariesEqualFromAvailable, which takes no comparer.
                            if (finishEqual == true)
                                return global::Da.Report.activitySummariesEqualFromAvailable(this, that, null);
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }

            /// <summary>
            /// The as-cast yields null for null or for any other type, and both give false without
            /// throwing.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                ActivitySummary that = (obj as ActivitySummary);
                if (that != null)
                    return this.Equals(that);
                return false;
            }
        }

        /// <summary>
        /// Value-type record for one activity on a driving path. act is an integer activity
        /// reference, and the two flags mark whether it was added or will be removed.
        /// default(DrivingPathActInfo) has act 0 and both flags false. Equality, ordering and
        /// hashing use all three fields, so it sorts and hashes consistently.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.StructAttribute]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public readonly struct DrivingPathActInfo : global::System.IEquatable<DrivingPathActInfo>, global::System.Collections.IStructuralEquatable, global::System.IComparable<DrivingPathActInfo>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Backing field for act. It is the first ordering key in CompareTo and the last value
            /// folded into the hash.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int _act;

            /// <summary>
            /// Backing field for wasAdded, the second ordering key.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly bool _wasAdded;

            /// <summary>
            /// Backing field for willBeRemoved, the final tie-breaker in CompareTo and the first
            /// value folded into the hash.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly bool _willBeRemoved;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public int act
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._act;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public bool wasAdded
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._wasAdded;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public bool willBeRemoved
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._willBeRemoved;
                }
            }

            /// <summary>
            /// Stores the three values as given. A readonly struct cannot change them afterward.
            /// </summary>
            public DrivingPathActInfo(int act, bool wasAdded, bool willBeRemoved)
            {
                this._act = act;
                this._wasAdded = wasAdded;
                this._willBeRemoved = willBeRemoved;
            }

            public override string ToString()
            {
                // Formats the struct with field names through FSharp's "%+A" printer.
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<DrivingPathActInfo, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<DrivingPathActInfo, string>, Microsoft.FSharp.Core.Unit, string, string, DrivingPathActInfo>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by act, then wasAdded, then willBeRemoved, returning only -1, 0 or 1.
            /// </summary>
            public int CompareTo(DrivingPathActInfo obj)
            {
                int r;
                int left = this._act;
                int right = obj._act;
                // Computing the sign from two comparisons avoids the overflow that left - right
                // could hit near int limits. For example, act 3 vs 5 gives 0 - 1 = -1, and
                // int.MaxValue vs -1 gives 1 - 0 = 1.
                r = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                if (r != 0)
                    return r;
                bool leftFlag = this._wasAdded;
                bool rightFlag = obj._wasAdded;
                // Booleans map to 0 and 1, so false sorts before true. For example, wasAdded false
                // vs true gives 0 - 1 = -1.
                r = (leftFlag ? 1 : 0) - (rightFlag ? 1 : 0);
                if (r != 0)
                    return r;
                else
                {
                    // Reached only when act and wasAdded are both equal, so willBeRemoved decides
                    // only among otherwise identical entries.
                    leftFlag = this._willBeRemoved;
                    rightFlag = obj._willBeRemoved;
                    return (leftFlag ? 1 : 0) - (rightFlag ? 1 : 0);
                }
            }

            public int CompareTo(object obj)
            {
                // Unboxes the argument. null throws NullReferenceException, and a different type
                // throws InvalidCastException, rather than either returning a result.
                return this.CompareTo((DrivingPathActInfo)obj);
            }

            /// <summary>
            /// Structural comparison entry point. It orders exactly as the typed CompareTo, field
            /// by field, and the same unboxing exceptions apply.
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp)
            {
                DrivingPathActInfo that = (DrivingPathActInfo)obj;
                int r;
                int left = this._act;
                int right = that._act;
                // Same overflow-free sign computation as in the typed CompareTo.
                r = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                if (r != 0)
                    return r;
                bool leftFlag = this._wasAdded;
                bool rightFlag = that._wasAdded;
                r = (leftFlag ? 1 : 0) - (rightFlag ? 1 : 0);
                if (r != 0)
                    return r;
                else
                {
                    leftFlag = this._willBeRemoved;
                    rightFlag = that._willBeRemoved;
                    return (leftFlag ? 1 : 0) - (rightFlag ? 1 : 0);
                }
            }

            /// <summary>
            /// Folds the fields in reverse declaration order into h. Each step adds a fixed
            /// constant, the field value, and h shifted left 6 and right 2, so every earlier field
            /// affects the later steps. Booleans count as 0 or 1.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                int h = 0;
                h = -1640531527 + ((this._willBeRemoved ? 1 : 0) + ((h << 6) + (h >> 2)));
                h = -1640531527 + ((this._wasAdded ? 1 : 0) + ((h << 6) + (h >> 2)));
                // act is folded last, so it passes through only one mixing step.
                h = -1640531527 + (this._act + ((h << 6) + (h >> 2)));
                return h;
            }

            public override int GetHashCode()
            {
                // Uses FSharp's default comparer, though the comparer-taking overload reads only
                // the three primitive fields.
                return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// A boxed value of another type, or null, gives false. Otherwise all three fields must
            /// match.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                if (obj is DrivingPathActInfo)
                {
                    DrivingPathActInfo that = ((DrivingPathActInfo)obj);
                    bool sameAct = this._act == that._act;
                    if (sameAct == true)
                    {
                        bool sameAdded = this._wasAdded == that._wasAdded;
                        if (sameAdded == true)
                            return this._willBeRemoved == that._willBeRemoved;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }

            /// <summary>
            /// Field-by-field equality with short-circuit: act, then wasAdded, then willBeRemoved.
            /// </summary>
            public bool Equals(DrivingPathActInfo obj)
            {
                bool sameAct = this._act == obj._act;
                if (sameAct == true)
                {
                    bool sameAdded = this._wasAdded == obj._wasAdded;
                    if (sameAdded == true)
                        return this._willBeRemoved == obj._willBeRemoved;
                    else
                        return false;
                }
                else
                    return false;
            }

            /// <summary>
            /// Unboxes only after the type test, so null or another type returns false instead of
            /// throwing.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is DrivingPathActInfo)
                    return this.Equals((DrivingPathActInfo)obj);
                else
                    return false;
            }
        }

        /// <summary>
        /// Reference-type record for one driving path: an id, start and finish dates, optional
        /// start and finish indexes, integer start and finish instants, a naming flag, the ordered
        /// activity entries, and a flag for order change. Ordering starts with the id, and equality
        /// and hashing go through Report helpers after the first fields.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed class DrivingPathInfo : global::System.IEquatable<DrivingPathInfo>, global::System.Collections.IStructuralEquatable, global::System.IComparable<DrivingPathInfo>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// The first ordering key, compared ordinally, and the first field checked in the
            /// comparer-aware Equals.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string _id;

            /// <summary>
            /// Compared with DateTime.Equals in the comparer-aware Equals, which compares ticks
            /// only and ignores DateTimeKind.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly DateTime _start;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly DateTime _finish;

            /// <summary>
            /// ValueNone when no start index was supplied. Both index fields are struct options, so
            /// storing them does not allocate.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly global::Microsoft.FSharp.Core.FSharpValueOption<int> _startIdx;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly global::Microsoft.FSharp.Core.FSharpValueOption<int> _finishIdx;

            /// <summary>
            /// Plain ints, unlike the optional indexes above, so every path carries a start and a
            /// finish instant.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int _startInstant;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int _finishInstant;

            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly bool _useBeforeNames;

            /// <summary>
            /// The constructor stores the caller's array reference, so the array is shared with
            /// whoever built the record.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Da.Report.DrivingPathActInfo[] _acts;

            /// <summary>
            /// Stored as passed to the constructor.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly bool _orderDiffersFromPrevious;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public string id
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._id;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public DateTime start
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._start;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public DateTime finish
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._finish;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public global::Microsoft.FSharp.Core.FSharpValueOption<int> startIdx
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._startIdx;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
            public global::Microsoft.FSharp.Core.FSharpValueOption<int> finishIdx
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._finishIdx;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
            public int startInstant
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._startInstant;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
            public int finishInstant
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._finishInstant;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
            public bool useBeforeNames
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._useBeforeNames;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
            public Da.Report.DrivingPathActInfo[] acts
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._acts;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
            public bool orderDiffersFromPrevious
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._orderDiffersFromPrevious;
                }
            }

            /// <summary>
            /// Assigns all ten fields in declared order without validation. Null id or acts are
            /// kept as given.
            /// </summary>
            public DrivingPathInfo(string id, DateTime start, DateTime finish, global::Microsoft.FSharp.Core.FSharpValueOption<int> startIdx, global::Microsoft.FSharp.Core.FSharpValueOption<int> finishIdx, int startInstant, int finishInstant, bool useBeforeNames, Da.Report.DrivingPathActInfo[] acts, bool orderDiffersFromPrevious)
            {
                this._id = id;
                this._start = start;
                this._finish = finish;
                this._startIdx = startIdx;
                this._finishIdx = finishIdx;
                this._startInstant = startInstant;
                this._finishInstant = finishInstant;
                this._useBeforeNames = useBeforeNames;
                this._acts = acts;
                this._orderDiffersFromPrevious = orderDiffersFromPrevious;
            }

            public override string ToString()
            {
                // Prints every field with its name through FSharp's "%+A", including each element
                // of acts.
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<DrivingPathInfo, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<DrivingPathInfo, string>, Microsoft.FSharp.Core.Unit, string, string, DrivingPathInfo>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Non-null instances sort after null, and two nulls compare equal. Otherwise paths
            /// order by id first, and compareDrivingPathsAfterId breaks ties using the remaining
            /// fields.
            /// </summary>
            public int CompareTo(DrivingPathInfo obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int r;
                        // Ordinal comparison of UTF-16 code units, so "B" sorts before "a". Only
                        // the sign of the result matters, since CompareOrdinal may return any
                        // magnitude. A null id sorts before any non-null id.
                        r = global::System.String.CompareOrdinal(this._id, (obj._id));
                        if (r != 0)
                            return r;
                        return global::Da.Report.compareDrivingPathsAfterId(this, obj, null);
                    }
                    else
                        return 1;
                }
                else if (obj != null)
                    return -1;
                else
                    return 0;
            }

            /// <summary>
            /// Casts the argument. A non-DrivingPathInfo object throws InvalidCastException, while
            /// null passes through and then sorts before this instance.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((DrivingPathInfo)obj);
            }

            public int CompareTo(object obj, global::System.Collections.IComparer comp)
            {
                // A reference cast: null stays null and is handled below, and another type throws
                // InvalidCastException.
                var that = (DrivingPathInfo)obj;
                if (this != null)
                {
                    if (that != null)
                    {
                        int r;
                        r = global::System.String.CompareOrdinal(this._id, (that._id));
                        if (r != 0)
                            return r;
                        // Same order as the typed CompareTo, but the fields after id are compared
                        // through compareDrivingPathsAfterIdWith using the supplied comparer.
                        return global::Da.Report.compareDrivingPathsAfterIdWith(comp, this, that, null);
                    }
                    else
                        return 1;
                }
                else if (that != null)
                    return -1;
                else
                    return 0;
            }

            /// <summary>
            /// The hash is built entirely by hashDrivingPath, which must agree with both equality
            /// paths for dictionary lookups to work.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this == null)
                    return 0;
                return global::Da.Report.hashDrivingPath(comp, this, null);
            }

            public sealed override int GetHashCode()
            {
                // FSharp's GenericEqualityComparer is the default, matching how FSharp code hashes
                // these records.
                return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Cheap checks come first: ordinal id equality, then start ticks.
            /// drivingPathsEqualFromFinish runs only when both hold, because &amp;&amp;
            /// short-circuits.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this == null)
                    return obj == null;
                if (obj is DrivingPathInfo)
                {
                    DrivingPathInfo that = (DrivingPathInfo)obj;
                    // For example, two paths with the same id whose starts differ only in
                    // DateTimeKind pass this step, since DateTime.Equals compares ticks.
                    return global::System.String.Equals(this._id, that._id) && global::System.DateTime.Equals(this._start, that._start) && global::Da.Report.drivingPathsEqualFromFinish(this, that, comp, null);
                }
                else
                    return false;
            }

            /// <summary>
            /// Typed equality. Every field comparison is handed to drivingPathsEqual, which takes
            /// no comparer, and a null argument gives false.
            /// </summary>
            public bool Equals(DrivingPathInfo obj)
            {
                if (this != null)
                {
                    if (obj != null)
                        return global::Da.Report.drivingPathsEqual(this, obj, null);
                    else
                        return false;
                }
                else
                    return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                // Anything that is not a DrivingPathInfo becomes null through as, and the method
                // then returns false without throwing.
                DrivingPathInfo that = (obj as DrivingPathInfo);
                if (that != null)
                    return this.Equals(that);
                return false;
            }
        }

        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        public sealed partial class PeriodSummaryDrivingPathsInfo : global::System.IEquatable<PeriodSummaryDrivingPathsInfo>, global::System.Collections.IStructuralEquatable, global::System.IComparable<PeriodSummaryDrivingPathsInfo>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Record summarising the driving paths of a period: a naming flag, a primary-fragment
            /// count, a jagged array of path fragments and a count of other paths. Comparison,
            /// equality and hashing shown here all visit these four fields, and the array is
            /// compared by content.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly bool _useBeforeNames;

            /// <summary>
            /// Stored as given. Nothing here checks it against the length of pathFragments.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int _numPrimaryPathFragments;

            /// <summary>
            /// A jagged array: each inner array is a sequence of ActivityLabel&lt;string,
            /// string&gt; fragments. The constructor keeps the caller's reference, so the array is
            /// shared.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly PathFragment[][] _pathFragments;

            /// <summary>
            /// The last ordering key and the first value folded into the hash.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int _numOtherPaths;

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
            public bool useBeforeNames
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._useBeforeNames;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            public int numPrimaryPathFragments
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._numPrimaryPathFragments;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
            public PathFragment[][] pathFragments
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._pathFragments;
                }
            }

            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
            public int numOtherPaths
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return this._numOtherPaths;
                }
            }

            /// <summary>
            /// Copies the four values in record order without checks. A null pathFragments is kept
            /// as given.
            /// </summary>
            public PeriodSummaryDrivingPathsInfo(bool useBeforeNames, int numPrimaryPathFragments, PathFragment[][] pathFragments, int numOtherPaths)
            {
                this._useBeforeNames = useBeforeNames;
                this._numPrimaryPathFragments = numPrimaryPathFragments;
                this._pathFragments = pathFragments;
                this._numOtherPaths = numOtherPaths;
            }

            public override string ToString()
            {
                // Formats through FSharp's "%+A", which prints each fragment of each inner array.
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<PeriodSummaryDrivingPathsInfo, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<PeriodSummaryDrivingPathsInfo, string>, Microsoft.FSharp.Core.Unit, string, string, PeriodSummaryDrivingPathsInfo>("%+A")).Invoke(this);
            }

            /// <summary>
            /// The typed comparison hands both instances, including a null obj, to
            /// comparePeriodSummaryDrivingPathsInfo, so that helper decides how a null argument
            /// sorts.
            /// </summary>
            public int CompareTo(PeriodSummaryDrivingPathsInfo obj)
            {
                if (this != null)
                    return global::Da.Report.comparePeriodSummaryDrivingPathsInfo(this, obj, null);
                else if (obj != null)
                    return -1;
                else
                    return 0;
            }

            public int CompareTo(object obj)
            {
                // A non-matching type throws InvalidCastException, and null is passed on to the
                // typed CompareTo.
                return this.CompareTo((PeriodSummaryDrivingPathsInfo)obj);
            }

            /// <summary>
            /// Comparer-aware ordering: useBeforeNames, then numPrimaryPathFragments, then
            /// pathFragments, then numOtherPaths. Each key is reached only when all earlier keys
            /// tie, and null sorts before any instance.
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp)
            {
                var that = (PeriodSummaryDrivingPathsInfo)obj;
                if (this != null)
                {
                    if (that != null)
                    {
                        int r;
                        bool leftFlag = this._useBeforeNames;
                        bool rightFlag = that._useBeforeNames;
                        // false sorts before true. For example, false vs true gives 0 - 1 = -1, so
                        // that instance sorts first whatever its other fields hold.
                        r = (leftFlag ? 1 : 0) - (rightFlag ? 1 : 0);
                        if (r != 0)
                            return r;
                        int left = this._numPrimaryPathFragments;
                        int right = that._numPrimaryPathFragments;
                        // Sign-only comparison with no subtraction, so large counts cannot
                        // overflow. For example, 2 vs 7 gives 0 - 1 = -1.
                        r = (left > right ? 1 : 0) - (left < right ? 1 : 0);
                        if (r != 0)
                            return r;
                        // FSharp generic comparison walks the jagged array structurally using
                        // comp, comparing inner arrays and their fragments instead of references.
                        r = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<PathFragment[][]>(comp, this._pathFragments, that._pathFragments);
                        if (r != 0)
                            return r;
                        // Reached only when the flag, the primary count and all fragments tie.
                        left = this._numOtherPaths;
                        right = that._numOtherPaths;
                        return (left > right ? 1 : 0) - (left < right ? 1 : 0);
                    }
                    else
                        return 1;
                }
                else if (that != null)
                    return -1;
                else
                    return 0;
            }

            /// <summary>
            /// Combines the four fields in reverse order with the same constant-plus-shift mixing
            /// as DrivingPathActInfo. The fragments are hashed by content, so two records whose
            /// arrays hold equal fragments get equal hashes.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int h = 0;
                    h = -1640531527 + (this._numOtherPaths + ((h << 6) + (h >> 2)));
                    // Structural hash of the whole jagged array under comp. This keeps hashing
                    // consistent with the content-based equality below.
                    h = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<PathFragment[][]>(comp, this._pathFragments) + ((h << 6) + (h >> 2)));
                    h = -1640531527 + (this._numPrimaryPathFragments + ((h << 6) + (h >> 2)));
                    // useBeforeNames is folded last, so flipping only the flag changes the final
                    // hash by exactly 1 before the constant is added.
                    h = -1640531527 + ((this._useBeforeNames ? 1 : 0) + ((h << 6) + (h >> 2)));
                    return h;
                }
                else
                    return 0;
            }

            public sealed override int GetHashCode()
            {
                // Supplies FSharp's default comparer so plain GetHashCode matches structural
                // hashing.
                return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares the four fields in order with short-circuit: the flag, the primary count,
            /// the fragments by content, then numOtherPaths. Another type or null gives false.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    PeriodSummaryDrivingPathsInfo that = (obj as PeriodSummaryDrivingPathsInfo);
                    if (that != null)
                    {
                        bool sameUseBeforeNames = this._useBeforeNames == that._useBeforeNames;
                        if (sameUseBeforeNames == true)
                        {
                            bool samePrimaryCount = this._numPrimaryPathFragments == that._numPrimaryPathFragments;
                            if (samePrimaryCount == true)
                            {
                                // Two distinct array instances with equal contents count as equal
                                // here, because the comparison is structural and not by reference.
                                bool sameFragments = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<PathFragment[][]>(comp, this._pathFragments, that._pathFragments);
                                if (sameFragments == true)
                                    return this._numOtherPaths == that._numOtherPaths;
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return obj == null;
            }
        }
    }
}
