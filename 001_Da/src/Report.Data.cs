/*
 * Report: the records' missing pieces (ActivityLabel, TrimmedPathsSummary, the equality helpers
 * cvn…cwa that the records call, ReportDataVM's event) and the builder of ReportData.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Da
{
    public static partial class Report
    {
        /// <summary>An activity on a driving path: its code and its name.</summary>
        [Serializable]
        public readonly record struct ActivityLabel<TId, TName>(TId actId, TName actName);

        /// <summary>The driving paths left out of a long list: the last one's name and finish, how many, the first one's name and start.</summary>
        [Serializable]
        public sealed record TrimmedPathsSummary<TLastName, TLastFinish, TCount, TFirstName, TFirstStart>(TLastName lastTrimmedPathName, TLastFinish lastTrimmedPathFinish, TCount numTrimmedPaths, TFirstName firstTrimmedPathName, TFirstStart firstTrimmedPathStart);

        public partial class ReportDataVM
        {
            public ReportDataVM()
            {
                ev = new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();
                currentTransform = new Shared.ActivityTimelineTransform(0.0, 1.0, 0.0, 1.0);
                currentRange = Shared.TimescaleRange.day;
            }

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { ev.Publish.AddHandler(value); }
                remove { ev.Publish.RemoveHandler(value); }
            }
        }

        public abstract partial class LoadedReportSection
        {
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
            public int GetHashCode(IEqualityComparer comp) => GetHashCode();
            public int CompareTo(object obj, IComparer comp) => CompareTo(obj);
        }

        static int compareFields(IComparer comp, object[] xs, object[] ys)
        {
            for (var i = 0; i < xs.Length; i++)
            {
                var c = GenericComparisonWithComparerIntrinsic(comp, xs[i], ys[i]);
                if (c != 0)
                    return c;
            }
            return 0;
        }

        static bool fieldsEqual(IEqualityComparer comp, object[] xs, object[] ys)
        {
            for (var i = 0; i < xs.Length; i++)
                if (!(comp == null ? GenericEqualityERIntrinsic(xs[i], ys[i]) : GenericEqualityWithComparerIntrinsic(comp, xs[i], ys[i])))
                    return false;
            return true;
        }

        static int hashFields(IEqualityComparer comp, object[] xs)
        {
            var hash = 0;
            for (var i = xs.Length - 1; i >= 0; i--)
                hash = -1640531527 + (GenericHashWithComparerIntrinsic(comp, xs[i]) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        static object[] lastValidationFields(PeriodValidationErrors e) =>
            new object[] { e._overallNetImpactError, e._startDateXerError, e._finishDateXerError, e._finishDateAlignmentError };

        internal static int cvn(PeriodValidationErrors @this, PeriodValidationErrors obj, Unit unitVar) =>
            compareFields(LanguagePrimitives.GenericComparer, lastValidationFields(@this), lastValidationFields(obj));

        internal static int cvo(IComparer comp, PeriodValidationErrors @this, PeriodValidationErrors that, int c, Unit unitVar) =>
            c != 0 ? c : compareFields(comp, lastValidationFields(@this), lastValidationFields(that));

        internal static bool cvp(PeriodValidationErrors @this, object obj, IEqualityComparer comp, Unit unitVar) =>
            obj is PeriodValidationErrors that
            && fieldsEqual(comp, new object[] { @this._progressNetImpactError, @this._revisionNetImpactError }, new object[] { that._progressNetImpactError, that._revisionNetImpactError })
            && fieldsEqual(comp, lastValidationFields(@this), lastValidationFields(that));

        static object[] activitySummaryFields(ActivitySummary s, int from) =>
            new object[] { s.cyk, s.cyl, s.cym, s.cyn, s.cyo, s.cyp, s.cyq, s.cyr, s.cys, s.cyt, s.cyu, s.cyv }[from..];

        internal static int cvq(IEqualityComparer comp, ActivitySummary @this, Unit unitVar) => hashFields(comp, activitySummaryFields(@this, 0));

        internal static bool cvr(ActivitySummary @this, ActivitySummary that, IEqualityComparer comp, Unit unitVar) =>
            fieldsEqual(comp, activitySummaryFields(@this, 4), activitySummaryFields(that, 4));

        internal static bool cvs(ActivitySummary @this, ActivitySummary that, Unit unitVar) =>
            fieldsEqual(null, activitySummaryFields(@this, 5), activitySummaryFields(that, 5));

        static object[] drivingPathFields(DrivingPathInfo p, int from) =>
            new object[] { p._id, p._start, p._finish, p._startIdx, p._finishIdx, p._startInstant, p._finishInstant, p._useBeforeNames, p._acts, p._orderDiffersFromPrevious }[from..];

        internal static int cvu(DrivingPathInfo @this, DrivingPathInfo obj, Unit unitVar) =>
            compareFields(LanguagePrimitives.GenericComparer, drivingPathFields(@this, 1), drivingPathFields(obj, 1));

        internal static int cvw(IComparer comp, DrivingPathInfo @this, DrivingPathInfo that, Unit unitVar) =>
            compareFields(comp, drivingPathFields(@this, 1), drivingPathFields(that, 1));

        internal static int cvx(IEqualityComparer comp, DrivingPathInfo @this, Unit unitVar) => hashFields(comp, drivingPathFields(@this, 0));

        internal static bool cvy(DrivingPathInfo @this, DrivingPathInfo that, IEqualityComparer comp, Unit unitVar) =>
            fieldsEqual(comp, drivingPathFields(@this, 2), drivingPathFields(that, 2));

        internal static bool cvz(DrivingPathInfo @this, DrivingPathInfo obj, Unit unitVar) =>
            fieldsEqual(null, drivingPathFields(@this, 0), drivingPathFields(obj, 0));

        internal static int cwa(PeriodSummaryDrivingPathsInfo @this, PeriodSummaryDrivingPathsInfo obj, Unit unitVar) =>
            obj == null ? 1 : @this.CompareTo(obj, LanguagePrimitives.GenericComparer);
    }
}
