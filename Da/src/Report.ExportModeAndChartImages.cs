/*
 * Defines the two ways a report can be exported and renders report charts into PNG images. An
 * export either writes every period into one file (Consolidated) or writes one file per period
 * into a directory (Separated). Each render method builds a WPF control off screen and gives it a
 * size with Measure, Arrange and UpdateLayout, without ever showing it in a window. It then draws
 * the control into a 96 DPI RenderTargetBitmap and writes the PNG bytes into the MemoryStream the
 * caller passes in. WPF controls have to be created on an STA thread, so these methods need one.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.CompilerServices;
using ClosedXML.Excel;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using System.Windows.Threading;
using System.IO;
using Da.Shared;
using Da.Views;
using static Da.Views.GanttControlGeometry;
using Microsoft.FSharp.Collections;
using System.Windows.Controls;

namespace Da {
    public static partial class Report {
        /// <summary>
        /// This class abstract different modes of exporting reports
        /// </summary>
        public abstract partial class ExportMode : IEquatable<ExportMode> {
            /// <summary>
            /// Will save all periods into a single file
            /// </summary>
            public class Consolidated : ExportMode {
                /// <summary>
                /// Target file that receives all periods; it is stored as passed, with no check for
                /// null, emptiness or existence.
                /// </summary>
                public string path { get; }
                /// <summary>
                /// The constructor is internal, so only code in this assembly can create this case.
                /// </summary>
                internal Consolidated(string path) => this.path = path;
            }
            /// <summary>
            /// Will save periods into separate files inside a directory
            /// </summary>
            public class Separated : ExportMode {
                /// <summary>
                /// Directory meant to hold one file per period; it is kept exactly as passed.
                /// </summary>
                public string directory { get; }
                /// <summary>
                /// The constructor is internal, like Consolidated's, so outside code cannot create
                /// this case directly.
                /// </summary>
                internal Separated(string directory) => this.directory = directory;
            }

            /// <summary>
            /// Two modes are equal only when they are the same case and their strings match under
            /// ordinal, case-sensitive comparison. For example, Separated("out") against
            /// Consolidated("out") fails at the kind check even though the strings agree. Any other
            /// pairing falls through to false.
            /// </summary>
            public bool Equals(ExportMode obj) {
                if (obj is null) return false;
                if ((this is Separated) != (obj is Separated)) return false;
                if (this is Consolidated c1 && obj is Consolidated c2) return c1.path == c2.path;
                if (this is Separated s1 && obj is Separated s2) return s1.directory == s2.directory;
                return false;
            }
            /// <summary>
            /// Sealed, so derived cases cannot change it. It forwards ExportMode arguments to the
            /// typed Equals and returns false for null or any other type.
            /// </summary>
            public sealed override bool Equals(object obj) {
                if (obj is ExportMode exportMode) return Equals(exportMode);
                return false;
            }
        }

        /// <summary>
        /// Draws the overall cumulative chart from the report overview at a fixed 1736 by 360 size.
        /// Measure, Arrange and the bitmap all use the same size, so the chart fills the image
        /// exactly.
        /// </summary>
        static void RenderCurCumChart(ReportData reportData, MemoryStream stream) {
            var chart = new CurCumChart { Data = reportData.overview.overallCurCumChartData };
            chart.Measure(new Size(1736, 360));
            chart.Arrange(new Rect(new Size(1736, 360)));
            chart.UpdateLayout();
            // At 96 DPI one device-independent unit is one pixel, so the layout size maps straight
            // onto the bitmap.
            var bitmap = new RenderTargetBitmap(1736, 360, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(chart);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }

        /// <summary>
        /// Renders the period's impact chart, inside a bordered light background, stacked above a
        /// timescale for the same period, at 1600 pixels wide. Both controls use the same 70-unit
        /// start and finish offsets, so their horizontal ranges line up.
        /// </summary>
        static void RenderImpactChart(PeriodData period, MemoryStream stream) {
            var chart = new ImpactChart {
                Data = period.impactChartData,
                ChartStartOffsetX = 70,
                ChartFinishOffsetX = 70,
                UseLayoutRounding = true,
                SnapsToDevicePixels = true,
                Margin = new Thickness(0, 6, 0, 5)
            };
            chart.Height = 150;
            var background = new SolidColorBrush(Color.FromRgb(252, 252, 252));
            var borderBrush = new SolidColorBrush(Color.FromRgb(238, 238, 238));
            var border = new Border {
                Background = background,
                BorderBrush = borderBrush,
                BorderThickness = new Thickness(0, 5, 0, 0),
                Margin = new Thickness(0, 2, 0, 0)
            };
            border.Child = chart;
            var timescale = new TimescaleControl {
                Range = new TimescaleRange(period.periodStart, period.periodFinish),
                RangeStartOffset = 70,
                RangeFinishOffset = 70,
                InvertRows = true,
                PrimaryRowHeightFraction = 0.4,
                Margin = new Thickness(0, 2, 0, 0)
            };
            var panel = new StackPanel { Orientation = Orientation.Vertical };
            panel.Children.Add(border);
            panel.Children.Add(timescale);
            // The height is unconstrained, so the panel reports its natural height and Arrange
            // then uses it. The bitmap rounds ActualHeight up, so a height of 181.4 becomes 182
            // pixels rather than losing the last row.
            panel.Measure(new Size(1600, double.PositiveInfinity));
            panel.Arrange(new Rect(new Size(1600, panel.DesiredSize.Height)));
            panel.UpdateLayout();
            var bitmap = new RenderTargetBitmap(1600, (int)Math.Ceiling(panel.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(panel);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }

        /// <summary>
        /// Renders a standalone timescale 330 pixels wide. It has no range offsets, its rows are
        /// not inverted, and the primary row takes half the height.
        /// </summary>
        static void RenderTimescale(TimescaleRange timescaleRange, MemoryStream stream) {
            var timescale = new TimescaleControl {
                Range = timescaleRange,
                RangeStartOffset = 0,
                RangeFinishOffset = 0,
                InvertRows = false,
                PrimaryRowHeightFraction = 0.5,
                Margin = new Thickness(0, 0, 0, 0)
            };
            // As with the impact chart, only the width is fixed and the height comes from layout,
            // rounded up at the bitmap.
            timescale.Measure(new Size(330, double.PositiveInfinity));
            timescale.Arrange(new Rect(new Size(330, timescale.DesiredSize.Height)));
            timescale.UpdateLayout();
            var bitmap = new RenderTargetBitmap(330, (int)Math.Ceiling(timescale.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(timescale);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }
}
