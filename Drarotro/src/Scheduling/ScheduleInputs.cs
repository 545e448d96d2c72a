/*
 * Bundles every input a scheduling run reads into one record: a data date, per-activity tables,
 * calendars and their versions, predecessor and successor relationships with two lag tables, WBS
 * node tables, option flags, sort orders, an offset and a forward-pass mode. The constructor
 * stores each argument by reference. Read-only properties hand out those same collection
 * instances, so edits to their contents show through every holder. Settable properties and public
 * fields let callers replace the scalar options and the topological id array later. Equality and
 * hashing each walk all twenty-four fields and must be kept in step whenever a field is added or
 * removed.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UtilFs.Collections;

namespace Drarotro.Scheduling
{
    /// <summary>
    /// Runtime serialization of this record needs every field type to be serializable as well,
    /// including whatever type is supplied for TCalendarVersion.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ScheduleInputs<TCalendarVersion> : IEquatable<ScheduleInputs<TCalendarVersion>>, IStructuralEquatable
    {
        /// <summary>
        /// Backing fields are hidden from the debugger so each value shows once, under its property
        /// name; the public ones can still be read and written directly, bypassing the properties.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int DataDateValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypedIndexArray<ActivityInputs> activityList;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypedIndexArray<int> activityNameIds;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypedIndexArray<int> activityWbsNodeIds;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypedIndexArray<Drarotro.ActivityConstraint> constraintList;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Dictionary<int, ValueTuple<int, int>> suspendResumeWindows;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Dictionary<int, ExternalEarlyStartDate> externalEarlyStartMap;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypedIndexArray<Calendars.ProcessedCalendar> calendarList;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypedIndexArray<TCalendarVersion> calendarVersionList;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypedIndexArray<RelationshipInputs> predecessorLinks;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal RelationshipInputs[] successorLinks;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypedIndexArray<int> lagValues;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypedIndexArray<int> remainingLags;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypedIndexArray<bool> wbsNodeExistsFlags;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal TypedIndexArray<int> wbsNodeNameIds;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool ExternalRelationsActive;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool ExpectedFinishesUsed;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool RetainedLogicIgnoredForStartToStart;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool ProgressOverrideUsed;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int StructureLevel;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int[] TopoSortedIds;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal List<int> topoSortedAlapIds;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int ActiveOffset;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ForwardPassMode ForwardPassState;
        /// <summary>
        /// Field index 0 pairs with the constructor's first parameter. The indices 0 to 23 must
        /// follow constructor parameter order, because F# record construction by reflection passes
        /// values in index order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int dataDate
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                // Reads the same storage as the public DataDateValue field, so writes through
                // either name are seen by both.
                return DataDateValue;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                // No validation; any int is accepted, and the record's hash changes with it.
                DataDateValue = value;
            }
        }
        /// <summary>
        /// Index 1. This and the other get-only collection properties return the stored instance
        /// itself, so the missing setter protects the reference but not the contents.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public TypedIndexArray<Drarotro.Scheduling.ActivityInputs> activities
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                // Returns the array given to the constructor, not a copy.
                return activityList;
            }
        }
        /// <summary>
        /// Index 2.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public TypedIndexArray<int> activityNames
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return activityNameIds;
            }
        }
        /// <summary>
        /// Index 3.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public TypedIndexArray<int> activityWbsNodes
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return activityWbsNodeIds;
            }
        }
        /// <summary>
        /// Index 4.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public TypedIndexArray<Drarotro.ActivityConstraint> activityConstraints
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return constraintList;
            }
        }
        /// <summary>
        /// Index 5. It returns the live dictionary, so adding or removing keys through it changes
        /// this record in place.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public Dictionary<int, ValueTuple<int, int>> activitySuspendResumeDates
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return suspendResumeWindows;
            }
        }
        /// <summary>
        /// Index 6. It also returns the live dictionary.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public Dictionary<int, ExternalEarlyStartDate> activityExternalEarlyStarts
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return externalEarlyStartMap;
            }
        }
        /// <summary>
        /// Index 7.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public TypedIndexArray<Calendars.ProcessedCalendar> calendars
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return calendarList;
            }
        }
        /// <summary>
        /// Index 8.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public TypedIndexArray<TCalendarVersion> calendarVersions
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return calendarVersionList;
            }
        }
        /// <summary>
        /// Index 9.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public TypedIndexArray<Drarotro.Scheduling.RelationshipInputs> predecessorRelationships
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return predecessorLinks;
            }
        }
        /// <summary>
        /// Index 10. The array is returned directly, so its element slots can be overwritten by any
        /// caller.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public Drarotro.Scheduling.RelationshipInputs[] successorRelationships
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return successorLinks;
            }
        }
        /// <summary>
        /// Index 11.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public TypedIndexArray<int> lags
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return lagValues;
            }
        }
        /// <summary>
        /// Index 12.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public TypedIndexArray<int> remLags
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return remainingLags;
            }
        }
        /// <summary>
        /// Index 13.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public TypedIndexArray<bool> wbsNodeExists
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return wbsNodeExistsFlags;
            }
        }
        /// <summary>
        /// Index 14.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public TypedIndexArray<int> wbsNodeNames
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return wbsNodeNameIds;
            }
        }
        /// <summary>
        /// Index 15. This and the following settable scalar properties read and write the matching
        /// public fields.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public bool areExternalRelationshipsActive
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return ExternalRelationsActive;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                ExternalRelationsActive = value;
            }
        }
        /// <summary>
        /// Index 16.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public bool useExpectedFinishes
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return ExpectedFinishesUsed;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                ExpectedFinishesUsed = value;
            }
        }
        /// <summary>
        /// Index 17.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public bool ignoreRetainedLogicForStartToStart
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return RetainedLogicIgnoredForStartToStart;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                RetainedLogicIgnoredForStartToStart = value;
            }
        }
        /// <summary>
        /// Index 18.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 18)]
        public bool useProgressOverride
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return ProgressOverrideUsed;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                ProgressOverrideUsed = value;
            }
        }
        /// <summary>
        /// Index 19.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 19)]
        public int structure
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return StructureLevel;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                StructureLevel = value;
            }
        }
        /// <summary>
        /// Index 20. The setter swaps in a different array instance; assigning null is accepted,
        /// and equality and hashing then treat the field as null.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 20)]
        public int[] topoSortedActivityIds
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return TopoSortedIds;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                // The new array is stored by reference, so later writes to it through the caller's
                // variable alter this record's equality and hash.
                TopoSortedIds = value;
            }
        }
        /// <summary>
        /// Index 21. It is read-only, unlike the ascending-order array at index 20.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 21)]
        public List<int> topoSortedAlapActivityIds
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return topoSortedAlapIds;
            }
        }
        /// <summary>
        /// Index 22.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 22)]
        public int activeActivityOffset
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return ActiveOffset;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                ActiveOffset = value;
            }
        }
        /// <summary>
        /// Index 23, the last field and the first one folded into the hash.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 23)]
        public ForwardPassMode currentForwardPassMode
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return ForwardPassState;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                ForwardPassState = value;
            }
        }
        /// <summary>
        /// Stores each argument as given, with no copying, validation or null checks, so a null
        /// collection surfaces only when a caller dereferences it. Equality and hashing go through
        /// F# generic helpers that accept null fields.
        /// </summary>
        public ScheduleInputs(int dataDate, TypedIndexArray<ActivityInputs> activities, TypedIndexArray<int> activityNames, TypedIndexArray<int> activityWbsNodes, TypedIndexArray<ActivityConstraint> activityConstraints, Dictionary<int, ValueTuple<int, int>> activitySuspendResumeDates, Dictionary<int, ExternalEarlyStartDate> activityExternalEarlyStarts, TypedIndexArray<Calendars.ProcessedCalendar> calendars, TypedIndexArray<TCalendarVersion> calendarVersions, TypedIndexArray<RelationshipInputs> predecessorRelationships, RelationshipInputs[] successorRelationships, TypedIndexArray<int> lags, TypedIndexArray<int> remLags, TypedIndexArray<bool> wbsNodeExists, TypedIndexArray<int> wbsNodeNames, bool areExternalRelationshipsActive, bool useExpectedFinishes, bool ignoreRetainedLogicForStartToStart, bool useProgressOverride, int structure, int[] topoSortedActivityIds, List<int> topoSortedAlapActivityIds, int activeActivityOffset, ForwardPassMode currentForwardPassMode)
        {
            // Assignments follow field-index order 0 to 23, the same order the Equals methods use.
            this.DataDateValue = dataDate;
            this.activityList = activities;
            this.activityNameIds = activityNames;
            this.activityWbsNodeIds = activityWbsNodes;
            this.constraintList = activityConstraints;
            this.suspendResumeWindows = activitySuspendResumeDates;
            this.externalEarlyStartMap = activityExternalEarlyStarts;
            this.calendarList = calendars;
            this.calendarVersionList = calendarVersions;
            this.predecessorLinks = predecessorRelationships;
            this.successorLinks = successorRelationships;
            this.lagValues = lags;
            this.remainingLags = remLags;
            this.wbsNodeExistsFlags = wbsNodeExists;
            this.wbsNodeNameIds = wbsNodeNames;
            this.ExternalRelationsActive = areExternalRelationshipsActive;
            this.ExpectedFinishesUsed = useExpectedFinishes;
            this.RetainedLogicIgnoredForStartToStart = ignoreRetainedLogicForStartToStart;
            this.ProgressOverrideUsed = useProgressOverride;
            this.StructureLevel = structure;
            this.TopoSortedIds = topoSortedActivityIds;
            // The list is kept by reference; a later Add or Remove through the caller's handle is
            // visible here.
            this.topoSortedAlapIds = topoSortedAlapActivityIds;
            this.ActiveOffset = activeActivityOffset;
            this.ForwardPassState = currentForwardPassMode;
        }

        /// <summary>
        /// Formats the record with F#'s %+A structured printer, which names each field and expands
        /// nested collections.
        /// </summary>
        public override string ToString()
        {
            // Builds the printf format for this record type and applies it to this instance.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ScheduleInputs<TCalendarVersion>, string>>(new PrintfFormat<FSharpFunc<ScheduleInputs<TCalendarVersion>, string>, Unit, string, string, ScheduleInputs<TCalendarVersion>>("%+A")).Invoke(this);
        }

        /// <summary>
        /// IStructuralEquatable hash. It folds fields in reverse declaration order, from
        /// ForwardPassState back to DataDateValue, each step computing the constant plus (fieldHash
        /// + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)). For example, with a running hash of 64 and a
        /// field hash of 5, the step adds 5 + 4096 + 16 = 4117 to the constant.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                // Starting from 0 means the shifts add nothing on the first step, so that step
                // yields the constant plus ForwardPassState's hash.
                int hash = 0;
                // The comparer is passed through so nested hashing follows the caller's equality
                // semantics.
                hash = -1640531527 + (ForwardPassState.GetHashCode(comp) + (hash << 6) + (hash >> 2));
                // An int field adds its own value as its hash; the sums rely on unchecked int
                // arithmetic, which wraps on overflow.
                hash = -1640531527 + (ActiveOffset + (hash << 6) + (hash >> 2));
                // A List has no structural hash, so this step hashes the instance and two lists
                // with equal contents can give different results.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<List<int>>(comp, topoSortedAlapIds) + (hash << 6) + (hash >> 2));
                // The array is hashed from its elements through F# generic hashing, matching the
                // element-wise array comparison in Equals.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<int[]>(comp, TopoSortedIds) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (StructureLevel + (hash << 6) + (hash >> 2));
                // Each flag adds 1 or 0 before the next shift, so flipping one flag changes the
                // running hash at every later step.
                hash = -1640531527 + ((ProgressOverrideUsed ? 1 : 0) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + ((RetainedLogicIgnoredForStartToStart ? 1 : 0) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + ((ExpectedFinishesUsed ? 1 : 0) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + ((ExternalRelationsActive ? 1 : 0) + (hash << 6) + (hash >> 2));
                // The collection fields from here on are hashed through the comparer, in reverse
                // of their declaration order.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<int>>(comp, wbsNodeNameIds) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<bool>>(comp, wbsNodeExistsFlags) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<int>>(comp, remainingLags) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<int>>(comp, lagValues) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<RelationshipInputs[]>(comp, successorLinks) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<RelationshipInputs>>(comp, predecessorLinks) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<TCalendarVersion>>(comp, calendarVersionList) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<Calendars.ProcessedCalendar>>(comp, calendarList) + (hash << 6) + (hash >> 2));
                // Dictionary hashing falls back to the instance hash, consistent with Equals
                // matching dictionaries only by instance.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Dictionary<int, ExternalEarlyStartDate>>(comp, externalEarlyStartMap) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Dictionary<int, ValueTuple<int, int>>>(comp, suspendResumeWindows) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<Drarotro.ActivityConstraint>>(comp, constraintList) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<int>>(comp, activityWbsNodeIds) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<int>>(comp, activityNameIds) + (hash << 6) + (hash >> 2));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TypedIndexArray<Drarotro.Scheduling.ActivityInputs>>(comp, activityList) + (hash << 6) + (hash >> 2));
                // The last step returns directly instead of storing, folding in the data date.
                return -1640531527 + (DataDateValue + (hash << 6) + (hash >> 2));
            }
            return 0;
        }

        /// <summary>
        /// The parameterless hash uses F#'s generic equality comparer, so nested arrays are hashed
        /// by contents. The record is mutable, so changing a field after storing it as a key in a
        /// hashed collection changes its hash.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Comparer-based equality. It casts obj, then compares fields in declaration order with
        /// comp passed to each collection comparison, and returns false at the first mismatch. Two
        /// records differing only in ActiveOffset pass every earlier check and fail at the offset
        /// test.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                // The cast yields null for any other type, including another closed form of this
                // generic class, so ScheduleInputs<int> never equals ScheduleInputs<long>.
                ScheduleInputs<TCalendarVersion> scheduleInputs = obj as ScheduleInputs<TCalendarVersion>;
                if (scheduleInputs != null)
                {
                    // The data date is a cheap int test, so it is checked before any collection is
                    // walked.
                    if (DataDateValue == scheduleInputs.DataDateValue)
                    {
                        // Collections go through F# generic equality with comp: arrays element by
                        // element, and types without structural equality through their own Equals.
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, activityList, scheduleInputs.activityList))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, activityNameIds, scheduleInputs.activityNameIds))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, activityWbsNodeIds, scheduleInputs.activityWbsNodeIds))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, constraintList, scheduleInputs.constraintList))
                                    {
                                        // The two dictionary fields match only when both records
                                        // hold the same instances.
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, suspendResumeWindows, scheduleInputs.suspendResumeWindows))
                                        {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, externalEarlyStartMap, scheduleInputs.externalEarlyStartMap))
                                            {
                                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, calendarList, scheduleInputs.calendarList))
                                                {
                                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, calendarVersionList, scheduleInputs.calendarVersionList))
                                                    {
                                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, predecessorLinks, scheduleInputs.predecessorLinks))
                                                        {
                                                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, successorLinks, scheduleInputs.successorLinks))
                                                            {
                                                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, lagValues, scheduleInputs.lagValues))
                                                                {
                                                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, remainingLags, scheduleInputs.remainingLags))
                                                                    {
                                                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, wbsNodeExistsFlags, scheduleInputs.wbsNodeExistsFlags))
                                                                        {
                                                                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, wbsNodeNameIds, scheduleInputs.wbsNodeNameIds))
                                                                            {
                                                                                // Scalar flags and ints are compared with == once
                                                                                // every collection field has matched.
                                                                                if (ExternalRelationsActive == scheduleInputs.ExternalRelationsActive)
                                                                                {
                                                                                    if (ExpectedFinishesUsed == scheduleInputs.ExpectedFinishesUsed)
                                                                                    {
                                                                                        if (RetainedLogicIgnoredForStartToStart == scheduleInputs.RetainedLogicIgnoredForStartToStart)
                                                                                        {
                                                                                            if (ProgressOverrideUsed == scheduleInputs.ProgressOverrideUsed)
                                                                                            {
                                                                                                if (StructureLevel == scheduleInputs.StructureLevel)
                                                                                                {
                                                                                                    // The ascending topological array compares element
                                                                                                    // by element, so equal orders in separate arrays
                                                                                                    // match.
                                                                                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, TopoSortedIds, scheduleInputs.TopoSortedIds))
                                                                                                    {
                                                                                                        // The List compares by instance, so equal contents
                                                                                                        // in different lists make the records unequal.
                                                                                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, topoSortedAlapIds, scheduleInputs.topoSortedAlapIds))
                                                                                                        {
                                                                                                            if (ActiveOffset == scheduleInputs.ActiveOffset)
                                                                                                            {
                                                                                                                // The final check delegates to ForwardPassMode's
                                                                                                                // comparer-aware Equals, keeping comp in use down to
                                                                                                                // the last field.
                                                                                                                return ForwardPassState.Equals(scheduleInputs.ForwardPassState, comp);
                                                                                                            }
                                                                                                            return false;
                                                                                                        }
                                                                                                        return false;
                                                                                                    }
                                                                                                    return false;
                                                                                                }
                                                                                                return false;
                                                                                            }
                                                                                            return false;
                                                                                        }
                                                                                        return false;
                                                                                    }
                                                                                    return false;
                                                                                }
                                                                                return false;
                                                                            }
                                                                            return false;
                                                                        }
                                                                        return false;
                                                                    }
                                                                    return false;
                                                                }
                                                                return false;
                                                            }
                                                            return false;
                                                        }
                                                        return false;
                                                    }
                                                    return false;
                                                }
                                                return false;
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Static linear estimate from two counts: 440 plus 88 per activity plus 24 per
        /// relationship. For 1,000 activities and 3,000 relationships it gives 440 + 88,000 +
        /// 72,000 = 160,440. It is computed in int, so counts large enough to exceed the int range
        /// wrap around, and negative counts lower the result.
        /// </summary>
        public static int EstimateSize(int numActivities, int numRelationships)
        {
            return 440 + numActivities * 88 + numRelationships * 24;
        }

        /// <summary>
        /// IEquatable form. It uses the same field order and short-circuiting as the comparer
        /// version, but collection fields use F#'s ER generic equality instead of a supplied
        /// comparer; a null argument gives false.
        /// </summary>
        public bool Equals(ScheduleInputs<TCalendarVersion> obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // The data date is compared first, for the same reason as in the comparer
                    // version.
                    if (DataDateValue == obj.DataDateValue)
                    {
                        // Collection fields are compared without a comparer; arrays still compare
                        // by contents, and the Dictionary and List fields by instance.
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(activityList, obj.activityList))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(activityNameIds, obj.activityNameIds))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(activityWbsNodeIds, obj.activityWbsNodeIds))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(constraintList, obj.constraintList))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(suspendResumeWindows, obj.suspendResumeWindows))
                                        {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(externalEarlyStartMap, obj.externalEarlyStartMap))
                                            {
                                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(calendarList, obj.calendarList))
                                                {
                                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(calendarVersionList, obj.calendarVersionList))
                                                    {
                                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(predecessorLinks, obj.predecessorLinks))
                                                        {
                                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(successorLinks, obj.successorLinks))
                                                            {
                                                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(lagValues, obj.lagValues))
                                                                {
                                                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(remainingLags, obj.remainingLags))
                                                                    {
                                                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(wbsNodeExistsFlags, obj.wbsNodeExistsFlags))
                                                                        {
                                                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(wbsNodeNameIds, obj.wbsNodeNameIds))
                                                                            {
                                                                                // Flags are compared directly once all collections
                                                                                // match.
                                                                                if (ExternalRelationsActive == obj.ExternalRelationsActive)
                                                                                {
                                                                                    if (ExpectedFinishesUsed == obj.ExpectedFinishesUsed)
                                                                                    {
                                                                                        if (RetainedLogicIgnoredForStartToStart == obj.RetainedLogicIgnoredForStartToStart)
                                                                                        {
                                                                                            if (ProgressOverrideUsed == obj.ProgressOverrideUsed)
                                                                                            {
                                                                                                if (StructureLevel == obj.StructureLevel)
                                                                                                {
                                                                                                    // The ascending topological array is compared
                                                                                                    // element by element.
                                                                                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(TopoSortedIds, obj.TopoSortedIds))
                                                                                                    {
                                                                                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(topoSortedAlapIds, obj.topoSortedAlapIds))
                                                                                                        {
                                                                                                            if (ActiveOffset == obj.ActiveOffset)
                                                                                                            {
                                                                                                                // The last field uses ForwardPassMode's
                                                                                                                // parameterless Equals, unlike the comparer overload
                                                                                                                // above.
                                                                                                                return ForwardPassState.Equals(obj.ForwardPassState);
                                                                                                            }
                                                                                                            return false;
                                                                                                        }
                                                                                                        return false;
                                                                                                    }
                                                                                                    return false;
                                                                                                }
                                                                                                return false;
                                                                                            }
                                                                                            return false;
                                                                                        }
                                                                                        return false;
                                                                                    }
                                                                                    return false;
                                                                                }
                                                                                return false;
                                                                            }
                                                                            return false;
                                                                        }
                                                                        return false;
                                                                    }
                                                                    return false;
                                                                }
                                                                return false;
                                                            }
                                                            return false;
                                                        }
                                                        return false;
                                                    }
                                                    return false;
                                                }
                                                return false;
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Object override used by .NET collections and general code. Null or any other type,
        /// including another TCalendarVersion, is unequal; a matching type is forwarded to the
        /// typed Equals.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            // The cast picks the typed overload, so both object paths end in the same
            // field-by-field comparison.
            ScheduleInputs<TCalendarVersion> scheduleInputs = obj as ScheduleInputs<TCalendarVersion>;
            if (scheduleInputs != null)
            {
                return Equals(scheduleInputs);
            }
            return false;
        }
    }
}
