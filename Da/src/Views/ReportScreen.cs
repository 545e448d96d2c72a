/*
 * The Report screen: the sections (the overview, one per period) as a list over the model's
 * ReportSections controller, and the loaded section: the overview's counts, validation and
 * cumulative chart, or a period's summary, impact chart, activities (each with a button to it on
 * the Gantt), driving paths and validation; the export, the revision sort keys and the go to the
 * period's last instant with activity (Program.ViewHandlers.cs handlers).
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Controls;
using Da.Shared;
using Microsoft.FSharp.Core;
using Model = Da.Program.Model;
using Msg = Da.Program.Msg;
using DatasetModel = Annotations.DatasetModel<Da.Gantt.GanttViewState>;

namespace Da.Views
{
    /// <summary>
    /// A DockPanel with the settings row docked at the top and a PaneHost filling the rest, the
    /// sections list in its pane and the loaded section in its content. Update is called with each
    /// new model and dataset, and it rebuilds only the parts whose source objects have changed.
    /// </summary>
    public class ReportScreen : DockPanel
    {
        /// <summary>
        /// Every user action on this screen leaves as a Msg through send; the screen itself never
        /// changes the model.
        /// </summary>
        readonly Action<Msg> send;
        readonly ContentControl sections = new ContentControl();
        readonly ScrollViewer section = new ScrollViewer();
        readonly StackPanel settings;
        readonly PaneHost pane;
        SuperListBoxController controller;
        /// <summary>
        /// The report last drawn, compared by reference in Update so that an unchanged report is
        /// not rebuilt.
        /// </summary>
        Report.ReportData drawn;
        /// <summary>
        /// The model from the latest Update; the click handlers read this field when they run, so
        /// they always see the newest model.
        /// </summary>
        Model model;
        DatasetModel dataset;

        public ReportScreen(Action<Msg> send)
        {
            this.send = send;
            // The row starts with the Export button, then one SortKey row is added for each kind
            // and key number. Update relies on this layout, because it picks the combo boxes out
            // of the child StackPanels.
            settings = Ui.Row(Ui.Button("Export...", () => send(Msg.LaunchReportExport)));
            // Each kind of synthetic date gets two keys, so there are twice as many SortKey rows
            // as there are kinds.
            foreach (var kind in Enum.GetValues<SyntheticEventKind>())
                for (var keyNumber = 1; keyNumber <= 2; keyNumber++)
                    settings.Children.Add(SortKey(kind, keyNumber));
            // The sections list sits in the pane, 220 wide by default. Dragging or double-clicking
            // the splitter sends NewUpdatePanes, and Update passes the stored width back in.
            pane = new PaneHost(Program.paneSettings[0], sections, section, 220, (panes, setting, state) => send(Msg.NewUpdatePanes(panes, setting, state)));
            // The settings row is docked at the top and the pane is added last, so the pane takes
            // the remaining space as the DockPanel's last child.
            SetDock(settings, Dock.Top);
            Children.Add(settings);
            Children.Add(pane);
        }

        /// <summary>The key and direction of one of the revisions' sort keys of a kind of synthetic date.</summary>
        StackPanel SortKey(SyntheticEventKind kind, int keyNumber)
        {
            // The Tag is the key under which the model's maps store this box's choice; both the
            // handler below and Update look the value up by it.
            var key = new ComboBox { ItemsSource = Enum.GetValues<RevisionKey>(), Tag = $"revision sort key {kind} {keyNumber}" };
            var direction = new ComboBox { ItemsSource = Enum.GetValues<RevisionKeyDirection>(), Tag = $"revision sort direction {kind} {keyNumber}" };
            key.SelectionChanged += (_, _) =>
            {
                // Comparing with the stored value stops an echo: when Update sets SelectedItem
                // from the model, the change fires this handler, but the value is already stored,
                // so no message is sent. Before the first Update, model is null, so any pick is
                // sent.
                if (key.SelectedItem is RevisionKey chosen && !Equals(model?.RevisionSortKeys.TryFind((string)key.Tag)?.Value, chosen))
                    send(Msg.NewChangeRevisionSortKey(kind, keyNumber, chosen));
            };
            direction.SelectionChanged += (_, _) =>
            {
                if (direction.SelectedItem is RevisionKeyDirection chosen && !Equals(model?.RevisionSortKeyDirections.TryFind((string)direction.Tag)?.Value, chosen))
                    send(Msg.NewChangeRevisionSortKeyDirection(kind, keyNumber, chosen));
            };
            return Ui.Row(new Label { Content = $"{kind} sort {keyNumber}" }, key, direction);
        }

        public void Update(Model newModel, DatasetModel newDataset)
        {
            model = newModel;
            dataset = newDataset;
            pane.Update(model.Panes);
            // Key boxes are told apart from direction boxes by their ItemsSource type. A key that
            // is missing from the map makes TryFind give null, which clears the box.
            foreach (var box in settings.Children.OfType<StackPanel>().SelectMany(row => row.Children.OfType<ComboBox>()))
                box.SelectedItem = box.ItemsSource is RevisionKey[]
                    ? model.RevisionSortKeys.TryFind((string)box.Tag)?.Value
                    : model.RevisionSortKeyDirections.TryFind((string)box.Tag)?.Value;
            // The list is rebuilt only when the model holds a different controller object; the
            // SuperListBox redraws itself on later changes to the rows.
            if (controller != model.ReportSections)
            {
                controller = model.ReportSections;
                // Rows in template 1 are drawn bold, which marks the loaded section.
                var list = new SuperListBox(controller.Rows, item => new TextBlock { Text = Ui.TextOf(item.data), FontWeight = item.overrideTemplateIdx == 1 ? FontWeights.Bold : FontWeights.Normal });
                list.RowPicked += id => send(Msg.NewGoToReportSection(id));
                sections.Content = list;
            }
            var report = dataset.Report;
            // The rows are refilled only when the sections array itself is a new object.
            if (!ReferenceEquals(drawn?.sections, report.sections))
            {
                // The sections' rows: id = section index (0 the overview, i period i - 1), the loaded one in template 1.
                controller.Rows.Clear();
                // For example, sections [overview, period 0, period 1] with loadedSection 2 give
                // rows 0, 1 and 2, and row 2 is bold. A period row shows its periodNumber, not its
                // index.
                controller.Rows.AddRange(report.sections.rawArrayUnsafe.Select((s, i) => new SuperListBoxItem(i,
                    s is Report.LoadedReportSection.Period p ? $"Period {report.periods.rawArrayUnsafe[p.Item].periodNumber}" : "Project overview",
                    -1, i == report.loadedSection ? 1 : 0, isSelectable: true)));
            }
            // The same report object means the section on screen is already current.
            if (ReferenceEquals(drawn, report)) return;
            drawn = report;
            // Section 0 is the overview; any other id n is a period, and Period looks it up at
            // index n - 1.
            section.Content = report.loadedSection == 0 ? Overview(report) : Period(report, report.loadedSection);
        }

        static TextBlock Heading(string text) => new TextBlock { Text = text, FontSize = 16, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 8, 0, 4) };

        /// <summary>
        /// Text wraps and defaults to black when no brush is given.
        /// </summary>
        static TextBlock Text(string text, Brush brush = null) => new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Foreground = brush ?? Brushes.Black };

        StackPanel Overview(Report.ReportData report)
        {
            var overview = report.overview;
            var panel = Ui.Column(Heading(overview.datasetName),
                Text($"{overview.totalNumUnalignedActivities} unaligned activities in {overview.totalNumSnapshotsWithUnalignedActivities} snapshots; " +
                     $"{overview.totalNumResourceDependentActivities} resource dependent activities in {overview.totalNumSnapshotsWithResourceDependentActivities} snapshots"),
                new CurCumChart { Data = overview.overallCurCumChartData, Height = 360 },
                Heading("Validation"));
            // One message per period; i also indexes periodValidationErrors, so both arrays are
            // read in period order.
            var messages = Report.validationMessages(dataset.Partitioned, report);
            for (var i = 0; i < messages.Length; i++)
            {
                var errors = Report.validationErrorLines(overview.periodValidationErrors.rawArrayUnsafe[i]);
                // A period's line turns red when it has error lines, and those lines follow it,
                // indented by four spaces.
                panel.Children.Add(Text($"Period {i + 1}: {messages[i]}", errors.Length > 0 ? Brushes.Red : null));
                foreach (var line in errors) panel.Children.Add(Text("    " + line, Brushes.Red));
            }
            return panel;
        }

        StackPanel Period(Report.ReportData report, int sectionId)
        {
            // Section ids are offset by one because of the overview; loaded section 3 reads
            // periods[2].
            var period = report.periods.rawArrayUnsafe[sectionId - 1];
            // The driving paths' activity indexes are looked up in this array of activity codes.
            var codes = dataset.Partitioned.dataset.schedule.data.network.activityCodes.rawArrayUnsafe;
            // With no target activity the text reads "project finish"; the near-critical clause is
            // left out when there is no threshold. "0.##" writes 2.5 as "2.5" and 3 as "3".
            var panel = Ui.Column(Heading($"Period {period.periodNumber}: {period.periodStart:g} to {period.periodFinish:g}"),
                Text($"Target: {(period.targetActivityId.IsSome ? period.targetActivityId.Value : "project finish")}" +
                     (period.nearCriticalThreshold.IsSome ? $"; near-critical within {period.nearCriticalThreshold.Value}" : "") +
                     $"; {period.numScheduleRevisions} schedule revisions, impact {period.revisionImpactDays:0.##} days"),
                Ui.Button("Go to the last instant with activity", () => send(Program.handleBtnGoToLastInstantWithActivityClick(sectionId, model, null))),
                new ImpactChart { Data = period.impactChartData, ChartStartOffsetX = 70, ChartFinishOffsetX = 70, Height = 150 },
                new TimescaleControl { Range = new TimescaleRange(period.periodStart, period.periodFinish), RangeStartOffset = 70, RangeFinishOffset = 70, InvertRows = true, PrimaryRowHeightFraction = 0.4, Height = 40 },
                Heading("Activities"));
            var activities = new Grid();
            // Six fixed widths, one for each header below.
            foreach (var width in new[] { 70.0, 120, 360, 110, 110, 110 }) activities.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width) });
            void cell(int row, int column, UIElement element)
            {
                Grid.SetRow(element, row);
                Grid.SetColumn(element, column);
                activities.Children.Add(element);
            }
            // Row 0 holds the headers; each activity then adds a row at the current count, so the
            // first activity goes in row 1.
            activities.RowDefinitions.Add(new RowDefinition());
            var headers = new[] { "", "ID", "Name", "Rem. dur. start (d)", "Rem. dur. finish (d)", "Available (d)" };
            for (var c = 0; c < headers.Length; c++) cell(0, c, new TextBlock { Text = headers[c], FontWeight = FontWeights.Bold });
            foreach (var activity in period.activitySummaries)
            {
                var row = activities.RowDefinitions.Count;
                activities.RowDefinitions.Add(new RowDefinition());
                // The id is copied so that each button's closure captures only its own activity's
                // id.
                var id = activity.id;
                // The handler is called when the button is clicked, with the model and dataset
                // fields as they are then.
                cell(row, 0, Ui.Button("Gantt", () => send(Program.handleBtnActivityOnGanttClick(model, dataset,
                    new ActivateActivityCommandOptions(ActivityFocusBehavior.FocusOnBar), FSharpValueOption<int>.NewValueSome(id), null))));
                cell(row, 1, Text(activity.code));
                cell(row, 2, Text(activity.name));
                cell(row, 3, Text(activity.remDurationStartWorkDays.ToString("0.##")));
                cell(row, 4, Text(activity.remDurationFinishWorkDays.ToString("0.##")));
                cell(row, 5, Text(activity.totalAvailableWorkDays.ToString("0.##")));
            }
            panel.Children.Add(activities);
            panel.Children.Add(Heading("Driving paths"));
            foreach (var path in period.drivingPaths)
                panel.Children.Add(Text($"{path.id}  {path.start:g} to {path.finish:g}:  " + string.Join(" > ", path.acts.Select(a => codes[a.act] + (a.wasAdded ? " (added)" : a.willBeRemoved ? " (removed)" : "")))));
            panel.Children.Add(Heading("Validation"));
            // The same error lines that the overview lists under this period.
            foreach (var line in Report.validationErrorLines(report.overview.periodValidationErrors.rawArrayUnsafe[sectionId - 1]))
                panel.Children.Add(Text(line, Brushes.Red));
            return panel;
        }
    }
}
