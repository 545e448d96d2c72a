/*
 * The Gantt screen: the menus of sort, grouping, filters, exception lines and delay annotations
 * (Program.DatasetViewBindings.cs closures), collapse/expand, selection moves and the export; the Gantt control
 * (GanttControlView: a row per row id of the model's GanttControlController, its bar at the
 * current instant from the GanttDataRepository, selection, highlight and focus, columns); the
 * details pane beside it: the schedule, the selected WBS node and activity (details or its
 * predecessor and successor tables with their slim Gantts).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Controls;
using Da.Shared;
using Microsoft.FSharp.Core;
using Model = Da.Program.Model;
using Msg = Da.Program.Msg;
using DatasetModel = Annotations.DatasetModel<Da.Gantt.GanttViewState>;
using SetterClosure = Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<bool, System.Tuple<Da.Program.Model, Annotations.DatasetModel<Da.Gantt.GanttViewState>>, Da.Program.Msg>;
using IsOnTest = Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Da.Program.Model, Annotations.DatasetModel<Da.Gantt.GanttViewState>>, bool>;

namespace Da.Views
{
    /// <summary>
    /// Gantt screen: a toolbar of toggles and buttons that only send messages, the Gantt control,
    /// and a details pane beside it; Update pushes each new model and dataset into all three.
    /// </summary>
    public class GanttScreen : DockPanel
    {
        readonly Action<Msg> send;
        /// <summary>
        /// Each toggle's box is paired with its F# test so Update can reset every box from the
        /// model after any change.
        /// </summary>
        readonly List<(CheckBox box, IsOnTest isOn)> toggles = new();
        readonly ComboBox sortField = new ComboBox { ItemsSource = Gantt.orderedSortFields };
        readonly GanttControlView chart;
        readonly ContentControl details = new ContentControl();
        readonly PaneHost pane;
        /// <summary>
        /// The handler does nothing; Update assigns the dataset's collapse command to the button's
        /// Command instead.
        /// </summary>
        readonly Button collapseAll = Ui.Button("Collapse all", () => { });
        readonly Button expandAll = Ui.Button("Expand all", () => { });
        /// <summary>
        /// Model and dataset from the last Update; toggle and button handlers read these fields
        /// when clicked, not values captured at construction.
        /// </summary>
        Model model;
        DatasetModel dataset;
        /// <summary>
        /// The view state the details pane was last drawn for, compared by reference to skip
        /// redundant redraws.
        /// </summary>
        Gantt.GanttViewState drawnDetails;
        /// <summary>
        /// The schedule details manager the pane was built for; a different manager object triggers
        /// a full rebuild.
        /// </summary>
        object detailsBuiltFor;
        CheckBox exceptionLines;
        RadioButton detailsChoice, relationshipsChoice;
        FrameworkElement wbsNode, activity, activityDetails, relationships;
        /// <summary>
        /// True while Update or Draw writes control state, so selection-change handlers do not send
        /// the model's own values back as user edits.
        /// </summary>
        bool drawing;

        public GanttScreen(Action<Msg> send)
        {
            this.send = send;
            sortField.SelectionChanged += (_, _) =>
            {
                // Setting SelectedItem in Update raises SelectionChanged; the drawing flag
                // suppresses that echo.
                if (!drawing && sortField.SelectedItem is ActivitySortField field) send(Msg.NewSetGanttSortField(field));
            };
            // Toggles built with Is test only the dataset model, while the Program closure toggles
            // take both model and dataset for their test and message.
            var options = Ui.Row(new Label { Content = "Sort by" }, sortField,
                Toggle("Ascending", Is(d => d.ViewState.filterGroupSortOptions.sortAscending), on => Msg.NewSetGanttSortFieldIsAscending(on)),
                Toggle("Group by WBS", Is(d => d.ViewState.filterGroupSortOptions.groupByWbs), on => Msg.NewSetGanttIsGroupedByWbs(on)),
                Toggle("Filter", Is(d => d.ViewState.filterGroupSortOptions.enableFiltering), on => Msg.NewSetGanttIsFilteringEnabled(on)),
                Toggle("All filters must match", Is(d => d.ViewState.filterGroupSortOptions.mustMatchAllFilters), on => Msg.NewSetGanttMustAllFiltersMatch(on)),
                exceptionLines = Toggle("Exception lines", Program.ShowExceptionLinesIsOn.Instance, Program.SetShowExceptionLines.Instance),
                Toggle("Delay annotations", Is(d => d.ViewState.showHistoryAnnotations), on => Msg.NewSetShowDelayAnnotations(on)),
                collapseAll, expandAll,
                Ui.Button("Up", () => send(Msg.GanttMoveSelectionUp)), Ui.Button("Down", () => send(Msg.GanttMoveSelectionDown)),
                Ui.Button("Show in the Network", () =>
                {
                    // dataset is the field from the last Update, so this follows the selection as
                    // last drawn.
                    var row = dataset.ViewState.selectedRow;
                    // FindNode returns an optional navigation message; when present, a compound
                    // message first switches to the Network screen and then applies it, in that
                    // order.
                    if (row.IsSome && Program.FindNode.Instance.Invoke(new FindNodeParams(row.Value, Screen.Network), Tuple.Create(model, dataset)) is { IsSome: true } go)
                        send(Msg.NewCompoundMsg(new[] { Msg.NewSelectScreen(Screen.Network), go.Value }));
                }),
                Ui.Button("Export...", () => send(Msg.LaunchGanttExport)));
            var filters = Ui.Row(new Label { Content = "Filters" },
                Toggle("Driving path", Is(d => d.ViewState.filterGroupSortOptions.activeFilters.inner.Contains(Gantt.BuiltInActivityFilter.DrivingPath)), on => Msg.NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter.DrivingPath, on)),
                Toggle("Driving path from the period", Program.DrivingPathFromPeriodFilterIsActive.Instance, Program.SetDrivingPathFromPeriodFilter.Instance),
                Toggle("Driving path from all periods", Program.DrivingPathFromAllPeriodsFilterIsActive.Instance, Program.SetDrivingPathFromAllPeriodsFilter.Instance),
                Toggle("Critical", Program.CriticalFilterIsActive.Instance, Program.SetCriticalFilter.Instance),
                Toggle("Near-critical", Program.NearCriticalFilterIsActive.Instance, Program.SetNearCriticalFilter.Instance),
                Toggle("Non-critical", Program.NonCriticalFilterIsActive.Instance, Program.SetNonCriticalFilter.Instance),
                Toggle("Unstarted", Program.UnstartedFilterIsActive.Instance, Program.SetUnstartedFilter.Instance),
                Toggle("In progress", Program.InProgressFilterIsActive.Instance, Program.SetInProgressFilter.Instance),
                Toggle("Complete", Program.CompleteFilterIsActive.Instance, Program.SetCompleteFilter.Instance));
            // The chart is created before the pane because PaneHost receives it as its second
            // content.
            chart = new GanttControlView(send);
            pane = new PaneHost(Program.paneSettings[2], new ScrollViewer { Content = details }, chart, 360, (panes, setting, state) => send(Msg.NewUpdatePanes(panes, setting, state)));
            var top = Ui.Column(new ScrollViewer { Content = options, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Disabled },
                new ScrollViewer { Content = filters, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Disabled });
            SetDock(top, Dock.Top);
            Children.Add(top);
            Children.Add(pane);
        }

        /// <summary>
        /// Adapts a dataset-only test to the F# function shape over the model and dataset pair by
        /// ignoring the model half.
        /// </summary>
        static IsOnTest Is(Func<DatasetModel, bool> test) => FSharpFunc<Tuple<Model, DatasetModel>, bool>.FromConverter(modelAndDataset => test(modelAndDataset.Item2));

        /// <summary>
        /// Registers the box for Update's redraw and sends the message built from the box's new
        /// checked state on each click.
        /// </summary>
        CheckBox Toggle(string text, IsOnTest isOn, Func<bool, Msg> msg)
        {
            var box = new CheckBox { Content = text, Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
            // Click is raised only by user interaction, not by Update assigning IsChecked, so
            // redraws send nothing.
            box.Click += (_, _) => send(msg(box.IsChecked == true));
            toggles.Add((box, isOn));
            return box;
        }

        /// <summary>
        /// The setter closure is invoked at click time with the current model and dataset fields,
        /// so it always sees the latest state.
        /// </summary>
        CheckBox Toggle(string text, IsOnTest isOn, SetterClosure set) => Toggle(text, isOn, on => set.Invoke(on, Tuple.Create(model, dataset)));

        public void Update(Model newModel, DatasetModel newDataset)
        {
            model = newModel;
            dataset = newDataset;
            // The flag covers only the sort field assignment; checkbox writes do not raise Click.
            drawing = true;
            var modelAndDataset = Tuple.Create(model, dataset);
            // Every registered toggle is re-evaluated against the new pair, so a box cannot drift
            // from the model after a refused or reverted click.
            foreach (var (box, isOn) in toggles) box.IsChecked = isOn.Invoke(modelAndDataset);
            // Exception lines can be shown only when the model reports them available; the box
            // stays but is disabled otherwise.
            exceptionLines.IsEnabled = Program.ExceptionLinesAreAvailable.Instance.Invoke(modelAndDataset);
            sortField.SelectedItem = dataset.ViewState.filterGroupSortOptions.sortField;
            drawing = false;
            // The collapse and expand commands come from the view state, so the buttons act on the
            // current dataset's rows.
            collapseAll.Command = dataset.ViewState.collapseAllCommand;
            expandAll.Command = dataset.ViewState.expandAllCommand;
            pane.Update(model.Panes);
            chart.Update(model, dataset);
            // The details pane is redrawn only when the view state object changes, not on every
            // model update.
            if (!ReferenceEquals(drawnDetails, dataset.ViewState)) DrawDetails(dataset.ViewState, modelAndDataset);
        }

        /// <summary>Shows the parts of the details pane the selection asks for; the pane is built once per dataset's managers.</summary>
        void DrawDetails(Gantt.GanttViewState viewState, Tuple<Model, DatasetModel> modelAndDataset)
        {
            drawnDetails = viewState;
            // BuildDetails must run before the visibility writes below, because those elements are
            // null until the first build.
            if (!ReferenceEquals(detailsBuiltFor, viewState.scheduleDetailsManager)) BuildDetails(viewState);
            static Visibility visible(bool isVisible) => isVisible ? Visibility.Visible : Visibility.Collapsed;
            // The sub-view decides both which activity section shows and which radio button is
            // checked.
            var subView = Program.GetSelectedActivitySubView.Instance.Invoke(modelAndDataset);
            wbsNode.Visibility = visible(Program.HasSelectedWbsNode.Instance.Invoke(modelAndDataset));
            activity.Visibility = visible(Program.HasSelectedActivity.Instance.Invoke(modelAndDataset));
            activityDetails.Visibility = visible(subView == SelectedActivityDetailsSubView.Details);
            // Relationships visibility depends on HasSelectedRelationship, not on the sub-view
            // choice made above.
            relationships.Visibility = visible(Program.HasSelectedRelationship.Instance.Invoke(modelAndDataset));
            detailsChoice.IsChecked = subView == SelectedActivityDetailsSubView.Details;
            relationshipsChoice.IsChecked = subView == SelectedActivityDetailsSubView.Relationships;
        }

        void BuildDetails(Gantt.GanttViewState viewState)
        {
            // Recording the manager first marks the pane as built for it, so later DrawDetails
            // calls reuse these elements.
            detailsBuiltFor = viewState.scheduleDetailsManager;
            detailsChoice = new RadioButton { Content = "Details" };
            relationshipsChoice = new RadioButton { Content = "Relationships" };
            // The radio buttons send the change request and leave their checked state to
            // DrawDetails, which sets it from the model.
            detailsChoice.Click += (_, _) => send(Program.ChangeSelectedActivitySubView.Instance.Invoke(SelectedActivityDetailsSubView.Details, Tuple.Create(model, dataset)));
            relationshipsChoice.Click += (_, _) => send(Program.ChangeSelectedActivitySubView.Instance.Invoke(SelectedActivityDetailsSubView.Relationships, Tuple.Create(model, dataset)));
            wbsNode = Ui.Column(new TextBlock { Text = "WBS node", FontWeight = FontWeights.Bold }, Details(viewState.selectedWbsNodeDetailsManager.controller));
            activityDetails = Details(viewState.selectedActivityDetailsManager.controller);
            relationships = Ui.Column(new TextBlock { Text = "Predecessors" }, Relationships(viewState.predsTableManager, true),
                new TextBlock { Text = "Successors" }, Relationships(viewState.succsTableManager, false));
            activity = Ui.Column(Ui.Row(new TextBlock { Text = "Activity  ", FontWeight = FontWeights.Bold }, detailsChoice, relationshipsChoice), activityDetails, relationships);
            details.Content = Ui.Column(new TextBlock { Text = "Schedule", FontWeight = FontWeights.Bold }, Details(viewState.scheduleDetailsManager.controller), wbsNode, activity);
        }

        /// <summary>A details controller's values (and trends) as name: value lines, redrawn when it changes.</summary>
        TextBlock Details<TValues, TTrends>(DetailsController<TValues, TTrends> controller)
        {
            var text = new TextBlock { Margin = new Thickness(8, 0, 0, 8) };
            // No values give "(none)"; otherwise the values are listed and a change-in-period
            // block is appended only when trends are Some and not the F# unit value.
            void draw() => text.Text = controller.Values.IsNone ? "(none)"
                : Ui.Fields(controller.Values.Value) + (controller.Trends.IsSome && controller.Trends.Value is not Unit ? "\nChange in the period:\n" + Ui.Fields(controller.Trends.Value) : "");
            // Changed may be raised off the UI thread, so the redraw is marshalled onto the text
            // block's thread.
            controller.Changed += (_, _) => Ui.OnUiThread(text, draw);
            draw();
            return text;
        }

        /// <summary>A relationships table and its slim Gantt; double-clicking a relationship goes to the activity at its other end.</summary>
        StackPanel Relationships(Gantt.RelationshipsTableManager manager, bool isShowingPreds)
        {
            // Row ids from this grid are relationship indices whose sign is dropped before
            // indexing.
            var grid = new SuperGridBox(manager.controller) { Height = 200 };
            grid.RowActivated += row =>
            {
                // Math.Abs(int.MinValue) would throw an OverflowException, so that id is returned
                // before the lookup.
                if (row == int.MinValue) return;
                // The absolute row id indexes the dataset's relationship array directly.
                var rel = dataset.Partitioned.dataset.schedule.data.network.rels.rawArrayUnsafe[Math.Abs(row)];
                // Shows the predecessor's activity in the predecessors table and the successor's
                // in the successors table, focusing its bar in the Gantt.
                send(Program.handleBtnActivityOnGanttClick(model, dataset, new ActivateActivityCommandOptions(ActivityFocusBehavior.FocusOnBar),
                    FSharpValueOption<int>.NewValueSome(isShowingPreds ? rel.predId : rel.succId), null));
            };
            // The slim Gantt uses the main chart to draw its bars, so both share the same time
            // scale and current instant.
            return Ui.Row(grid, new GanttSlimView(manager.ganttSlimController, chart) { Height = 200 });
        }
    }

    /// <summary>
    /// The Gantt control: a row per row id of the GanttControlController (WBS rows in bold), its
    /// code, name and bar at the current instant (GanttDataRepository) with ticks where its links
    /// drive it, the current instant as a red line (a click on a bar sets it); the selected, highlighted (find) and focused rows; column widths as UpdateGanttColumns stores them.
    /// </summary>
    public class GanttControlView : ListView
    {
        /// <summary>
        /// Pixel width of every bar cell; the time-to-pixel mapping in Row.Bar scales the current
        /// bounds onto it.
        /// </summary>
        const double BarWidth = 480;
        /// <summary>
        /// Each name is both a column header and the Row property its cell binds to.
        /// </summary>
        static readonly string[] columnNames = { "ID", "Name", "Start", "Finish", "Bar" };
        readonly Action<Msg> send;
        readonly GridView view = new GridView();
        GanttControlController controller;
        Model model;
        DatasetModel dataset;
        /// <summary>
        /// True while Draw sets ItemsSource and SelectedItem, so the resulting SelectionChanged is
        /// not sent as a user selection.
        /// </summary>
        bool drawing;

        /// <summary>A drawn row, its cells computed when the list shows it.</summary>
        public sealed class Row(GanttControlView owner, int rowId, DatasetModel dataset, Gantt.GanttDataRepository repository, CoordinateInterval bounds)
        {
            /// <summary>
            /// Cached after the first read, so Start, Finish and Bar reuse one geometry lookup.
            /// </summary>
            RowGeometry geometry;
            public int RowId => rowId;
            RowGeometry Geometry => geometry ??= repository.GetRowGeometry(rowId);
            /// <summary>
            /// Not cached: each read asks the repository again for the row's data.
            /// </summary>
            Gantt.GanttRowData Data => repository.GetRowData(rowId);
            /// <summary>
            /// An offset of 90 minutes gives the base date plus 1 h 30; NaN or values at or above
            /// int.MaxValue give an empty cell.
            /// </summary>
            string Date(double minutes) => double.IsNaN(minutes) || minutes >= int.MaxValue ? "" : dataset.Partitioned.dataset.baseDate.AddMinutes(minutes).ToString("dd-MMM-yy HH:mm");
            /// <summary>
            /// Valid only for WBS rows; Code and Name test the row kind before reaching it.
            /// </summary>
            Types.UnifiedWbsNode WbsNode => dataset.Partitioned.dataset.schedule.data.wbsNodes.rawArrayUnsafe[((Gantt.GanttRowData.WbsRow)Data).Item];
            /// <summary>An activity's code, a WBS node's full code.</summary>
            public string Code => Data is Gantt.GanttRowData.ActivityRow activity ? dataset.Partitioned.dataset.schedule.data.network.activityCodes.rawArrayUnsafe[activity.Item1] : Gantt.WbsNodeSelector.Instance.Invoke(WbsNode);
            public string Name => Data is Gantt.GanttRowData.WbsRow ? dataset.Partitioned.dataset.schedule.data.wbsNodeNames.rawArrayUnsafe[WbsNode.nameId] : owner.ActivityName(((Gantt.GanttRowData.ActivityRow)Data).Item1);
            public string Start => Date(Geometry.start);
            public string Finish => Date(Geometry.finish);
            public FontWeight Weight => Data is Gantt.GanttRowData.WbsRow ? FontWeights.Bold : FontWeights.Normal;
            /// <summary>
            /// The highlighted row, as in a find result, is drawn yellow; the value is read when
            /// the cell binds, so a later change needs a Draw.
            /// </summary>
            public Brush Background => owner.controller.HighlightedRow == rowId ? Brushes.Yellow : Brushes.Transparent;

            public UIElement Bar
            {
                get
                {
                    var canvas = new Canvas { Width = BarWidth, Height = 14, Background = Brushes.Transparent };
                    // Maps minutes to pixels within the bounds: with bounds 0 to 4800 minutes,
                    // 1200 gives 1200/4800 × 480 = 120. Math.Max stops a zero-length interval from
                    // dividing by zero, and the clamp keeps points inside 0 to 480.
                    double x(double minutes) => Math.Clamp((minutes - bounds.Start) / Math.Max(1, bounds.Finish - bounds.Start) * BarWidth, 0, BarWidth);
                    // A click sets the current instant there.
                    canvas.MouseLeftButtonDown += (_, e) => owner.send(Program.SetCurrentInstant.Instance.Invoke(
                        new SetCurrentInstantParameter((int)Math.Round(bounds.Start + e.GetPosition(canvas).X / BarWidth * (bounds.Finish - bounds.Start)), false), Tuple.Create(owner.model, dataset)));
                    // A row with no start has no bar, but ticks and the current instant line are
                    // still drawn.
                    if (!double.IsNaN(Geometry.start))
                    {
                        // At least 2 pixels wide, so a zero-length bar, such as a milestone, stays
                        // visible.
                        var bar = new Rectangle { Width = Math.Max(2, x(Geometry.finish) - x(Geometry.start)), Height = 10, Fill = Data is Gantt.GanttRowData.WbsRow ? Brushes.DimGray : Brushes.SteelBlue };
                        Canvas.SetLeft(bar, x(Geometry.start));
                        Canvas.SetTop(bar, 2);
                        canvas.Children.Add(bar);
                    }
                    // The incoming links: a tick at the date each drives the bar to, coloured by its style.
                    foreach (var link in Geometry.incomingLinks.Where(l => l.exists && l.style != LinkStyle.Inactive && !double.IsNaN(l.drivingDate)))
                        canvas.Children.Add(new Line { X1 = x(link.drivingDate), X2 = x(link.drivingDate), Y1 = 0, Y2 = 6,
                            Stroke = link.style == LinkStyle.CriticalDriving ? Brushes.Red : link.style == LinkStyle.Driving ? Brushes.Orange : Brushes.LightGray });
                    // The red current instant line spans the full canvas height, above the bar.
                    if (dataset.CurrentInstant.IsSome)
                        canvas.Children.Add(new Line { X1 = x(dataset.CurrentInstant.Value.instant), X2 = x(dataset.CurrentInstant.Value.instant), Y1 = 0, Y2 = 14, Stroke = Brushes.Red });
                    return canvas;
                }
            }
        }

        public GanttControlView(Action<Msg> send)
        {
            this.send = send;
            foreach (var name in columnNames)
            {
                // Text columns use a TextBlock bound to the same-named Row property; the Bar
                // column uses a ContentPresenter showing the canvas that Row.Bar builds.
                var factory = new FrameworkElementFactory(name == "Bar" ? typeof(ContentPresenter) : typeof(TextBlock));
                factory.SetBinding(name == "Bar" ? ContentPresenter.ContentProperty : TextBlock.TextProperty, new Binding(name));
                if (name != "Bar")
                {
                    factory.SetBinding(TextBlock.FontWeightProperty, new Binding("Weight"));
                    factory.SetBinding(TextBlock.BackgroundProperty, new Binding("Background"));
                }
                // Starting widths: Name 260, Bar 490 (the 480-pixel bar plus 10), others 110;
                // Update then replaces them with stored widths.
                view.Columns.Add(new GridViewColumn { Header = name, Width = name == "Name" ? 260 : name == "Bar" ? BarWidth + 10 : 110, CellTemplate = new DataTemplate { VisualTree = factory } });
            }
            View = view;
            SelectionMode = SelectionMode.Single;
            SelectionChanged += (_, _) =>
            {
                if (!drawing && SelectedItem is Row row) send(Msg.NewGanttSelectRow(FSharpValueOption<int>.NewValueSome(row.RowId)));
            };
            MouseDoubleClick += (_, _) =>
            {
                // A double-click uses the same FindNode lookup as the toolbar, here for the Gantt
                // screen itself.
                if (SelectedItem is Row row && Program.FindNode.Instance.Invoke(new FindNodeParams(row.RowId, Screen.Gantt), Tuple.Create(model, dataset)) is { IsSome: true } go) send(go.Value);
            };
            PreviewMouseLeftButtonUp += (_, _) =>
            {
                // On mouse release, such as after dragging a column edge, the current widths are
                // collected and sent only when they differ from the model's stored columns under
                // SequenceEqual.
                var columns = view.Columns.Select(c => new GanttColumn((string)c.Header, c.ActualWidth)).ToArray();
                if (model != null && !columns.SequenceEqual(model.GanttColumns)) send(Msg.NewUpdateGanttColumns(columns));
            };
        }

        CoordinateInterval Bounds()
        {
            var timeline = dataset.Partitioned.timeline.nodes;
            // The session's current-instant bounds are used when present; otherwise the span runs
            // from the earliest timeline node start to the latest finish.
            return controller.SessionParams.IsSome ? controller.SessionParams.Value.currentInstantBounds
                : new CoordinateInterval(timeline.Min(n => n.startInstant), timeline.Max(n => n.finishInstant));
        }

        /// <summary>The row id drawn at the current instant (null while the repository has no schedule).</summary>
        internal Row RowOf(int rowId) => model.GanttRepository.partitionedDataset.IsSome && model.GanttRepository.simEventPtr.IsSome
            ? new Row(this, rowId, dataset, model.GanttRepository, Bounds()) : null;

        string ActivityName(int activityId)
        {
            // The name is taken from the last snapshot in which the activity exists, then looked
            // up in the shared names array.
            var snapshot = dataset.Partitioned.dataset.snapshots.rawArrayUnsafe.Last(s => s.activityExists[activityId]);
            return dataset.Partitioned.dataset.schedule.data.network.names.rawArrayUnsafe[snapshot.activityNames.rawArrayUnsafe[activityId]];
        }

        public void Update(Model newModel, DatasetModel newDataset)
        {
            // A redraw is needed on the first Update or when the dataset object is replaced.
            var changed = model == null || !ReferenceEquals(newDataset, dataset);
            model = newModel;
            dataset = newDataset;
            // Stored widths are reapplied on every update, so a width sent by the mouse-up handler
            // sticks once the model stores it.
            foreach (var column in view.Columns)
                if (model.GanttColumns.FirstOrDefault(c => c.name == (string)column.Header) is GanttColumn stored) column.Width = stored.width;
            // A new controller gets a Changed subscription that redraws on the UI thread, and
            // forces a redraw now.
            if (controller != model.GanttControl)
            {
                controller = model.GanttControl;
                controller.Changed += (_, _) => Ui.OnUiThread(this, Draw);
                changed = true;
            }
            if (changed) Draw();
        }

        void Draw()
        {
            drawing = true;
            // RowOf yields null while the repository has no dataset or event pointer, so the list
            // is empty rather than broken.
            var rows = controller.Rows.Select(RowOf).Where(row => row != null).ToList();
            ItemsSource = rows;
            // Selects the row matching the controller's selected id, or none when the selection is
            // absent or not drawn.
            var selected = rows.FirstOrDefault(r => controller.SelectedRow.IsSome && r.RowId == controller.SelectedRow.Value);
            SelectedItem = selected;
            var focused = controller.LastFocus.IsSome ? rows.FirstOrDefault(r => r.RowId == controller.LastFocus.Value.rowId) : null;
            // The focused row takes priority over the selected one for scrolling; with neither,
            // the scroll position is left alone.
            if (focused != null || selected != null) ScrollIntoView(focused ?? selected);
            drawing = false;
        }
    }

    /// <summary>The slim Gantt beside a relationships table: a bar per table row at the Gantt's scale (a repeated link's faded).</summary>
    public class GanttSlimView : ItemsControl
    {
        /// <summary>
        /// The bars start 26 pixels lower than the control's top.
        /// </summary>
        public GanttSlimView(GanttSlimController controller, GanttControlView chart)
        {
            Padding = new Thickness(0, 26, 0, 0);
            // Redraws on the UI thread whenever the table's controller changes, and once now.
            controller.Changed += (_, _) => Ui.OnUiThread(this, () => Draw(controller, chart));
            Draw(controller, chart);
        }

        void Draw(GanttSlimController controller, GanttControlView chart)
        {
            // Every bar is rebuilt from the controller's rows, asking the main chart for each row
            // at its current scale.
            Items.Clear();
            foreach (var id in controller.Rows)
                if (chart.RowOf(Math.Abs(id)) is GanttControlView.Row row)
                {
                    // The sign is dropped to find the Gantt row; a negative id, a repeated link,
                    // is drawn at 40 % opacity.
                    var bar = row.Bar;
                    bar.Opacity = id < 0 ? 0.4 : 1;
                    ((FrameworkElement)bar).Margin = new Thickness(0, 3, 0, 3);
                    Items.Add(bar);
                }
        }
    }
}
