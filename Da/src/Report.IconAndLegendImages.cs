/*
 * Draws small report images with WPF off screen: an 18 by 18 green plus icon, a red cross icon of
 * the same size, and the period table legend at its natural size. Each image goes through the same
 * steps in order: Measure, Arrange and UpdateLayout, then a render into a 96 DPI
 * RenderTargetBitmap, then PNG encoding into a MemoryStream.
 */
namespace Da
{
  using Da.Views;
  using System;
  using System.IO;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;
  using System.Windows.Media.Imaging;
  using System.Windows.Shapes;

  public static partial class Report
  {
    /// <summary>
    /// Returns two new streams, the plus icon first and the minus icon second. The caller owns
    /// both; they are left open with the encoded PNG written in.
    /// </summary>
    internal static (MemoryStream, MemoryStream) CreatePlusMinusIcons() 
    {
      var plusIconStream = new MemoryStream();
      {
        // The two white strokes cross at the circle's centre (9,9), one horizontal and one
        // vertical, forming a plus.
        var icon = new Grid
        {
          Children =
          {
            new Ellipse { Width = 18, Height = 18, Fill = Brushes.Green },

            new Line { X1 = 4, Y1 = 9, X2 = 14, Y2 = 9, Stroke = Brushes.White, StrokeThickness = 2 },
            new Line { X1 = 9, Y1 = 4, X2 = 9, Y2 = 14, Stroke = Brushes.White, StrokeThickness = 2 }
          }
        };

        icon.Measure(new Size(18, 18));
        icon.Arrange(new Rect(new Size(18, 18)));
        icon.UpdateLayout();

        RenderTargetBitmap bitmap =
          new RenderTargetBitmap(18, 18, 96, 96, PixelFormats.Pbgra32);

        bitmap.Render(icon);

        PngBitmapEncoder encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        encoder.Save(plusIconStream);
      }

      var minusIconStream = new MemoryStream();
      {
        // The two strokes are diagonals, (5,5) to (13,13) and (5,13) to (13,5), so this icon shows
        // an X on red rather than a single bar.
        var icon = new Grid
        {
          Children =
          {
            new Ellipse { Width = 18, Height = 18, Fill = Brushes.Red },

            new Line { X1 = 5,  Y1 = 5,  X2 = 13, Y2 = 13, Stroke = Brushes.White, StrokeThickness = 2 },
            new Line { X1 = 5,  Y1 = 13, X2 = 13, Y2 = 5,  Stroke = Brushes.White, StrokeThickness = 2 }
          }
        };

        icon.Measure(new Size(18, 18));
        icon.Arrange(new Rect(new Size(18, 18)));
        icon.UpdateLayout();

        RenderTargetBitmap bitmap =
          new RenderTargetBitmap(18, 18, 96, 96, PixelFormats.Pbgra32);

        bitmap.Render(icon);

        PngBitmapEncoder encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        encoder.Save(minusIconStream);
      }

      return (plusIconStream, minusIconStream);
    }

    /// <summary>
    /// The flag reaches the legend's bindings through an anonymous DataContext object as a double,
    /// 1.0 or 0.0, not as a bool.
    /// </summary>
    internal static void RenderPeriodTableLegend(
      bool showNearCritical,
      MemoryStream stream)
    {
      var legend = new ReportControlPeriodTableLegend
      {
        DataContext =
          new
          {
            showNearCritical = showNearCritical ? 1.0 : 0.0
          }
      };

      // Infinite available size lets the legend take its natural size. The bitmap then rounds
      // ActualWidth and ActualHeight up to whole pixels, so a fractional edge is not cut off.
      legend.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
      legend.Arrange(new Rect(legend.DesiredSize));
      legend.UpdateLayout();

      var bitmap =
        new RenderTargetBitmap
        (
          (int)Math.Ceiling(legend.ActualWidth),
          (int)Math.Ceiling(legend.ActualHeight),
          96,
          96,
          PixelFormats.Pbgra32);

      bitmap.Render(legend);

      PngBitmapEncoder encoder = new PngBitmapEncoder();
      encoder.Frames.Add(BitmapFrame.Create(bitmap));
      encoder.Save(stream);
    }
  }
}
