/*
 * Defines the record and union types that carry a period's report data, together with their
 * equality, hashing and ordering in the F# style. PeriodSummaryDrivingPaths pairs two
 * PeriodSummaryDrivingPathsInfo values, start and halfStep, and derives its comparison, equality
 * and hash from theirs. PeriodData holds the fields for one period section and supports equality
 * and hashing but not ordering. LoadedReportSection is a two-case union whose ProjectOverview case
 * is one shared instance and whose Period case carries an int. The hash methods combine field
 * hashes with one shift-and-add mixing step, so values that compare equal also hash equally as
 * long as each field's own hash agrees with its equality.
 */
namespace Da;
#nullable enable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using static Microsoft.FSharp.Core.ByRefKinds;
using static Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicOperators;
using static Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions;
using static Microsoft.FSharp.Core.OptimizedClosures;
using static Microsoft.FSharp.Core.Operators;
using static Microsoft.FSharp.Collections.ListModule;

/// <summary>
/// Types and functions for managing report data backing the 
/// non-Month End period sections of the final xlsx file Da
/// generates.
/// </summary>
public static partial class Report
{
    public sealed partial class PeriodSummaryDrivingPathsInfo
        : IEquatable<PeriodSummaryDrivingPathsInfo>,
            IStructuralEquatable,
            IComparable<PeriodSummaryDrivingPathsInfo>,
            IComparable,
            IStructuralComparable
    {
        /// <summary>
        /// Compares the scalar fields with == and the path fragments with F# ER equality, which
        /// treats NaN as equal to NaN inside nested values; null is never equal.
        /// </summary>
        public bool Equals(PeriodSummaryDrivingPathsInfo? obj)
        {
            if (obj == null)
            {
                return false;
            }
            return _useBeforeNames == obj._useBeforeNames
                && _numPrimaryPathFragments == obj._numPrimaryPathFragments
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_pathFragments, obj._pathFragments)
                && _numOtherPaths == obj._numOtherPaths;
        }

        /// <summary>
        /// Anything that is not a PeriodSummaryDrivingPathsInfo, including null, is unequal.
        /// </summary>
        public sealed override bool Equals(object? obj)
        {
            return obj is PeriodSummaryDrivingPathsInfo info && Equals(info);
        }
    }

    /// <summary>
    /// A record of two driving-path summaries for a period; comparison and equality check start
    /// first and then halfStep.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PeriodSummaryDrivingPaths
        : IEquatable<PeriodSummaryDrivingPaths>,
            IStructuralEquatable,
            IComparable<PeriodSummaryDrivingPaths>,
            IComparable,
            IStructuralComparable
    {
        /// <summary>
        /// The backing fields are set only by the constructor, and the public properties below only
        /// read them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PeriodSummaryDrivingPathsInfo _start;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PeriodSummaryDrivingPathsInfo _halfStep;

        /// <summary>
        /// The CompilationMapping field indexes give F# reflection and the %+A printer the record's
        /// field order; they match the constructor's parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public PeriodSummaryDrivingPathsInfo start
        {
            [DebuggerNonUserCode]
            get { return _start; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public PeriodSummaryDrivingPathsInfo halfStep
        {
            [DebuggerNonUserCode]
            get { return _halfStep; }
        }

        public PeriodSummaryDrivingPaths(PeriodSummaryDrivingPathsInfo start, PeriodSummaryDrivingPathsInfo halfStep)
        {
            _start = start;
            _halfStep = halfStep;
        }

        /// <summary>
        /// Formats the record through F#'s structured %+A printer.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PeriodSummaryDrivingPaths, string>>(
                new PrintfFormat<FSharpFunc<PeriodSummaryDrivingPaths, string>, Unit, string, string, PeriodSummaryDrivingPaths>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// null returns 1; otherwise start decides, and halfStep is consulted only when the starts
        /// are equal, both through the F# generic comparer.
        /// </summary>
        public int CompareTo(PeriodSummaryDrivingPaths? obj)
        {
            if (obj == null)
            {
                return 1;
            }
            int result = _start.CompareTo(obj._start, LanguagePrimitives.GenericComparer);
            if (result != 0)
            {
                return result;
            }
            return _halfStep.CompareTo(obj._halfStep, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// A non-null object of another type throws InvalidCastException from the cast.
        /// </summary>
        public int CompareTo(object? obj)
        {
            return CompareTo((PeriodSummaryDrivingPaths?)obj);
        }

        /// <summary>
        /// Same order as the typed overload, but the caller's comparer is passed down to the nested
        /// values.
        /// </summary>
        public int CompareTo(object? obj, IComparer comp)
        {
            var other = (PeriodSummaryDrivingPaths?)obj;
            if (other == null)
            {
                return 1;
            }
            int result = _start.CompareTo(other._start, comp);
            if (result != 0)
            {
                return result;
            }
            return _halfStep.CompareTo(other._halfStep, comp);
        }

        /// <summary>
        /// Mixes halfStep's hash first and start's second; both fields are dereferenced, so neither
        /// may be null here.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = -1640531527 + (_halfStep.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (_start.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Passes the comparer through to both nested Equals calls; null and objects of other types
        /// give false.
        /// </summary>
        public bool Equals(object? obj, IEqualityComparer comp)
        {
            if (obj is PeriodSummaryDrivingPaths other)
            {
                return _start.Equals(other._start, comp)
                    && _halfStep.Equals(other._halfStep, comp);
            }
            return false;
        }

        /// <summary>
        /// Uses the nested typed Equals, which applies ER equality to the path fragments.
        /// </summary>
        public bool Equals(PeriodSummaryDrivingPaths? obj)
        {
            if (obj == null)
            {
                return false;
            }
            return _start.Equals(obj._start) && _halfStep.Equals(obj._halfStep);
        }

        public sealed override bool Equals(object? obj)
        {
            return obj is PeriodSummaryDrivingPaths paths && Equals(paths);
        }
    }

    /// <summary>
    /// A record of one period's report content: ids and period number, start and finish dates,
    /// range text fragments, an optional target activity and near-critical threshold, revision
    /// count and impact days, activity summaries, summary and full driving paths, impact chart data
    /// and a view model.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PeriodData : IEquatable<PeriodData>, IStructuralEquatable
    {
        /// <summary>
        /// The backing fields are written only by the constructor. Arrays are stored by reference,
        /// so whoever holds the same array can still change what this record sees.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int _diffId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int _reportSectionId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int _periodNumber;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DateTime _periodStart;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DateTime _periodFinish;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Da.Shared.TextFragment[] _rangeFragments;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpValueOption<string> _targetActivityId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpValueOption<string> _nearCriticalThreshold;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int _numScheduleRevisions;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double _revisionImpactDays;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ActivitySummary[] _activitySummaries;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PeriodSummaryDrivingPaths _summaryDrivingPaths;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DrivingPathInfo[] _drivingPaths;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Da.Shared.ImpactChartData _impactChartData;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ReportDataVM _vm;

        /// <summary>
        /// Field indexes 0 to 14 follow the constructor's parameter order and fix the record's
        /// field order for F# reflection and printing.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int diffId
        {
            [DebuggerNonUserCode]
            get { return _diffId; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int reportSectionId
        {
            [DebuggerNonUserCode]
            get { return _reportSectionId; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public int periodNumber
        {
            [DebuggerNonUserCode]
            get { return _periodNumber; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public DateTime periodStart
        {
            [DebuggerNonUserCode]
            get { return _periodStart; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public DateTime periodFinish
        {
            [DebuggerNonUserCode]
            get { return _periodFinish; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public Da.Shared.TextFragment[] rangeFragments
        {
            [DebuggerNonUserCode]
            get { return _rangeFragments; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FSharpValueOption<string> targetActivityId
        {
            [DebuggerNonUserCode]
            get { return _targetActivityId; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpValueOption<string> nearCriticalThreshold
        {
            [DebuggerNonUserCode]
            get { return _nearCriticalThreshold; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public int numScheduleRevisions
        {
            [DebuggerNonUserCode]
            get { return _numScheduleRevisions; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public double revisionImpactDays
        {
            [DebuggerNonUserCode]
            get { return _revisionImpactDays; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public ActivitySummary[] activitySummaries
        {
            [DebuggerNonUserCode]
            get { return _activitySummaries; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public PeriodSummaryDrivingPaths summaryDrivingPaths
        {
            [DebuggerNonUserCode]
            get { return _summaryDrivingPaths; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public DrivingPathInfo[] drivingPaths
        {
            [DebuggerNonUserCode]
            get { return _drivingPaths; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public Da.Shared.ImpactChartData impactChartData
        {
            [DebuggerNonUserCode]
            get { return _impactChartData; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public ReportDataVM vm
        {
            [DebuggerNonUserCode]
            get { return _vm; }
        }

        /// <summary>
        /// Stores each argument as given, with no null or range checks.
        /// </summary>
        public PeriodData(
            int diffId,
            int reportSectionId,
            int periodNumber,
            DateTime periodStart,
            DateTime periodFinish,
            Da.Shared.TextFragment[] rangeFragments,
            FSharpValueOption<string> targetActivityId,
            FSharpValueOption<string> nearCriticalThreshold,
            int numScheduleRevisions,
            double revisionImpactDays,
            ActivitySummary[] activitySummaries,
            PeriodSummaryDrivingPaths summaryDrivingPaths,
            DrivingPathInfo[] drivingPaths,
            Da.Shared.ImpactChartData impactChartData,
            ReportDataVM vm)
        {
            _diffId = diffId;
            _reportSectionId = reportSectionId;
            _periodNumber = periodNumber;
            _periodStart = periodStart;
            _periodFinish = periodFinish;
            _rangeFragments = rangeFragments;
            _targetActivityId = targetActivityId;
            _nearCriticalThreshold = nearCriticalThreshold;
            _numScheduleRevisions = numScheduleRevisions;
            _revisionImpactDays = revisionImpactDays;
            _activitySummaries = activitySummaries;
            _summaryDrivingPaths = summaryDrivingPaths;
            _drivingPaths = drivingPaths;
            _impactChartData = impactChartData;
            _vm = vm;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PeriodData, string>>(
                new PrintfFormat<FSharpFunc<PeriodData, string>, Unit, string, string, PeriodData>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// Mixes all fifteen fields in reverse declaration order, _vm first and _diffId last.
        /// Arrays, dates, the double and the view model go through the F# generic hasher with the
        /// given comparer, so array contents rather than references feed the hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

            int hash = 0;
            hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _vm));
            hash = Mix(hash, _impactChartData.GetHashCode(comp));
            hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _drivingPaths));
            hash = Mix(hash, _summaryDrivingPaths.GetHashCode(comp));
            hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _activitySummaries));
            hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _revisionImpactDays));
            hash = Mix(hash, _numScheduleRevisions);
            hash = Mix(hash, _nearCriticalThreshold.GetHashCode(comp));
            hash = Mix(hash, _targetActivityId.GetHashCode(comp));
            hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _rangeFragments));
            hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _periodFinish));
            hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _periodStart));
            hash = Mix(hash, _periodNumber);
            hash = Mix(hash, _reportSectionId);
            hash = Mix(hash, _diffId);
            return hash;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares every field with the given comparer. revisionImpactDays uses plain ==, so two
        /// NaN values are unequal here, whereas the typed Equals treats them as equal.
        /// </summary>
        public bool Equals(object? obj, IEqualityComparer comp)
        {
            if (obj is not PeriodData other)
            {
                return false;
            }
            return _diffId == other._diffId
                && _reportSectionId == other._reportSectionId
                && _periodNumber == other._periodNumber
                && DateTime.Equals(_periodStart, other._periodStart)
                && DateTime.Equals(_periodFinish, other._periodFinish)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _rangeFragments, other._rangeFragments)
                && _targetActivityId.Equals((object)other._targetActivityId, comp)
                && _nearCriticalThreshold.Equals((object)other._nearCriticalThreshold, comp)
                && _numScheduleRevisions == other._numScheduleRevisions
                && _revisionImpactDays == other._revisionImpactDays
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _activitySummaries, other._activitySummaries)
                && _summaryDrivingPaths.Equals(other._summaryDrivingPaths, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _drivingPaths, other._drivingPaths)
                && _impactChartData.Equals(other._impactChartData, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _vm, other._vm);
        }

        /// <summary>
        /// Uses F# ER equality: a NaN revisionImpactDays on both sides counts as equal, and nested
        /// arrays and options are compared structurally under the same rule.
        /// </summary>
        public bool Equals(PeriodData? obj)
        {
            if (obj == null)
            {
                return false;
            }
            double impact = _revisionImpactDays;
            double otherImpact = obj._revisionImpactDays;
            bool sameImpact = impact == otherImpact || (double.IsNaN(impact) && double.IsNaN(otherImpact));

            return _diffId == obj._diffId
                && _reportSectionId == obj._reportSectionId
                && _periodNumber == obj._periodNumber
                && DateTime.Equals(_periodStart, obj._periodStart)
                && DateTime.Equals(_periodFinish, obj._periodFinish)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_rangeFragments, obj._rangeFragments)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_targetActivityId, obj._targetActivityId)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_nearCriticalThreshold, obj._nearCriticalThreshold)
                && _numScheduleRevisions == obj._numScheduleRevisions
                && sameImpact
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_activitySummaries, obj._activitySummaries)
                && _summaryDrivingPaths.Equals(obj._summaryDrivingPaths)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_drivingPaths, obj._drivingPaths)
                && _impactChartData.Equals(obj._impactChartData)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_vm, obj._vm);
        }

        public sealed override bool Equals(object? obj)
        {
            return obj is PeriodData data && Equals(data);
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract partial class LoadedReportSection
        : IEquatable<LoadedReportSection>,
            IStructuralEquatable,
            IComparable<LoadedReportSection>,
            IComparable,
            IStructuralComparable
    {
        /// <summary>
        /// A union with two cases, ProjectOverview and Period of an int. ProjectOverview carries no
        /// data, so a single instance is created in the static initializer and returned by the
        /// property below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LoadedReportSection _unique_ProjectOverview =
            new LoadedReportSection._ProjectOverview();

        /// <summary>
        /// The internal constructor limits subclasses to this assembly.
        /// </summary>
        [DebuggerNonUserCode]
        internal LoadedReportSection() { }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LoadedReportSection ProjectOverview
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            get { return _unique_ProjectOverview; }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsProjectOverview
        {
            // A type test, so any _ProjectOverview instance counts, not only the shared one.
            [DebuggerNonUserCode]
            get { return this is LoadedReportSection._ProjectOverview; }
        }

        /// <summary>
        /// Creates a new Period object on each call, so two calls with the same int return distinct
        /// objects.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static LoadedReportSection NewPeriod(int item)
        {
            return new LoadedReportSection.Period(item);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsPeriod
        {
            [DebuggerNonUserCode]
            get { return this is LoadedReportSection.Period; }
        }

        /// <summary>
        /// Returns 1 for Period and 0 for anything else, matching the UnionCase indexes on
        /// ProjectOverview and NewPeriod.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                if (this is LoadedReportSection.Period)
                {
                    return 1;
                }
                return 0;
            }
        }
    }
}
