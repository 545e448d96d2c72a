/*
 * The program's modal windows: the licence view, the near-critical edit and the Report and Gantt
 * export dialogs (bound to Report.ExportVM and Gantt.ExportVM). Each dispatches its Program.Msg
 * and closes when the model no longer shows it (ModalWindow).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Msg = Da.Program.Msg;

namespace Da.Views
{
    /// <summary>A window that the model opens and closes: the user's close asks the model (askClose) and waits for it.</summary>
    public class ModalWindow : Window
    {
        bool closedByModel;

        public ModalWindow(string title, Action askClose)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            Closing += (_, e) =>
            {
                if (closedByModel) return;
                e.Cancel = true;
                askClose();
            };
        }

        public virtual void CloseFromModel()
        {
            closedByModel = true;
            Close();
        }
    }

    /// <summary>The licence's state and its check (CheckLicense carries no key, so the window asks for none); the licence server's stand-in refuses every check.</summary>
    public class LicenseWindow : ModalWindow
    {
        readonly TextBlock state = new TextBlock { TextWrapping = TextWrapping.Wrap, Width = 420, Margin = new Thickness(2) };

        public LicenseWindow(Action<Msg> send, Action close) : base("Licence", close)
        {
            Content = Ui.Column(state,
                Ui.Row(Ui.Button("Check the licence", () => send(Msg.CheckLicense)), Ui.Button("Close", close)));
        }

        public void Update(Program.LicenseState license) =>
            state.Text = (license.IsLicensed ? "Licensed. " : "Not licensed. ") + license.Message;
    }

    /// <summary>The near-critical threshold in hours: edited, submitted (reanalysis), cancelled or cleared.</summary>
    public class NearCriticalWindow : ModalWindow
    {
        readonly TextBox hours = new TextBox { Width = 120 };

        public NearCriticalWindow(Action<Msg> send, double threshold) : base("Near-critical threshold", () => send(Msg.CancelNearCriticalEdit))
        {
            hours.Text = threshold.ToString(CultureInfo.CurrentCulture);
            hours.TextChanged += (_, _) =>
            {
                if (double.TryParse(hours.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value) && value >= 0)
                    send(Msg.NewEditNearCritical(value));
            };
            Content = Ui.Column(Ui.Row(new Label { Content = "Activities within (hours) of critical" }, hours),
                Ui.Row(Ui.Button("Reanalyse", () => send(Msg.SubmitNearCriticalEdit)), Ui.Button("Clear", () => send(Msg.ClearNearCritical)),
                    Ui.Button("Cancel", () => send(Msg.CancelNearCriticalEdit))));
        }
    }

    /// <summary>The Report's Excel export over its ExportVM: one workbook or one per period, the path, auto-open, progress and result.</summary>
    public class ReportExportWindow : ModalWindow
    {
        public ReportExportWindow(Action<Msg> send, Report.ExportVM vm) : base("Export the report", () => send(Msg.CloseReportExport))
        {
            DataContext = vm;
            var consolidated = Ui.Bound(new RadioButton { Content = "One workbook" }, RadioButton.IsCheckedProperty, "IsInConsolidatedMode", BindingMode.TwoWay);
            var separated = new RadioButton { Content = "One workbook per period, in a folder", IsChecked = !vm.IsInConsolidatedMode };
            separated.Checked += (_, _) => vm.IsInConsolidatedMode = false;
            Content = Ui.Column(consolidated,
                Ui.Row(new Label { Content = "Workbook" }, Ui.Bound(new TextBox { Width = 420 }, TextBox.TextProperty, "ConsolidatedPath", BindingMode.TwoWay)),
                separated,
                Ui.Row(new Label { Content = "Folder" }, Ui.Bound(new TextBox { Width = 420 }, TextBox.TextProperty, "SeparatedDirectory", BindingMode.TwoWay)),
                Ui.Button("Browse...", vm.BrowseCommand),
                Ui.Bound(new CheckBox { Content = "Open when exported" }, CheckBox.IsCheckedProperty, "AutoOpen", BindingMode.TwoWay),
                Progress(), Result(vm),
                Ui.Row(Ui.Bound(Ui.Button("Export", () => send(Msg.ExportReport)), IsEnabledProperty, "CanExport"),
                    Ui.Bound(Ui.Button("Cancel", () => send(Msg.CancelReportExport)), IsEnabledProperty, "IsExporting"),
                    Ui.Button("Close", () => send(Msg.CloseReportExport))));
        }

        internal static ProgressBar Progress() =>
            Ui.Bound(new ProgressBar { Height = 16, Margin = new Thickness(2) }, ProgressBar.ValueProperty, "PercentComplete");

        /// <summary>The result message, red when it is an error.</summary>
        internal static TextBlock Result(System.ComponentModel.INotifyPropertyChanged vm)
        {
            var text = Ui.Bound(new TextBlock { TextWrapping = TextWrapping.Wrap, Width = 480 }, TextBlock.TextProperty, "ResultMessage");
            Ui.Bound(text, TextBlock.ForegroundProperty, "ResultMessageIsError", converter: new ErrorBrush());
            return text;
        }

        sealed class ErrorBrush : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? Brushes.Red : Brushes.Black;
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        }
    }

    /// <summary>The Gantt's per-period XER export over its ExportVM: the folder, which instants, progress and result.</summary>
    public class GanttExportWindow : ModalWindow
    {
        public GanttExportWindow(Action<Msg> send, Gantt.ExportVM vm) : base("Export the Gantt's schedules", () => send(Msg.CloseGanttExport))
        {
            DataContext = vm;
            Content = Ui.Column(
                Ui.Row(new Label { Content = "Folder" }, Ui.Bound(new TextBox { Width = 420 }, TextBox.TextProperty, "ExportDirectory", BindingMode.TwoWay),
                    Ui.Button("Browse...", vm.BrowseCommand)),
                Ui.Bound(new CheckBox { Content = "The schedule at the start of each period" }, CheckBox.IsCheckedProperty, "ExportStartOfPeriod", BindingMode.TwoWay),
                Ui.Bound(new CheckBox { Content = "The schedule half way through each period" }, CheckBox.IsCheckedProperty, "ExportHalfStep", BindingMode.TwoWay),
                ReportExportWindow.Progress(), ReportExportWindow.Result(vm),
                Ui.Row(Ui.Bound(Ui.Button("Export", () => send(Msg.ExportGantt)), IsEnabledProperty, "CanExport"),
                    Ui.Bound(Ui.Button("Cancel", () => send(Msg.CancelGanttExport)), IsEnabledProperty, "IsExporting"),
                    Ui.Button("Close", () => send(Msg.CloseGanttExport))));
        }
    }
}
