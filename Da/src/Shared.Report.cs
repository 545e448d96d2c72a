/*
 * View-facing data of the Report screen and its Excel export: the timescale range shown, the
 * zoom of an activity timeline, the text fragments of a period's date range, and the data the
 * cumulative chart, the impact chart and an activity's timeline bar are drawn from.
 */
using System;
using System.Collections;

namespace Da.Shared
{
    /// <summary>The dates a timescale spans.</summary>
    [Serializable]
    public sealed record TimescaleRange(DateTime start, DateTime finish) : IStructuralEquatable
    {
        /// <summary>The range shown where no period gives one: one day.</summary>
        public static TimescaleRange day { get; } = new(DateTime.MinValue, DateTime.MinValue.AddDays(1.0));

        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }

    /// <summary>The visible part of an activity timeline, as fractions of its width and height; (0, 1, 0, 1) shows it whole.</summary>
    [Serializable]
    public sealed record ActivityTimelineTransform(double visibleStartFraction, double visibleFinishFraction, double visibleTopFraction, double visibleBottomFraction) : IStructuralEquatable
    {
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }

    /// <summary>What the tool tip over an activity timeline shows: the activity and the date under the cursor.</summary>
    [Serializable]
    public sealed record ActivityTimelineToolTipData(string activityCode, DateTime date);

    public enum TextFragmentEmphasis
    {
        Normal,
        Subtle
    }

    /// <summary>A piece of a text drawn with one emphasis.</summary>
    [Serializable]
    public sealed record TextFragment(string text, TextFragmentEmphasis emphasis);

    /// <summary>
    /// An activity's bar on a period's timeline, in fractions of the period: its remaining work at
    /// the period's start and at its finish, and the part of the period it progressed in
    /// (NaN where it has none).
    /// </summary>
    [Serializable]
    public sealed record ActivityTimelineData(double startAtStartFraction, double finishAtStartFraction, double startAtFinishFraction, double finishAtFinishFraction, double progressStartFraction, double progressFinishFraction) : IStructuralEquatable
    {
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }

    /// <summary>
    /// The overview chart: for each period (its finish date), the change of the target finish in
    /// that period (current) and since the first snapshot (cumulative), in days.
    /// </summary>
    [Serializable]
    public sealed record CurCumChartData(DateTime[] periodFinishes, double[] currentImpactDays, double[] cumulativeImpactDays) : IStructuralEquatable
    {
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }

    /// <summary>A period's impact chart: the change of the target finish since the period's start, in days, at the given dates.</summary>
    [Serializable]
    public sealed record ImpactChartData(DateTime periodStart, DateTime periodFinish, DateTime[] dates, double[] impactDays) : IStructuralEquatable
    {
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
        public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    }
}
