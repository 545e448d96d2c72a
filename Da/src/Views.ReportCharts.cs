/*
 * WPF elements of the Report screen and of the images its Excel export renders: the cumulative
 * chart, a period's impact chart, the timescale and the period table's legend. Each draws its data
 * in OnRender, in the plainest form.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Da.Shared;

namespace Da.Views
{
    public static class GanttControlGeometry
    {
        /// <summary>What an activity's timeline tile is drawn from: its timeline in fractions of the period, and the period's length in days (reused from a pool).</summary>
        public sealed class ComputeTileGeometryArgs
        {
            public ActivityTimelineData data;
            public double periodDays;
        }
    }

    static class ChartDrawing
    {
        internal static readonly Typeface typeface = new("Segoe UI");

        internal static FormattedText text(string s, double size, Brush brush) =>
            new(s, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, size, brush, 1.0);

        /// <summary>
        /// Maps value linearly from the range min..max onto from..to, which may run downward as the
        /// charts' y axes do. For example, scale(5, 0, 10, 100, 0) gives 50. When min equals max it
        /// returns from rather than dividing by zero.
        /// </summary>
        internal static double scale(double value, double min, double max, double from, double to) =>
            max == min ? from : from + (value - min) / (max - min) * (to - from);
    }

    /// <summary>Bars of each period's change of the target finish and a line of the cumulative change.</summary>
    public class CurCumChart : FrameworkElement
    {
        public CurCumChartData Data { get; set; }

        protected override void OnRender(DrawingContext dc)
        {
            // With no periods there is nothing to scale or draw, and Min and Max below would throw
            // on an empty sequence.
            if (Data == null || Data.currentImpactDays.Length == 0)
                return;
            double w = ActualWidth, h = ActualHeight, n = Data.currentImpactDays.Length;
            // Zero is appended to the values so that the zero baseline always lies between min and
            // max. Both the bars and the baseline start from y(0).
            var all = Data.currentImpactDays.Concat(Data.cumulativeImpactDays).Append(0.0).ToArray();
            double min = all.Min(), max = all.Max();
            // Value max maps to 10 px from the top and min to h - 20, leaving a 20 px strip at the
            // bottom for the period labels drawn at h - 16.
            double y(double v) => ChartDrawing.scale(v, min, max, h - 20, 10);
            // Each period gets an equal slot of width. For example, w = 400 and n = 4 give 100 px
            // slots, so period 1's bar spans x 125 to 175 and its cumulative point sits at x 150.
            var slot = w / n;
            var cumulative = new StreamGeometry();
            using (var g = cumulative.Open())
                for (var i = 0; i < n; i++)
                {
                    var cur = Data.currentImpactDays[i];
                    // A Rect built from two points takes whichever is higher as its top, so
                    // negative changes draw downward from the baseline. Delays (cur >= 0) are red
                    // and recoveries are green.
                    dc.DrawRectangle(cur >= 0 ? Brushes.IndianRed : Brushes.SeaGreen, null, new Rect(new Point(slot * i + slot * 0.25, y(0)), new Point(slot * i + slot * 0.75, y(cur))));
                    var p = new Point(slot * (i + 0.5), y(Data.cumulativeImpactDays[i]));
                    // The first point opens an unfilled, open figure, and each later period's
                    // cumulative value extends the line.
                    if (i == 0) g.BeginFigure(p, false, false); else g.LineTo(p, true, false);
                    dc.DrawText(ChartDrawing.text(Data.periodFinishes[i].ToString("MMM d"), 11, Brushes.Gray), new Point(slot * i + 4, h - 16));
                }
            dc.DrawGeometry(null, new Pen(Brushes.Black, 2), cumulative);
            dc.DrawLine(new Pen(Brushes.Gray, 1), new Point(0, y(0)), new Point(w, y(0)));
        }
    }

    /// <summary>A step line of the change of the target finish over a period.</summary>
    public class ImpactChart : FrameworkElement
    {
        public ImpactChartData Data { get; set; }
        public double ChartStartOffsetX { get; set; }
        public double ChartFinishOffsetX { get; set; }

        protected override void OnRender(DrawingContext dc)
        {
            if (Data == null || Data.dates.Length == 0)
                return;
            double h = ActualHeight, x0 = ChartStartOffsetX, x1 = ActualWidth - ChartFinishOffsetX;
            // Zero is kept inside min..max so that the baseline at y(0) is always within the chart
            // height.
            double min = Math.Min(0.0, Data.impactDays.Min()), max = Math.Max(0.0, Data.impactDays.Max());
            // Dates are placed by their ticks between the period's start and finish, inside the
            // horizontal offsets x0..x1.
            double x(DateTime d) => ChartDrawing.scale(d.Ticks, Data.periodStart.Ticks, Data.periodFinish.Ticks, x0, x1);
            double y(double v) => ChartDrawing.scale(v, min, max, h - 5, 5);
            var line = new StreamGeometry();
            using (var g = line.Open())
            {
                // The line begins at the period start at zero change.
                g.BeginFigure(new Point(x0, y(0)), false, false);
                for (var i = 0; i < Data.dates.Length; i++)
                {
                    // This makes a step. The line runs flat at the previous value (zero before the
                    // first date) to the date, then rises or falls to the new value at that date.
                    // For example, impacts [2, 3] give (x0,0), (d1,0), (d1,2), (d2,2), (d2,3),
                    // then (x1,3).
                    g.LineTo(new Point(x(Data.dates[i]), i == 0 ? y(0) : y(Data.impactDays[i - 1])), true, false);
                    g.LineTo(new Point(x(Data.dates[i]), y(Data.impactDays[i])), true, false);
                }
                // After the last date, the line holds the final change flat to the period's finish
                // edge.
                g.LineTo(new Point(x1, y(Data.impactDays[^1])), true, false);
            }
            dc.DrawLine(new Pen(Brushes.LightGray, 1), new Point(x0, y(0)), new Point(x1, y(0)));
            dc.DrawGeometry(null, new Pen(Brushes.IndianRed, 2), line);
            // The final change is printed just past the right edge, with a sign on positives, for
            // example "+2.5 d", "-3 d" or "0 d".
            dc.DrawText(ChartDrawing.text(Data.impactDays[^1].ToString("+0.#;-0.#;0") + " d", 12, Brushes.Black), new Point(x1 + 4, y(Data.impactDays[^1]) - 8));
        }
    }

    /// <summary>Two rows of a date scale over a range: months above days (or below, inverted).</summary>
    public class TimescaleControl : FrameworkElement
    {
        public TimescaleRange Range { get; set; }
        public double RangeStartOffset { get; set; }
        public double RangeFinishOffset { get; set; }
        public bool InvertRows { get; set; }
        public double PrimaryRowHeightFraction { get; set; } = 0.5;

        /// <summary>
        /// The control asks for a fixed 36 px height. It takes 300 px of width when the layout
        /// offers unbounded width.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize) =>
            new(double.IsInfinity(availableSize.Width) ? 300 : availableSize.Width, 36);

        protected override void OnRender(DrawingContext dc)
        {
            // An empty or reversed range has no scale to draw.
            if (Range == null || Range.finish <= Range.start)
                return;
            double x0 = RangeStartOffset, x1 = ActualWidth - RangeFinishOffset, h = ActualHeight;
            double primaryHeight = h * PrimaryRowHeightFraction;
            // The month row sits at the top, or at the bottom when InvertRows is set. The day row
            // takes the rest of the height.
            double primaryTop = InvertRows ? h - primaryHeight : 0, secondaryTop = InvertRows ? 0 : primaryHeight;
            double x(DateTime d) => ChartDrawing.scale(d.Ticks, Range.start.Ticks, Range.finish.Ticks, x0, x1);
            var pen = new Pen(Brushes.LightGray, 1);
            var days = (Range.finish - Range.start).TotalDays;
            // Day marks thin out as the range grows: every day up to 31 days, every 7th day up to
            // 180 days, and every 30th day beyond that. A 90-day range, for example, marks every
            // 7th day.
            var step = days <= 31 ? 1 : days <= 180 ? 7 : 30;
            for (var d = Range.start.Date; d <= Range.finish; d = d.AddDays(1))
            {
                // A month mark is drawn on each first of the month and on the range's first date.
                // It is clamped to x0, because the start date's midnight can fall left of a range
                // that starts later in that day.
                if (d.Day == 1 || d == Range.start.Date)
                {
                    dc.DrawLine(pen, new Point(Math.Max(x0, x(d)), primaryTop), new Point(Math.Max(x0, x(d)), primaryTop + primaryHeight));
                    dc.DrawText(ChartDrawing.text(d.ToString("MMM yyyy"), 10, Brushes.Black), new Point(Math.Max(x0, x(d)) + 2, primaryTop));
                }
                // Day marks are counted from the start date. A mark is skipped for a midnight
                // earlier than the range start, so no mark is drawn left of x0.
                if ((d - Range.start.Date).TotalDays % step == 0 && d >= Range.start)
                {
                    dc.DrawLine(pen, new Point(x(d), secondaryTop), new Point(x(d), secondaryTop + h - primaryHeight));
                    dc.DrawText(ChartDrawing.text(d.Day.ToString(), 9, Brushes.Gray), new Point(x(d) + 2, secondaryTop));
                }
            }
        }
    }

    /// <summary>The period table's legend; its DataContext's showNearCritical (0 or 1) is the near-critical entry's opacity.</summary>
    public class ReportControlPeriodTableLegend : StackPanel
    {
        public ReportControlPeriodTableLegend()
        {
            Orientation = Orientation.Horizontal;
            Background = Brushes.White;
            add(new Rectangle { Width = 14, Height = 8, Fill = Brushes.IndianRed }, "Critical");
            var nearCritical = add(new Rectangle { Width = 14, Height = 8, Fill = Brushes.Orange }, "Near-critical");
            // The binding is set on the whole entry, swatch and label together. A showNearCritical
            // of 0 therefore hides the entry while keeping its place in the row.
            nearCritical.SetBinding(OpacityProperty, new Binding("showNearCritical"));
            add(new Rectangle { Width = 14, Height = 8, Fill = Brushes.SteelBlue }, "Non-critical");
            add(new Ellipse { Width = 12, Height = 12, Fill = Brushes.Green }, "Added to the driving path");
            add(new Ellipse { Width = 12, Height = 12, Fill = Brushes.Red }, "Removed from the driving path");
        }

        /// <summary>
        /// Each entry is a swatch followed by its label in a horizontal panel appended to the
        /// legend. The panel is returned so that callers can bind on it.
        /// </summary>
        StackPanel add(Shape swatch, string label)
        {
            var item = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(4, 2, 8, 2) };
            swatch.Margin = new Thickness(0, 0, 4, 0);
            swatch.VerticalAlignment = VerticalAlignment.Center;
            item.Children.Add(swatch);
            item.Children.Add(new TextBlock { Text = label, FontSize = 11 });
            Children.Add(item);
            return item;
        }
    }
}
