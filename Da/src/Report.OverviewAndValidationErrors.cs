/*
 * Holds the immutable data behind a report overview and the validation errors found for each
 * period, with equality, hashing, ordering and text formatting built on the F# core library.
 * ProjectOverviewData carries a dataset name, one PeriodValidationErrors per period, the overall
 * cumulative chart data and four activity and snapshot counters. PeriodValidationErrors holds six
 * optional errors, each ValueNone when no error of that kind is recorded. ImpactValidationError is
 * the payload of three of those options and records two dates and an expected span in minutes. The
 * view model fields keep the current timeline transform, range, tooltip and period bounds.
 */
using System;
using System.Collections.Generic;

namespace Da
{
    public static partial class Report
    {
        [Serializable]
        public partial class ReportDataVM : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// F# event object that holds the PropertyChanged handlers for this view model.
            /// </summary>
            internal Microsoft.FSharp.Control.FSharpEvent<System.ComponentModel.PropertyChangedEventHandler, System.ComponentModel.PropertyChangedEventArgs> propertyChanged;
            /// <summary>
            /// Current timeline transform, timescale range and tooltip data, held as internal
            /// fields that any code in the assembly can read or replace.
            /// </summary>
            internal Da.Shared.ActivityTimelineTransform currentTransform;
            internal Da.Shared.TimescaleRange currentRange;
            internal Da.Shared.ActivityTimelineToolTipData currentToolTipData;
            /// <summary>
            /// Period bounds stored as plain DateTime values; nothing here checks that the start
            /// comes before the finish.
            /// </summary>
            internal DateTime _periodStart;
            internal DateTime _periodFinish;
        }

        /// <summary>
        /// Fields are set by the constructor and read through getter-only properties. Equals and
        /// GetHashCode are overridden together, so instances can serve as dictionary or set keys.
        /// </summary>
        [Serializable]
        public sealed class ProjectOverviewData : IEquatable<ProjectOverviewData>, System.Collections.IStructuralEquatable
        {
            internal string _datasetName;
            /// <summary>
            /// Holds one PeriodValidationErrors entry per period.
            /// </summary>
            internal UtilFs.Collections.TypedIndexArray<PeriodValidationErrors> _periodValidationErrors;
            internal Da.Shared.CurCumChartData _overallCurCumChartData;
            /// <summary>
            /// Four counters read by equality, hashing and HasImportNotifications. No range check
            /// is made, so negative values are stored as given.
            /// </summary>
            internal int _totalNumResourceDependentActivities;
            internal int _totalNumSnapshotsWithResourceDependentActivities;
            internal int _totalNumUnalignedActivities;
            internal int _totalNumSnapshotsWithUnalignedActivities;
            public string datasetName
            {
                get
                {
                    return this._datasetName;
                }
            }

            public UtilFs.Collections.TypedIndexArray<PeriodValidationErrors> periodValidationErrors
            {
                get
                {
                    return this._periodValidationErrors;
                }
            }

            public Da.Shared.CurCumChartData overallCurCumChartData
            {
                get
                {
                    return this._overallCurCumChartData;
                }
            }

            public int totalNumResourceDependentActivities
            {
                get
                {
                    return this._totalNumResourceDependentActivities;
                }
            }

            public int totalNumSnapshotsWithResourceDependentActivities
            {
                get
                {
                    return this._totalNumSnapshotsWithResourceDependentActivities;
                }
            }

            public int totalNumUnalignedActivities
            {
                get
                {
                    return this._totalNumUnalignedActivities;
                }
            }

            public int totalNumSnapshotsWithUnalignedActivities
            {
                get
                {
                    return this._totalNumSnapshotsWithUnalignedActivities;
                }
            }

            /// <summary>
            /// Stores every argument as passed, without validation. A null datasetName is accepted
            /// and hashes as 0.
            /// </summary>
            public ProjectOverviewData(string datasetName, UtilFs.Collections.TypedIndexArray<PeriodValidationErrors> periodValidationErrors, Da.Shared.CurCumChartData overallCurCumChartData, int totalNumResourceDependentActivities, int totalNumSnapshotsWithResourceDependentActivities, int totalNumUnalignedActivities, int totalNumSnapshotsWithUnalignedActivities)
            {
                this._datasetName = datasetName;
                this._periodValidationErrors = periodValidationErrors;
                this._overallCurCumChartData = overallCurCumChartData;
                this._totalNumResourceDependentActivities = totalNumResourceDependentActivities;
                this._totalNumSnapshotsWithResourceDependentActivities = totalNumSnapshotsWithResourceDependentActivities;
                this._totalNumUnalignedActivities = totalNumUnalignedActivities;
                this._totalNumSnapshotsWithUnalignedActivities = totalNumSnapshotsWithUnalignedActivities;
            }

            /// <summary>
            /// Uses F# structured formatting (%+A), so the text lists the fields with their values.
            /// The format object is rebuilt on every call.
            /// </summary>
            public override string ToString()
            {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<ProjectOverviewData, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<ProjectOverviewData, string>, Microsoft.FSharp.Core.Unit, string, string>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Folds the fields from the last counter back to datasetName. Each step computes h = C
            /// + (fieldHash + (h &lt;&lt; 6) + (h &gt;&gt; 2)), where C is the fixed constant
            /// shown. Starting from h = 0, both shifts are 0, so the first step gives C +
            /// totalNumSnapshotsWithUnalignedActivities, for example C + 3. The period array is
            /// hashed through the F# generic hasher with comp.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int hashCode = 0;
                    hashCode = -1640531527 + (this._totalNumSnapshotsWithUnalignedActivities + ((hashCode << 6) + (hashCode >> 2)));
                    hashCode = -1640531527 + (this._totalNumUnalignedActivities + ((hashCode << 6) + (hashCode >> 2)));
                    hashCode = -1640531527 + (this._totalNumSnapshotsWithResourceDependentActivities + ((hashCode << 6) + (hashCode >> 2)));
                    hashCode = -1640531527 + (this._totalNumResourceDependentActivities + ((hashCode << 6) + (hashCode >> 2)));
                    hashCode = -1640531527 + (this._overallCurCumChartData.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
                    hashCode = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this._periodValidationErrors) + ((hashCode << 6) + (hashCode >> 2)));
                    // A null datasetName contributes 0 instead of throwing; other names use
                    // string.GetHashCode.
                    hashCode = -1640531527 + ((this._datasetName == null ? 0 : this._datasetName.GetHashCode()) + ((hashCode << 6) + (hashCode >> 2)));
                    return hashCode;
                }
                return 0;
            }

            /// <summary>
            /// Hashes with the F# generic equality comparer passed as comp.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// Checks fields in declaration order and returns false at the first mismatch. Only the
            /// period array comparison uses comp; the name is compared ordinally with string.Equals
            /// and the chart data with its own Equals. An argument that is not a
            /// ProjectOverviewData, null included, gives false.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is ProjectOverviewData)
                    {
                        ProjectOverviewData that = (ProjectOverviewData)obj;
                        if (string.Equals(this._datasetName, that._datasetName))
                        {
                            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this._periodValidationErrors, that._periodValidationErrors))
                            {
                                if (this._overallCurCumChartData.Equals(that._overallCurCumChartData))
                                {
                                    if (this._totalNumResourceDependentActivities == that._totalNumResourceDependentActivities)
                                    {
                                        if (this._totalNumSnapshotsWithResourceDependentActivities == that._totalNumSnapshotsWithResourceDependentActivities)
                                        {
                                            if (this._totalNumUnalignedActivities == that._totalNumUnalignedActivities)
                                            {
                                                return this._totalNumSnapshotsWithUnalignedActivities == that._totalNumSnapshotsWithUnalignedActivities;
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
            /// True when at least one resource-dependent or unaligned activity was counted. For
            /// example, counts of 0 and 2 give true, and 0 and 0 give false. The two snapshot
            /// counters are never consulted.
            /// </summary>
            public bool HasImportNotifications
            {
                get
                {
                    if (totalNumResourceDependentActivities > 0)
                        return true;
                    if (totalNumUnalignedActivities > 0)
                        return true;
                    return false;
                }
            }

            /// <summary>
            /// Same field order as the comparer overload, but the period arrays go through F#
            /// generic equality with no comparer passed. A null argument returns false.
            /// </summary>
            public bool Equals(ProjectOverviewData obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(this._datasetName, obj._datasetName))
                        {
                            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<UtilFs.Collections.TypedIndexArray<PeriodValidationErrors>>(this._periodValidationErrors, obj._periodValidationErrors))
                            {
                                if (this._overallCurCumChartData.Equals(obj._overallCurCumChartData))
                                {
                                    if (this._totalNumResourceDependentActivities == obj._totalNumResourceDependentActivities)
                                    {
                                        if (this._totalNumSnapshotsWithResourceDependentActivities == obj._totalNumSnapshotsWithResourceDependentActivities)
                                        {
                                            if (this._totalNumUnalignedActivities == obj._totalNumUnalignedActivities)
                                            {
                                                return this._totalNumSnapshotsWithUnalignedActivities == obj._totalNumSnapshotsWithUnalignedActivities;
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
            /// The as cast turns null or a foreign type into false before the typed Equals runs.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                ProjectOverviewData that = obj as ProjectOverviewData;
                if (that != null)
                {
                    return Equals(that);
                }
                return false;
            }
        }
        /// <summary>
        /// Results of the validation checks for one period. Each field is an FSharpValueOption,
        /// where ValueNone means no error of that kind is recorded and ValueSome carries the
        /// details. The type supports equality, hashing and ordering, so values of it can be
        /// compared, sorted or used as keys.
        /// </summary>
        [Serializable]
        public sealed class PeriodValidationErrors : IEquatable<PeriodValidationErrors>, System.Collections.IStructuralEquatable, IComparable<PeriodValidationErrors>, IComparable, System.Collections.IStructuralComparable
        {
            /// <summary>
            /// These three impact errors, in this order, are the first fields consulted by
            /// CompareTo and Equals.
            /// </summary>
            internal Microsoft.FSharp.Core.FSharpValueOption<ImpactValidationError> _progressNetImpactError;
            internal Microsoft.FSharp.Core.FSharpValueOption<ImpactValidationError> _revisionNetImpactError;
            internal Microsoft.FSharp.Core.FSharpValueOption<ImpactValidationError> _overallNetImpactError;
            /// <summary>
            /// Start and finish date errors share the XerDateValidationError payload type.
            /// </summary>
            internal Microsoft.FSharp.Core.FSharpValueOption<XerDateValidationError> _startDateXerError;
            internal Microsoft.FSharp.Core.FSharpValueOption<XerDateValidationError> _finishDateXerError;

            /// <summary>
            /// Last field in declaration order, so the hash folds it first.
            /// </summary>
            internal Microsoft.FSharp.Core.FSharpValueOption<DateAligmentValidationError> _finishDateAlignmentError;
            public Microsoft.FSharp.Core.FSharpValueOption<ImpactValidationError> progressNetImpactError
            {
                get
                {
                    return this._progressNetImpactError;
                }
            }

            public Microsoft.FSharp.Core.FSharpValueOption<ImpactValidationError> revisionNetImpactError
            {
                get
                {
                    return this._revisionNetImpactError;
                }
            }

            public Microsoft.FSharp.Core.FSharpValueOption<ImpactValidationError> overallNetImpactError
            {
                get
                {
                    return this._overallNetImpactError;
                }
            }

            public Microsoft.FSharp.Core.FSharpValueOption<XerDateValidationError> startDateXerError
            {
                get
                {
                    return this._startDateXerError;
                }
            }

            public Microsoft.FSharp.Core.FSharpValueOption<XerDateValidationError> finishDateXerError
            {
                get
                {
                    return this._finishDateXerError;
                }
            }

            public Microsoft.FSharp.Core.FSharpValueOption<DateAligmentValidationError> finishDateAlignmentError
            {
                get
                {
                    return this._finishDateAlignmentError;
                }
            }

            /// <summary>
            /// Stores the six options as passed; any mix of ValueNone and ValueSome is allowed.
            /// </summary>
            public PeriodValidationErrors(Microsoft.FSharp.Core.FSharpValueOption<ImpactValidationError> progressNetImpactError, Microsoft.FSharp.Core.FSharpValueOption<ImpactValidationError> revisionNetImpactError, Microsoft.FSharp.Core.FSharpValueOption<ImpactValidationError> overallNetImpactError, Microsoft.FSharp.Core.FSharpValueOption<XerDateValidationError> startDateXerError, Microsoft.FSharp.Core.FSharpValueOption<XerDateValidationError> finishDateXerError, Microsoft.FSharp.Core.FSharpValueOption<DateAligmentValidationError> finishDateAlignmentError)
            {
                this._progressNetImpactError = progressNetImpactError;
                this._revisionNetImpactError = revisionNetImpactError;
                this._overallNetImpactError = overallNetImpactError;
                this._startDateXerError = startDateXerError;
                this._finishDateXerError = finishDateXerError;
                this._finishDateAlignmentError = finishDateAlignmentError;
            }

            /// <summary>
            /// Prints the options through F# %+A formatting, which shows each one as ValueNone or
            /// ValueSome with its payload.
            /// </summary>
            public override string ToString()
            {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<PeriodValidationErrors, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<PeriodValidationErrors, string>, Microsoft.FSharp.Core.Unit, string, string>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders lexicographically. progressNetImpactError decides unless it ties, then
            /// revisionNetImpactError decides, then Report.compareValidationErrorsAfterRevision
            /// settles the remaining fields. Under the F# generic comparer ValueNone sorts before
            /// any ValueSome, so a period with no progress error sorts ahead of one with an error.
            /// A null argument makes this instance greater (1).
            /// </summary>
            public int CompareTo(PeriodValidationErrors obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        System.Collections.IComparer comp;
                        int i;
                        comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        i = this._progressNetImpactError.CompareTo(obj._progressNetImpactError, comp);
                        // Any nonzero result ends the comparison; only 0 moves on to the next
                        // field.
                        if (i < 0)
                        {
                            return i;
                        }
                        else if (i > 0)
                        {
                            return i;
                        }
                        i = this._revisionNetImpactError.CompareTo(obj._revisionNetImpactError, comp);
                        if (i < 0)
                        {
                            return i;
                        }
                        else if (i > 0)
                        {
                            return i;
                        }
                        return Report.compareValidationErrorsAfterRevision(this, obj, null);
                    }
                    else
                    {
                        return 1;
                    }
                }
                else if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }

            /// <summary>
            /// Casts directly, so an argument of another type throws InvalidCastException, while
            /// null casts and compares as smaller.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((PeriodValidationErrors)obj);
            }

            /// <summary>
            /// Same start as the typed overload but with the caller's comparer. After the revision
            /// comparison it passes c on to Report.compareValidationErrorsAfterRevisionWith, which
            /// returns the final result. A non-PeriodValidationErrors argument throws at the cast.
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp)
            {
                PeriodValidationErrors other = (PeriodValidationErrors)obj;
                if (this != null)
                {
                    if (other != null)
                    {
                        int c;
                        c = this._progressNetImpactError.CompareTo(other._progressNetImpactError, comp);
                        if (c < 0)
                        {
                            return c;
                        }
                        else if (c > 0)
                        {
                            return c;
                        }
                        c = this._revisionNetImpactError.CompareTo(other._revisionNetImpactError, comp);
                        if (c < 0)
                        {
                            return c;
                        }
                        return Report.compareValidationErrorsAfterRevisionWith(comp, this, other, c, null);
                    }
                    else
                    {
                        return 1;
                    }
                }
                else if (other != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }

            /// <summary>
            /// Same fold as ProjectOverviewData, running from finishDateAlignmentError back to
            /// progressNetImpactError. Each option hashes itself through comp, so ValueNone and
            /// ValueSome fields contribute different values.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int hashCode = 0;
                    hashCode = -1640531527 + (this._finishDateAlignmentError.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
                    hashCode = -1640531527 + (this._finishDateXerError.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
                    hashCode = -1640531527 + (this._startDateXerError.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
                    hashCode = -1640531527 + (this._overallNetImpactError.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
                    hashCode = -1640531527 + (this._revisionNetImpactError.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
                    hashCode = -1640531527 + (this._progressNetImpactError.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
                    return hashCode;
                }
                return 0;
            }

            /// <summary>
            /// Supplies the F# generic equality comparer as comp.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Hands the whole field comparison to Report.validationErrorsEqualWith, passing the
            /// caller's comparer.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    return Report.validationErrorsEqualWith(this, obj, comp, null);
                }
                else
                {
                    return obj == null;
                }
            }

            /// <summary>
            /// Compares all six options in declaration order with F# generic equality and stops at
            /// the first difference. Two ValueNone fields are equal; ValueNone against ValueSome is
            /// not. A null argument gives false.
            /// </summary>
            public bool Equals(PeriodValidationErrors obj)
            {
                if (this != null)
                {
                    if (!(obj != null))
                    {
                        return false;
                    }
                    else
                    {

                        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpValueOption<ImpactValidationError>>(this._progressNetImpactError, obj._progressNetImpactError))
                        {
                            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpValueOption<ImpactValidationError>>(this._revisionNetImpactError, obj._revisionNetImpactError))
                            {
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpValueOption<ImpactValidationError>>(this._overallNetImpactError, obj._overallNetImpactError))
                                {
                                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpValueOption<XerDateValidationError>>(this._startDateXerError, obj._startDateXerError))
                                    {
                                        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpValueOption<XerDateValidationError>>(this._finishDateXerError, obj._finishDateXerError))
                                        {
                                            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpValueOption<DateAligmentValidationError>>(this._finishDateAlignmentError, obj._finishDateAlignmentError);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return obj == null;
                }
            }

            /// <summary>
            /// The as cast returns false for null or another type before the typed Equals runs.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                PeriodValidationErrors that = obj as PeriodValidationErrors;
                if (that != null)
                {
                    return Equals(that);
                }
                return false;
            }
        }
        /// <summary>
        /// Describes one impact validation error by two dates and an expected span in whole
        /// minutes. Equality, hashing and ordering all use exactly these three fields and nothing
        /// else.
        /// </summary>
        [Serializable]
        public sealed class ImpactValidationError : IEquatable<ImpactValidationError>, System.Collections.IStructuralEquatable, IComparable<ImpactValidationError>, IComparable, System.Collections.IStructuralComparable
        {
            internal DateTime _date1;
            internal DateTime _date2;

            /// <summary>
            /// Stored as int minutes with no sign or range check.
            /// </summary>
            internal int _expectedTimeSpanMinutes;

            public DateTime date1
            {
                get
                {
                    return this._date1;
                }
            }

            public DateTime date2
            {
                get
                {
                    return this._date2;
                }
            }

            public int expectedTimeSpanMinutes
            {
                get
                {
                    return this._expectedTimeSpanMinutes;
                }
            }

            /// <summary>
            /// Keeps both dates as given; the constructor does not require date1 to precede date2.
            /// </summary>
            public ImpactValidationError(DateTime date1, DateTime date2, int expectedTimeSpanMinutes)
            {
                this._date1 = date1;
                this._date2 = date2;
                this._expectedTimeSpanMinutes = expectedTimeSpanMinutes;
            }

            public override string ToString()
            {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<ImpactValidationError, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<ImpactValidationError, string>, Microsoft.FSharp.Core.Unit, string, string>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by date1, then date2, then expectedTimeSpanMinutes. DateTime.Compare looks
            /// only at ticks and ignores Kind, so a UTC and a local value with equal ticks tie. For
            /// example, equal dates with spans 60 and 90 give -1. A null argument gives 1.
            /// </summary>
            public int CompareTo(ImpactValidationError obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int i;
                        i = DateTime.Compare(this._date1, obj._date1);
                        if (i < 0)
                        {
                            return i;
                        }
                        else if (i > 0)
                        {
                            return i;
                        }
                        i = DateTime.Compare(this._date2, obj._date2);
                        if (i < 0)
                        {
                            return i;
                        }
                        else if (i > 0)
                        {
                            return i;
                        }
                        // Returns exactly -1, 0 or 1. Comparing rather than subtracting cannot
                        // overflow, even for values such as int.MinValue.
                        return (this._expectedTimeSpanMinutes > obj._expectedTimeSpanMinutes) ? 1 : this._expectedTimeSpanMinutes < obj._expectedTimeSpanMinutes ? -1 : 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }

            public int CompareTo(object obj)
            {
                // A direct cast: a foreign type throws InvalidCastException, and null compares as
                // smaller.
                return this.CompareTo((ImpactValidationError)obj);
            }

            /// <summary>
            /// comp is accepted but not used. The dates and minutes are compared directly, so the
            /// result matches the typed overload.
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp)
            {
                ImpactValidationError other = (ImpactValidationError)obj;
                if (this != null)
                {
                    if (other != null)
                    {
                        int c;
                        c = DateTime.Compare(this._date1, other._date1);
                        if (c < 0)
                        {
                            return c;
                        }
                        else if (c > 0)
                        {
                            return c;
                        }
                        c = DateTime.Compare(this._date2, other._date2);
                        if (c < 0)
                        {
                            return c;
                        }
                        else if (c > 0)
                        {
                            return c;
                        }
                        return (this._expectedTimeSpanMinutes > other._expectedTimeSpanMinutes) ? 1 : this._expectedTimeSpanMinutes < other._expectedTimeSpanMinutes ? -1 : 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else if (other != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }


            /// <summary>
            /// Folds expectedTimeSpanMinutes first, then date2, then date1, with the same step as
            /// the other types; the dates hash through the F# generic hasher with comp.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int hashCode = 0;
                    hashCode = -1640531527 + (this._expectedTimeSpanMinutes + ((hashCode << 6) + (hashCode >> 2)));
                    hashCode = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this._date2) + ((hashCode << 6) + (hashCode >> 2)));
                    hashCode = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this._date1) + ((hashCode << 6) + (hashCode >> 2)));
                    return hashCode;
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// DateTime.Equals also compares ticks only, so Kind never affects equality. comp is
            /// not used, and a non-ImpactValidationError argument gives false.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj is ImpactValidationError)
                    {
                        ImpactValidationError that = (ImpactValidationError)obj;
                        if (this._date1.Equals(that._date1))
                        {
                            if (this._date2.Equals(that._date2))
                            {
                                return this._expectedTimeSpanMinutes == that._expectedTimeSpanMinutes;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return obj == null;
                }
            }

            /// <summary>
            /// Typed check of the same three fields in the same order; a null argument gives false.
            /// </summary>
            public bool Equals(ImpactValidationError obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (this._date1.Equals(obj._date1))
                        {
                            if (this._date2.Equals(obj._date2))
                            {
                                return this._expectedTimeSpanMinutes == obj._expectedTimeSpanMinutes;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return obj == null;
                }
            }

            /// <summary>
            /// The as cast sends null or a foreign type to false; otherwise the typed Equals
            /// decides.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                ImpactValidationError that = obj as ImpactValidationError;
                if (that != null)
                {
                    return Equals(that);
                }
                return false;
            }
        }

        public sealed partial class DateAligmentValidationError : IEquatable<DateAligmentValidationError>, System.Collections.IStructuralEquatable, IComparable<DateAligmentValidationError>, IComparable, System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Routes object equality to the typed Equals; null or any other type gives false.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                DateAligmentValidationError that = obj as DateAligmentValidationError;
                if (that != null)
                {
                    return Equals(that);
                }
                return false;
            }
        }
    }
}
