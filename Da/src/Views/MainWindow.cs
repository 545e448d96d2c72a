/*
 * The main window: the view of the Elmish program (Program.Main calls View with each new model).
 * The menu (dataset, licence, screens, exports, find, target, near-critical, reporting setting,
 * logs, exit), the timeline of the analysed dataset with the current instant, the screen shown
 * (Report, Gantt, Network), the find bar, the delay annotations, the analysis' progress with
 * cancel, errors, and the modal windows the model opens.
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
using ModalDisplay = Da.Program.ModalDisplay;
using Msg = Da.Program.Msg;
using DatasetModel = Annotations.DatasetModel<Da.Gantt.GanttViewState>;
using Selection = Da.TimelineNodeSelection<Microsoft.FSharp.Core.FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>;

namespace Da.Views
{
    /// <summary>
    /// Builds every control once in the constructor and redraws them from each model in View. The
    /// controls only send messages. Outside the model it keeps the dismissed error, the open modal
    /// window and its kind, and the screens, which are created on first use.
    /// </summary>
    public class MainWindow : Window
    {
        readonly MenuItem showNearCritical = new MenuItem { Header = "Show near-critical activities in the report", IsCheckable = true };
        readonly TextBlock instant = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
        readonly ListBox timeline = new ListBox();
        readonly ContentControl screen = new ContentControl();
        readonly TextBlock noDataset = new TextBlock { Margin = new Thickness(16), TextWrapping = TextWrapping.Wrap };
        readonly Border error = new Border { Background = Brushes.MistyRose, Padding = new Thickness(4) };
        readonly TextBlock errorText = new TextBlock { TextWrapping = TextWrapping.Wrap };
        readonly Border progress = new Border { Background = Brushes.AliceBlue, Padding = new Thickness(4) };
        readonly ProgressBar progressBar = new ProgressBar { Width = 300, Height = 16 };
        readonly TextBlock progressText = new TextBlock { Margin = new Thickness(8, 0, 8, 0) };
        readonly StackPanel find;
        readonly TextBox findText = new TextBox { Width = 160 };
        readonly TextBlock found = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
        readonly StackPanel annotations;
        readonly TextBlock annotationText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8, 0, 8, 0) };
        readonly PaneHost timelinePane;
        /// <summary>
        /// Starts as a no-op, so clicks before the first View call are dropped; each View call
        /// rebinds it to that call's dispatch.
        /// </summary>
        Action<Msg> send = _ => { };
        /// <summary>
        /// The last model drawn; it is null until View first runs, which Closing and MoveInstant
        /// check for.
        /// </summary>
        Model model;
        ReportScreen report;
        GanttScreen gantt;
        NetworkScreen network;
        /// <summary>
        /// The exception whose banner was dismissed, compared by reference, so the same error stays
        /// hidden across redraws while a different error shows again.
        /// </summary>
        Exception dismissedError;
        ModalWindow modal;
        /// <summary>
        /// The ModalDisplay that the open window was made for; ShowModal compares it with the
        /// model's modal to decide whether to replace the window.
        /// </summary>
        ModalDisplay modalShown = ModalDisplay.NoModal;
        /// <summary>
        /// Set while DrawTimeline changes the list, so that SelectionChanged does not send the
        /// model's own selection back as a message.
        /// </summary>
        bool drawing;

        public MainWindow()
        {
            Title = "Delay Analysis";
            Width = 1280;
            Height = 800;
            var menu = new Menu();
            menu.Items.Add(Menu("_File",
                Item("_Open dataset...", () => Msg.OpenDataset),
                Item("Export the _report...", () => Msg.LaunchReportExport),
                Item("Export the _Gantt's schedules...", () => Msg.LaunchGanttExport),
                Item("_Flush the logs", () => Msg.FlushLogs),
                Item("E_xit", () => Msg.Exit)));
            menu.Items.Add(Menu("_View",
                Item("_Report", () => Msg.NewSelectScreen(Screen.Report)),
                Item("_Gantt", () => Msg.NewSelectScreen(Screen.Gantt)),
                Item("_Network", () => Msg.NewSelectScreen(Screen.Network)),
                Item("_Find an activity", () => Msg.NewSetIsFindActive(true, true))));
            // Clicking only sends ChangeReportingSetting; View then sets the check mark from
            // ShowNearCriticalInReport, so the menu follows the model.
            showNearCritical.Click += (_, _) => send(Msg.ChangeReportingSetting);
            menu.Items.Add(Menu("_Analysis",
                Item("Target the project _finish", () => Msg.NewSetTargetActivityView(ElementHandle.ProjectFinish)),
                Item("_Near-critical threshold...", () => Msg.StartNearCriticalEdit),
                Item("_Clear the near-critical threshold", () => Msg.ClearNearCritical),
                showNearCritical));
            menu.Items.Add(Menu("_Help", Item("_Licence...", () => Msg.ManageLicense)));

            var move = Ui.Row(instant);
            // Inserting each minus button at index 0 puts the coarsest units next to the instant:
            // the row ends as "- minute, - hour, - day, instant, + day, + hour, + minute".
            foreach (var (unit, name) in new[] { (MoveCurrentInstantUnit.Day, "day"), (MoveCurrentInstantUnit.Hour, "hour"), (MoveCurrentInstantUnit.Minute, "minute") })
            {
                move.Children.Insert(0, Ui.Button("- " + name, () => MoveInstant(true, unit)));
                move.Children.Add(Ui.Button("+ " + name, () => MoveInstant(false, unit)));
            }
            var toolbar = Ui.Row(Ui.Button("Report", () => send(Msg.NewSelectScreen(Screen.Report))), Ui.Button("Gantt", () => send(Msg.NewSelectScreen(Screen.Gantt))),
                Ui.Button("Network", () => send(Msg.NewSelectScreen(Screen.Network))), new Separator(), move);

            // Dismiss hides the banner and remembers the exception, so View keeps it collapsed; if
            // the modal is not an Error, null is remembered.
            error.Child = Ui.Row(errorText, Ui.Button("Dismiss", () => { dismissedError = (model.Modal as ModalDisplay.Error)?.Exception; error.Visibility = Visibility.Collapsed; }));
            progress.Child = Ui.Row(progressText, progressBar, Ui.Button("Cancel", () =>
            {
                // The cancel message is sent only while the model is Processing, and it carries
                // that state's Restore value.
                if (model.Modal is ModalDisplay.Processing processing) send(Msg.NewCancelDatasetProcessing(processing.Restore));
            }));
            // Pressing Enter in the text box sends the same message as the Find button.
            findText.KeyDown += (_, e) => { if (e.Key == System.Windows.Input.Key.Enter) send(Msg.NewFindActivity(new FindActivityArgs(findText.Text))); };
            find = Ui.Row(new Label { Content = "Find activity ID" }, findText,
                Ui.Button("Find", () => send(Msg.NewFindActivity(new FindActivityArgs(findText.Text)))), found,
                Ui.Button("Make it the target", () =>
                {
                    // The find bar is visible only while a dataset is loaded (View collapses it
                    // otherwise), so Dataset.Value is read here without a check.
                    var toFind = model.Dataset.Value.FindState.ToFind;
                    if (toFind.IsSome) send(Msg.NewSetTargetActivityView(toFind.Value.handle));
                }),
                Ui.Button("Clear", () => send(Msg.NewSetActivityToFind(FSharpValueOption<ElementHandle>.ValueNone, false))),
                Ui.Button("Close", () => send(Msg.NewSetIsFindActive(false, false))));
            annotations = Ui.Row(Ui.Button("<", () => send(Msg.PrevAnnotationPage)), Ui.Button(">", () => send(Msg.NextAnnotationPage)), annotationText);

            timeline.SelectionChanged += (_, _) =>
            {
                // Ignores selection changes that DrawTimeline makes, and any item whose Tag is not
                // a TimelineNode.
                if (drawing || timeline.SelectedItem is not ListBoxItem { Tag: TimelineNode node }) return;
                send(Msg.NewSelectTimelineNode(FSharpValueOption<Selection>.NewValueSome(
                    new Selection(FSharpValueOption<int>.ValueNone, true, node.idx, SuperListBoxSelectionOffsetMode.SelectNodeWith_startTime))));
            };
            // The timeline sits beside the screen in a pane host that uses pane setting 1 and size
            // 280; pane changes are sent back as UpdatePanes.
            timelinePane = new PaneHost(Program.paneSettings[1], timeline, screen, 280, (panes, setting, state) => send(Msg.NewUpdatePanes(panes, setting, state)));

            // The banners and bars start collapsed, and View shows them as the model requires.
            error.Visibility = progress.Visibility = find.Visibility = annotations.Visibility = Visibility.Collapsed;
            var top = Ui.Column(menu, toolbar, error, progress, find);
            var root = new DockPanel();
            DockPanel.SetDock(top, Dock.Top);
            DockPanel.SetDock(annotations, Dock.Bottom);
            root.Children.Add(top);
            root.Children.Add(annotations);
            // A DockPanel gives its last child the remaining space, so the timeline pane, added
            // last, fills what the top rows and the annotation row leave.
            root.Children.Add(timelinePane);
            Content = root;
            Closing += (_, e) =>
            {
                // Before the first model, or once the model is shutting down, the window closes.
                // Otherwise the close is cancelled and Exit is sent, so the program decides when
                // to close.
                if (model == null || model.IsShuttingDown) return;
                e.Cancel = true;
                send(Msg.Exit);
            };
        }

        MenuItem Menu(string header, params MenuItem[] items)
        {
            var menu = new MenuItem { Header = header };
            foreach (var item in items) menu.Items.Add(item);
            return menu;
        }

        MenuItem Item(string header, Func<Msg> msg)
        {
            var item = new MenuItem { Header = header };
            // The message function runs at click time, so the message is built from the state at
            // that moment.
            item.Click += (_, _) => send(msg());
            return item;
        }

        void MoveInstant(bool backward, MoveCurrentInstantUnit unit)
        {
            // Moves the instant only when a dataset is loaded and the Gantt has session
            // parameters; the program's handler is called directly to build the message to send.
            if (model?.Dataset is { IsSome: true } dataset && model.GanttControl.SessionParams.IsSome)
                send(Program.handleMoveCurrentInstantRequested(new MoveCurrentInstantParameter(backward, unit, false), model, dataset.Value, null));
        }

        /// <summary>The view function: draws the model; the elements dispatch through dispatch.</summary>
        public void View(Model newModel, FSharpFunc<Msg, Unit> dispatch)
        {
            // The previous model is kept so that its progress object and dataset can be compared
            // by reference below.
            var previous = model;
            model = newModel;
            send = msg => dispatch.Invoke(msg);
            Title = model.Title;
            showNearCritical.IsChecked = model.ShowNearCriticalInReport;
            errorText.Text = model.Modal is ModalDisplay.Error { Exception: var exception } ? "Error: " + exception.Message : "";
            // The banner shows only for an Error modal whose exception is not the one dismissed;
            // an error text is set even while the banner is hidden.
            error.Visibility = model.Modal is ModalDisplay.Error e && e.Exception != dismissedError ? Visibility.Visible : Visibility.Collapsed;
            progress.Visibility = model.Modal is ModalDisplay.Processing ? Visibility.Visible : Visibility.Collapsed;
            // Subscribes only when the progress object changes, so the same object is not
            // subscribed twice; Changed is routed through Ui.OnUiThread before drawing.
            if (!ReferenceEquals(previous?.Progress, model.Progress))
                model.Progress.Changed += (_, _) => Ui.OnUiThread(this, DrawProgress);
            // Also draws the current progress at once, without waiting for a Changed event.
            DrawProgress();
            timelinePane.Update(model.Panes);
            ShowModal();

            // Without a dataset, the screen shows a prompt or the licence message, the find and
            // annotation rows are hidden, and the timeline is emptied.
            if (model.Dataset.IsNone)
            {
                noDataset.Text = model.License.IsLicensed ? "Open a dataset: File > Open dataset." : "Not licensed: " + model.License.Message + " (Help > Licence).";
                screen.Content = noDataset;
                find.Visibility = annotations.Visibility = Visibility.Collapsed;
                timeline.Items.Clear();
                instant.Text = "";
                return;
            }
            var dataset = model.Dataset.Value;
            // The previous dataset, or null, is passed so that DrawTimeline rebuilds the list only
            // when the partitioned data differ.
            DrawTimeline(previous?.Dataset is { IsSome: true } before ? before.Value : null, dataset);
            instant.Text = dataset.CurrentInstant.IsSome ? dataset.CurrentTime.ToString("g") : "(no instant selected)";
            find.Visibility = dataset.FindState.IsActive ? Visibility.Visible : Visibility.Collapsed;
            var toFind = dataset.FindState.ToFind;
            found.Text = toFind.IsSome ? $"{toFind.Value.handle.code}  {toFind.Value.handle.name}" : "";
            // The annotation row is visible only when there are pages, but its text is set from
            // Current in every case.
            annotations.Visibility = dataset.Annotations.Pages.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            annotationText.Text = $"{dataset.Annotations.Current.title}: {dataset.Annotations.Current.text}";

            // Only the screen shown is drawn; a screen is drawn again when it is shown.
            if (model.Screen.IsReport) (report ??= new ReportScreen(msg => send(msg))).Update(model, dataset);
            else if (model.Screen.IsGantt) (gantt ??= new GanttScreen(msg => send(msg))).Update(model, dataset);
            else (network ??= new NetworkScreen(msg => send(msg))).Update(model, dataset);
            // The content is chosen with the same tests as the update above, so the screen shown
            // is always the one just drawn.
            screen.Content = model.Screen.IsReport ? report : model.Screen.IsGantt ? gantt : network;
        }

        void DrawProgress()
        {
            var current = model?.Progress.Current;
            // With no model or no current step there is nothing to draw, and the last text stays.
            if (current == null) return;
            progressText.Text = $"Step {current.step} of {current.numSteps}: {current.description}";
            progressBar.Value = current.percent;
        }

        void DrawTimeline(DatasetModel before, DatasetModel dataset)
        {
            drawing = true;
            // The items are rebuilt only when the Partitioned object changes by reference; moving
            // the instant within the same partition only changes the selection.
            if (!ReferenceEquals(before?.Partitioned, dataset.Partitioned))
            {
                timeline.Items.Clear();
                var baseDate = dataset.Partitioned.dataset.baseDate;
                foreach (var node in dataset.Partitioned.timeline.nodes)
                    timeline.Items.Add(new ListBoxItem { Tag = node, Content = NodeText(node, baseDate), Padding = new Thickness(node.parentIdx < 0 ? 0 : 16, 1, 0, 1) });
            }
            // The item index equals the node index because the items are added in node order; -1
            // clears the selection when no instant is chosen.
            timeline.SelectedIndex = dataset.CurrentInstant.IsSome ? dataset.CurrentInstant.Value.nodeIdx : -1;
            if (timeline.SelectedItem != null) timeline.ScrollIntoView(timeline.SelectedItem);
            drawing = false;
        }

        /// <summary>
        /// Instants are minutes after baseDate, and the net impact in minutes is shown in hours: 90
        /// gives "1.5 h" and 120 gives "2 h". Period numbers are shown starting at 1.
        /// </summary>
        static string NodeText(TimelineNode node, DateTime baseDate) => node.ty switch
        {
            TimelineNodeType.TimelinePeriod period => $"Period {period.item.periodIdx + 1}: {baseDate.AddMinutes(node.startInstant):d} to {baseDate.AddMinutes(node.finishInstant):d}, net impact {period.item.targetFinishStats.netImpact / 60.0:0.#} h",
            TimelineNodeType.ScheduleRevisedEvent => $"Revisions at {baseDate.AddMinutes(node.finishInstant):g}",
            _ => $"Event at {baseDate.AddMinutes(node.startInstant):g}",
        };

        /// <summary>Opens the modal window of the model's modal, closing the one shown before.</summary>
        void ShowModal()
        {
            // The open dataset dialog and licence window get the model's state on every draw, even
            // when the modal itself is unchanged.
            if (modal is DatasetDialog dialog && model.Modal.Equals(ModalDisplay.DatasetDialog)) dialog.Update(model.DatasetManagement);
            if (modal is LicenseWindow license) license.Update(model.License);
            // For the same modal, the open window is kept and no new one is made.
            if (model.Modal.Equals(modalShown)) return;
            modal?.CloseFromModel();
            modal = null;
            // modalShown is updated even when no window is opened below, for example for
            // Processing or Error, or for an export with no dataset.
            modalShown = model.Modal;
            var dataset = model.Dataset.IsSome ? model.Dataset.Value : null;
            // Passed to the licence window as its close action; it sends the dataset management's
            // CloseDialog message.
            Action closeModal = () => send(Msg.NewDatasetManagement(DatasetManagement.Msg.NewExternal(DatasetManagement.ExternalMsg.CloseDialog)));
            if (model.Modal.Equals(ModalDisplay.DatasetDialog))
            {
                var datasetDialog = new DatasetDialog(msg => send(Msg.NewDatasetManagement(msg)));
                datasetDialog.Update(model.DatasetManagement);
                modal = datasetDialog;
            }
            else if (model.Modal.Equals(ModalDisplay.License))
            {
                var licenseWindow = new LicenseWindow(msg => send(msg), closeModal);
                licenseWindow.Update(model.License);
                modal = licenseWindow;
            }
            else if (model.Modal.Equals(ModalDisplay.ReportExport) && dataset != null) modal = new ReportExportWindow(msg => send(msg), dataset.Report.exportVM);
            else if (model.Modal.Equals(ModalDisplay.GanttExport) && dataset != null) modal = new GanttExportWindow(msg => send(msg), dataset.ViewState.exportVM);
            else if (model.Modal.Equals(ModalDisplay.NearCriticalEdit) && dataset != null) modal = new NearCriticalWindow(msg => send(msg), dataset.Simulation.NearCriticalThresholdHours);
            if (modal == null) return;
            // The owner keeps the window above the main window. Show returns at once, so the main
            // window stays usable and the model decides when the window closes.
            modal.Owner = this;
            modal.Show();
        }
    }
}
