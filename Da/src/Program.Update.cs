/*
 * The program's init and update: the licence check, the dataset dialog and the analysis of the
 * dataset it loads, the timeline, screens, Report and Gantt exports, Gantt and Network settings,
 * find, target and near-critical reanalysis (cancel restores), annotations, revision sort keys,
 * panes, logs and exit. Program-wide settings are stored as the settings of dataset Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Da.Shared;
using Drarotro.Scheduling;
using Elmish;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Da
{
    using Cmds = FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>;
    using Update = Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>;
    using DatasetModel = Annotations.DatasetModel<Gantt.GanttViewState>;
    using ResimulationResult = Types.Cancellable<DelayCalculation.PartitionedDataset>;

    public static partial class Program
    {
        public static readonly Guid programSettingsId = Guid.Empty;
        public const string ShowNearCriticalInReportSetting = "report show near critical";
        public const string GanttColumnsSetting = "gantt columns";
        /// <summary>
        /// The setting names read back by init; each stored value has the form
        /// "name;size;collapsed", which UpdatePanes writes.
        /// </summary>
        public static readonly string[] paneSettings = { "report sections pane", "timeline pane", "gantt details pane", "network legend pane" };
        /// <summary>
        /// Enum.GetValues builds a new array on every access.
        /// </summary>
        public static LabelsMode[] labelModes => Enum.GetValues<LabelsMode>();

        /// <summary>The dispatch of the running loop, for work that reports outside a command (the Gantt's structure updates).</summary>
        public sealed class DispatchHolder
        {
            /// <summary>
            /// Null until the running loop sets it; while it is null, Dispatch drops messages.
            /// </summary>
            public FSharpFunc<Msg, Unit> dispatch;

            public void Dispatch(Msg msg) => dispatch?.Invoke(msg);
        }

        internal sealed partial class LabelsModeIsSelected
        {
            /// <summary>
            /// True when the given mode is the one the network currently renders labels with.
            /// </summary>
            public override bool Invoke(LabelsMode mode) => datasetModel.Network.RenderInputs.labelsMode == mode;
        }

        /// <summary>The node of the timeline an instant falls in: the event node of its period holding it, else the period's node.</summary>
        internal static TimelineNode getNodeFromCurrentInstant<T>(Annotations.DatasetModel<T> dataset, int instant)
        {
            var timeline = dataset.Partitioned.timeline;
            var roots = timeline.periodRoots.rawArrayUnsafe;
            // FindLastIndex assumes the period roots are in ascending start order. Max clamps -1
            // to 0 for an instant before the first period: with periods starting at 0, 100 and
            // 200, an instant of 150 gives period 1 and -5 gives period 0.
            int period = Math.Max(0, Array.FindLastIndex(roots, root => root.startInstant <= instant));
            var events = timeline.timelineEventNodesByPeriod.rawArrayUnsafe[period].eventNodes;
            // Event nodes cover the half-open range from start to finish, so an instant equal to a
            // node's finish belongs to the next node or falls back to the period root.
            return events.FirstOrDefault(node => node.startInstant <= instant && instant < node.finishInstant) ?? roots[period];
        }

        static Update noCmd(Model model) => Tuple.Create(model, Cmds.Empty);

        static Update withDataset(Model model, DatasetModel dataset) =>
            noCmd(model with { Dataset = FSharpValueOption<DatasetModel>.NewValueSome(dataset) });

        /// <summary>
        /// For example, kind K with key number 1 and "key" gives "revision sort key K 1"; the same
        /// string serves as both the setting name and the key in the model's map.
        /// </summary>
        static string revisionSetting(SyntheticEventKind kind, int keyNumber, string what) => $"revision sort {what} {kind} {keyNumber}";

        static FSharpValueOption<string> readSetting(Types.ApplicationContext appCtx, string name) =>
            Database.tryReadDatasetSetting(appCtx.database, programSettingsId, name);

        static void writeSetting(Types.ApplicationContext appCtx, string name, string value) =>
            Database.tryWriteDatasetSetting(appCtx.database, programSettingsId, name, value);

        /// <summary>The model at start, with the stored settings read back; it checks the licence first.</summary>
        public static Update init(Types.ApplicationContext appCtx, DispatchHolder dispatch, Action shutDownApplication)
        {
            // A stored value "timeline pane;250;false" becomes a map entry keyed "timeline pane"
            // with size 250 and collapsed false; unstored panes are left out of the map.
            var panes = paneSettings.Select(name => (name, value: readSetting(appCtx, name))).Where(pane => pane.value.IsSome)
                .Select(pane => pane.value.Value.Split(';')).Aggregate(MapModule.Empty<string, ScreenPaneState>(), (map, parts) =>
                    map.Add(parts[0], new ScreenPaneState(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), parts[2] == "true")));
            // A stored "Name:120,Start:80" gives two columns with widths 120 and 80; a missing or
            // empty setting gives no columns. Widths are parsed in the invariant culture, matching
            // how UpdateGanttColumns writes them.
            var columns = readSetting(appCtx, GanttColumnsSetting) is { IsSome: true } stored && stored.Value.Length > 0
                ? stored.Value.Split(',').Select(col => col.Split(':')).Select(parts => new GanttColumn(parts[0], double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture))).ToArray()
                : Array.Empty<GanttColumn>();
            var keys = MapModule.Empty<string, RevisionKey>();
            var directions = MapModule.Empty<string, RevisionKeyDirection>();
            // Three sort keys per synthetic event kind are read; each key and direction is
            // optional, and stored names are parsed back with Enum.Parse.
            foreach (var kind in Enum.GetValues<SyntheticEventKind>())
                for (int keyNumber = 0; keyNumber < 3; keyNumber++)
                {
                    if (readSetting(appCtx, revisionSetting(kind, keyNumber, "key")) is { IsSome: true } key)
                        keys = keys.Add(revisionSetting(kind, keyNumber, "key"), Enum.Parse<RevisionKey>(key.Value));
                    if (readSetting(appCtx, revisionSetting(kind, keyNumber, "direction")) is { IsSome: true } dir)
                        directions = directions.Add(revisionSetting(kind, keyNumber, "direction"), Enum.Parse<RevisionKeyDirection>(dir.Value));
                }
            var model = new Model(appCtx, "Delay Analysis", new LicenseState(false, ""), ModalDisplay.NoModal, Gui.report, Screen.Report, null,
                FSharpValueOption<DatasetModel>.ValueNone, new Views.GanttControlController(), new Controls.SuperListBoxController(), new Gantt.GanttDataRepository(),
                new DelayCalculation.SchedulingOptions(false, false), TimelinePartitionScheme.Periods, new PaneStates(panes), columns, keys, directions,
                readSetting(appCtx, ShowNearCriticalInReportSetting) is { IsSome: true } show && show.Value == "true",
                new Helpers.CancellationSessionManager(), new ProgressReporter(), dispatch, shutDownApplication, false);
            // The first command checks the licence, so the License state is known before
            // OpenDataset is handled.
            return Tuple.Create(model, Cmd.OfFunc.result(Msg.CheckLicense));
        }

        /// <summary>Runs work on the thread pool and dispatches its result, or ErrorOccurred when it throws.</summary>
        static Cmds background<T>(Func<Task<T>> work, Func<T, Msg> ofResult) =>
            Cmd.OfTask.either(FSharpFunc<Unit, Task<T>>.FromConverter(_ => Task.Run(work)), null,
                FSharpFunc<T, Msg>.FromConverter(result => ofResult(result)), FSharpFunc<Exception, Msg>.FromConverter(Msg.NewErrorOccurred));

        /// <summary>
        /// Only a Complete result produces a message; any other outcome becomes NoOp, so a
        /// cancelled run leaves the model as it is.
        /// </summary>
        static Msg ofCancellable<T>(Types.Cancellable<T> result, Func<T, Msg> ofComplete) =>
            result is Types.Cancellable<T>.Complete complete ? ofComplete(complete.Item) : Msg.NoOp;

        /// <summary>The analysis of a loaded dataset, in a cancellation session of the model.</summary>
        internal static Types.Cancellable<Tuple<DelayCalculation.PartitionedDataset, DelayCalculation.ScheduleInputsOutputsCache>> PartitionLoadedDataset(
            Types.ApplicationContext appCtx, Model model, DatasetManagement.OpenProjectModel openProjectModel, DatasetManagement.StoredDataset storedDataset,
            DelayCalculation.LoadedDataset loadedDataset, IProgress<DelayCalculation.CalculationProgress> progress)
        {
            // The session is disposed when the analysis returns, whether it completed or was
            // cancelled. A fresh load always starts with the project finish as its target.
            using var session = model.Cancellation.StartSession();
            return DelayCalculation.partitionLoadedDataset(session.token, progress, loadedDataset, Engine.BackwardPassTarget.ProjectFinish, 0, model.SchedulingOptions);
        }

        internal static void ReportCalculationProgress(Model model, DelayCalculation.CalculationProgress progress) => model.Progress.Report(progress);

        internal static async Task<ResimulationResult> RunResimulationWithTarget(Types.ApplicationContext appCtx, Model model, DatasetModel dataset,
            Engine.BackwardPassTarget newTarget, IProgress<DelayCalculation.CalculationProgress> progress, Task ganttStoppingTask)
        {
            // The Gantt must finish stopping before the reanalysis starts. The session begins only
            // afterwards, so a cancel requested before that point goes to whatever session is
            // current.
            await ganttStoppingTask;
            using var session = model.Cancellation.StartSession();
            // Keeps the current near-critical minutes and changes only the target.
            return ResimulateWithTarget(appCtx, model, dataset, newTarget, progress, session, dataset.Partitioned.simulation.parameters.nearCriticalMinutes, model.PartitionScheme);
        }

        internal static async Task<ResimulationResult> RunResimulationWithNearCriticalMax(Types.ApplicationContext appCtx, Model model, DatasetModel dataset,
            int nearCriticalMaxMinutes, IProgress<DelayCalculation.CalculationProgress> progress, Task ganttStoppingTask)
        {
            await ganttStoppingTask;
            using var session = model.Cancellation.StartSession();
            // Keeps the current target and changes only the near-critical limit.
            return ResimulateWithNearCriticalMax(appCtx, model, dataset, nearCriticalMaxMinutes, progress, session, dataset.Partitioned.simulation.parameters.target, model.PartitionScheme);
        }

        /// <summary>The Gantt's structure processor runs again after a reanalysis stopped it.</summary>
        static DatasetModel withGanttProcessing(DatasetModel dataset)
        {
            // Starts the processor only when it is idle, and returns the same dataset object
            // because the processor itself holds the state.
            if (!dataset.ViewState.structureProcessor.isProcessing)
                dataset.ViewState.structureProcessor.StartProcessingRequests();
            return dataset;
        }

        static Simulation.SimulationPtr simPtr(DatasetModel dataset) =>
            TimelineModule.convertToSimPtr(dataset.Partitioned.timeline, eventPtr(dataset));

        static TimelineEventPtr eventPtr(DatasetModel dataset) => TimelineModule.convertToEventPtr(nodePtr(dataset));

        /// <summary>The current instant, else the default one: the first period's start.</summary>
        static TimelineNodePtr nodePtr(DatasetModel dataset) =>
            dataset.CurrentInstant.IsSome ? dataset.CurrentInstant.Value : new TimelineNodePtr(dataset.Partitioned.timeline.nodes[0], dataset.Partitioned.timeline.nodes[0].startInstant);

        static FSharpValueOption<TimelineEventPtr> currentEventPtr(DatasetModel dataset) =>
            dataset.CurrentInstant.IsSome ? FSharpValueOption<TimelineEventPtr>.NewValueSome(eventPtr(dataset)) : FSharpValueOption<TimelineEventPtr>.ValueNone;

        static ElementHandle activityHandle(DelayCalculation.PartitionedDataset partitioned, int activityId)
        {
            var network = partitioned.dataset.schedule.data.network;
            // Takes the latest snapshot in which the activity exists and uses its name index. Last
            // throws when no snapshot contains the activity.
            var snapshot = partitioned.dataset.snapshots.rawArrayUnsafe.Last(s => s.activityExists[activityId]);
            return new ElementHandle(FSharpValueOption<int>.NewValueSome(activityId), network.activityCodes.rawArrayUnsafe[activityId],
                network.names.rawArrayUnsafe[snapshot.activityNames.rawArrayUnsafe[activityId]]);
        }

        /// <summary>The Gantt's view state of a new dataset, with its stored settings read back, shown at the dataset's start.</summary>
        static Gantt.GanttViewState newGanttViewState(Model model, Guid datasetId, DelayCalculation.PartitionedDataset partitioned, DelayCalculation.ScheduleInputsOutputsCache cache)
        {
            // The view state's callbacks only dispatch messages, so structure updates and expand
            // or collapse commands go back through update; both commands are always enabled.
            var viewState = Gantt.initViewState(model.AppCtx.database, datasetId, cache, FSharpFunc<Unit, Unit>.FromConverter(_ => { model.Dispatch.Dispatch(Msg.UpdateGanttStructure); return null; }),
                new Controls.SuperGridBoxController(), new Views.GanttSlimController(), new Controls.SuperGridBoxController(), new Views.GanttSlimController(),
                new Views.SelectedActivityDetailsController(), new Views.SelectedWbsNodeDetailsController(), new Views.ScheduleDetailsController(),
                new Views.CommandManagerCommand(_ => model.Dispatch.Dispatch(Msg.GanttExpandAll), _ => true),
                new Views.CommandManagerCommand(_ => model.Dispatch.Dispatch(Msg.GanttCollapseAll), _ => true));
            // ValueNone as the event pointer builds the view before any instant is selected.
            return Gantt.updateViewStateAfterReanalysis(model.GanttControl, partitioned, FSharpValueOption<TimelineEventPtr>.ValueNone, viewState);
        }

        static Update datasetInitialized(Model model, TimeSpan elapsed, Guid datasetId, string name, DelayCalculation.ScheduleInputsOutputsCache cache, DelayCalculation.PartitionedDataset partitioned)
        {
            Framework.Log.Information("dataset analysed in {analysisTimeMs} ms", (long)elapsed.TotalMilliseconds);
            var parameters = partitioned.simulation.parameters;
            // An activity target gets a handle with the activity's code and name; any other target
            // uses the project-finish handle.
            var target = parameters.target is Engine.BackwardPassTarget.Activity a ? activityHandle(partitioned, a.Item) : ElementHandle.ProjectFinish;
            var report = Report.createReportData(model.AppCtx.database, datasetId, partitioned, cache, name);
            var sectionRows = model.ReportSections.Rows;
            // The report sections list is refilled in place; each row's id is its section's index,
            // and the loaded section's row gets 1 where the other rows get 0.
            sectionRows.Clear();
            sectionRows.AddRange(report.sections.rawArrayUnsafe.Select((section, id) => new Controls.SuperListBoxItem(id, section, -1, id == report.loadedSection ? 1 : 0, isSelectable: true)));
            // The network starts with activity-id labels, criticality colours, the model's
            // partition scheme, no expanded nodes and no selected node.
            var network = new Annotations.NetworkState(new Views.NetworkViewController(),
                new NetworkRenderInputs(LabelsMode.ActivityId, ColorsMode.Criticality, model.PartitionScheme, SetModule.Empty<int>(), FSharpValueOption<int>.ValueNone), false);
            var exportOptions = new Annotations.ReportExportOptions(report.exportVM.IsInConsolidatedMode, report.exportVM.ConsolidatedPath, report.exportVM.SeparatedDirectory, report.exportVM.AutoOpen);
            // The threshold is kept in hours: 90 near-critical minutes become 1.5.
            var dataset = new DatasetModel(datasetId, name, partitioned, cache, report, newGanttViewState(model, datasetId, partitioned, cache),
                FSharpValueOption<TimelineNodePtr>.ValueNone, new Annotations.SimulationState(parameters.target, target, parameters.nearCriticalMinutes / 60d, false), network,
                new Annotations.ReportExport(exportOptions), new Annotations.FindState(false, false, true, FSharpValueOption<Annotations.ActivityToFind>.ValueNone),
                new Annotations.AnnotationsState(Array.Empty<Annotations.AnnotationPage>(), 0));
            return noCmd(model with { Title = name, Modal = ModalDisplay.NoModal, Dataset = FSharpValueOption<DatasetModel>.NewValueSome(dataset) });
        }

        static Update reanalysisCompleted(Model model, DatasetModel dataset, DelayCalculation.PartitionedDataset partitioned)
        {
            // The Gantt processor is restarted before the view state is rebuilt at the current
            // event, since the reanalysis stopped it.
            dataset = withGanttProcessing(dataset);
            var viewState = Gantt.updateViewStateAfterReanalysis(model.GanttControl, partitioned, currentEventPtr(dataset), dataset.ViewState);
            var updated = dataset with
            {
                Partitioned = partitioned,
                Report = Report.createReportData(model.AppCtx.database, dataset.Id, partitioned, dataset.Cache, dataset.Name),
                ViewState = viewState,
                Simulation = dataset.Simulation with { NearCriticalThresholdHours = partitioned.simulation.parameters.nearCriticalMinutes / 60d, IsEditingNearCritical = false },
            };
            return noCmd(model with { Modal = ModalDisplay.NoModal, Dataset = FSharpValueOption<DatasetModel>.NewValueSome(updated) });
        }

        static Update resimulateWithNearCritical(Model model, DatasetModel dataset, double hours)
        {
            // The new threshold is shown at once, while the background run still receives the
            // earlier dataset.
            var editing = dataset with { Simulation = dataset.Simulation with { NearCriticalThresholdHours = hours } };
            // The Processing modal holds RestoreNearCriticalThreshold, which is what a cancel
            // undoes.
            return Tuple.Create(model with { Modal = new ModalDisplay.Processing(RestorationStep.RestoreNearCriticalThreshold), Dataset = FSharpValueOption<DatasetModel>.NewValueSome(editing) },
                background(() => ResimulateWithNearCriticalMaxAsync(model.AppCtx, model, dataset, (int)Math.Round(hours * 60)),
                    result => ofCancellable(result, Msg.NewReanalysisCompletedAfterNearCriticalEdit)));
        }

        static Update goToActivity(Model model, DatasetModel dataset, int activityId, ActivityFocusBehavior focusBehavior) =>
            withDataset(model, dataset with { ViewState = Gantt.goToActivity(dataset.Cache, dataset.Partitioned, simPtr(dataset), dataset.ViewState, model.GanttControl, activityId, focusBehavior) });

        /// <summary>Goes to an activity on the screen shown.</summary>
        static Msg goToActivityMsg(Model model, int activityId) =>
            model.Screen.IsNetwork ? Msg.NewGoToNetworkActivity(FSharpValueOption<int>.NewValueSome(activityId))
            : model.Screen.IsGantt ? Msg.NewGoToGanttActivity(FSharpValueOption<int>.NewValueSome(activityId), ActivityFocusBehavior.ZoomToBar)
            : Msg.NoOp;

        static Update setActivityToFind(Model model, DatasetModel dataset, ElementHandle handle, bool focusOnActivity)
        {
            var findState = dataset.FindState with { ToFind = FSharpValueOption<Annotations.ActivityToFind>.NewValueSome(new Annotations.ActivityToFind(handle, focusOnActivity)) };
            // Highlighting happens only when matches are highlighted and the handle names an
            // activity. A row lookup that finds nothing passes null to the Gantt.
            if (dataset.FindState.HighlightMatches && handle.activityId.IsSome)
            {
                dataset.Network.View.SetHighlightedVertex(handle.activityId, true);
                var row = Gantt.getRowIdFromActId(dataset.ViewState.filterGroupSortOptions.groupByWbs, dataset.ViewState.wbsActivityUnificationTree, model.GanttControl.encoding, handle.activityId.Value);
                model.GanttControl.SetHighlightedRow(row.IsSome ? row.Value : null, true);
            }
            var updated = model with { Dataset = FSharpValueOption<DatasetModel>.NewValueSome(dataset with { FindState = findState }) };
            // The go-to message is chosen from the screen shown before this update.
            return Tuple.Create(updated, focusOnActivity && handle.activityId.IsSome ? Cmd.OfFunc.result(goToActivityMsg(model, handle.activityId.Value)) : Cmds.Empty);
        }

        static Update selectTimelineNode(Model model, DatasetModel dataset, TimelineNodeSelection<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode> selection)
        {
            var node = dataset.Partitioned.timeline.nodes[selection.nodeIdx];
            // An explicit instant wins; otherwise the end-time offset mode picks the node's
            // finish, and any other mode picks its start.
            int instant = selection.instant.IsSome ? selection.instant.Value
                : selection.offsetMode == Controls.SuperListBoxSelectionOffsetMode.SelectNodeWith_endTime_minInterval ? node.finishInstant : node.startInstant;
            // Gantt processing restarts before the view state is rebuilt at the new event.
            var moved = withGanttProcessing(dataset) with { CurrentInstant = FSharpValueOption<TimelineNodePtr>.NewValueSome(new TimelineNodePtr(node, instant)) };
            return withDataset(model, moved with { ViewState = Gantt.updateViewStateAfterReanalysis(model.GanttControl, moved.Partitioned, currentEventPtr(moved), moved.ViewState) });
        }

        static Update exportReport(Model model, DatasetModel dataset)
        {
            var vm = dataset.Report.exportVM;
            // The options are copied from the view model before StartExport, and they are also
            // stored in the dataset's Export state.
            var options = new Annotations.ReportExportOptions(vm.IsInConsolidatedMode, vm.ConsolidatedPath, vm.SeparatedDirectory, vm.AutoOpen);
            vm.StartExport();
            Report.ExportMode mode = options.IsInConsolidatedMode ? new Report.ExportMode.Consolidated(options.ConsolidatedPath) : new Report.ExportMode.Separated(options.SeparatedDirectory);
            // Captured here on the calling thread because the export runs on the thread pool; it
            // is null when no WPF application exists.
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            var updated = dataset with { Export = new Annotations.ReportExport(options) };
            // The result goes straight to OnReportExportComplete without ofCancellable, so a
            // cancelled export also reaches StopExport.
            return Tuple.Create(model with { Dataset = FSharpValueOption<DatasetModel>.NewValueSome(updated) },
                background(() =>
                {
                    // The session covers only the export and is disposed when the export returns;
                    // progress is written to PercentComplete as it runs.
                    using var session = model.Cancellation.StartSession();
                    return Task.FromResult(Report.export(dispatcher, session.token, FSharpFunc<int, Unit>.FromConverter(p => { vm.PercentComplete = p; return null; }),
                        model.AppCtx.database, dataset.Id, dataset.Partitioned, model.ShowNearCriticalInReport, dataset.Cache, new System.Windows.DpiScale(1, 1), dataset.Report, 10, mode));
                }, Msg.NewOnReportExportComplete));
        }

        static Update exportGantt(Model model, DatasetModel dataset)
        {
            var vm = dataset.ViewState.exportVM;
            vm.StartExport();
            // The model is returned unchanged, and the export's progress and state live in the
            // Gantt's export view model.
            return Tuple.Create(model, background(() =>
            {
                using var session = model.Cancellation.StartSession();
                return Task.FromResult(Gantt.export(session.token, FSharpFunc<int, Unit>.FromConverter(p => { vm.PercentComplete = p; return null; }),
                    model.AppCtx.database, dataset.Id, dataset.Partitioned, dataset.Cache, vm.ExportStartOfPeriod, vm.ExportHalfStep, vm.ExportDirectory));
            }, Msg.NewOnGanttExportComplete));
        }

        static Update updateNetwork(Model model, DatasetModel dataset, Func<NetworkRenderInputs, NetworkRenderInputs> change) =>
            withDataset(model, dataset with { Network = dataset.Network with { RenderInputs = change(dataset.Network.RenderInputs) } });

        static Update datasetManagement(Model model, DatasetManagement.Msg msg)
        {
            // External messages report the dialog's outcome to the program; any other message is
            // the dialog's own and goes to its update below.
            if (msg is DatasetManagement.Msg.External { Item: var external })
            {
                switch (external)
                {
                    case DatasetManagement.ExternalMsg.DatasetLoaded loaded:
                        // The stopwatch starts before the background run, so the logged time
                        // includes queueing as well as the analysis.
                        var stopwatch = Stopwatch.StartNew();
                        // Progress<T> captures the context it is created on, so reports are posted
                        // back to that context.
                        var progress = new Progress<DelayCalculation.CalculationProgress>(p => ReportCalculationProgress(model, p));
                        // The title changes to the dataset's name at once, and the old title is
                        // kept in the restoration step for a cancel.
                        var processing = model with { Title = loaded.datasetName, Modal = new ModalDisplay.Processing(RestorationStep.NewRestorePrevTitle(model.Title)) };
                        return Tuple.Create(processing, background(
                            () => PartitionLoadedDatasetInBackground(model.AppCtx, model, model.DatasetManagement, loaded.storedDataset, loaded.Item3, progress),
                            result => ofCancellable(result, r => Msg.NewDatasetInitialized(stopwatch.Elapsed, loaded.storedDataset.id, loaded.datasetName, r.Item2, r.Item1))));
                    case DatasetManagement.ExternalMsg.ErrorOccurred error:
                        return Tuple.Create(model, Cmd.OfFunc.result(Msg.NewErrorOccurred(error.Item)));
                    default: // CloseDialog
                        return noCmd(model with { Modal = ModalDisplay.NoModal });
                }
            }
            var (dialog, cmds) = DatasetManagement.update(model.AppCtx, msg, model.DatasetManagement);
            // The dialog's commands are mapped so that their messages come back wrapped as
            // DatasetManagement.
            return Tuple.Create(model with { DatasetManagement = dialog }, Cmd.map(FSharpFunc<DatasetManagement.Msg, Msg>.FromConverter(Msg.NewDatasetManagement), cmds));
        }

        public static Update update(Msg msg, Model model)
        {
            switch (msg)
            {
                case Msg.DatasetManagement { Item: var dialogMsg }:
                    return datasetManagement(model, dialogMsg);
                // This guarded case must stay before the next one: when the modal is no longer
                // Processing, the load was cancelled and its late result is dropped.
                case Msg.DatasetInitialized when model.Modal is not ModalDisplay.Processing: // cancelled meanwhile
                    return noCmd(model);
                case Msg.DatasetInitialized initialized:
                    return datasetInitialized(model, initialized.Item1, initialized.Item2, initialized.Item3, initialized.Item4, initialized.Item5);
                case Msg.CancelDatasetProcessing:
                    // The session is cancelled and the Gantt restarted before
                    // CancelDatasetProcessing produces the resulting model.
                    model.Cancellation.TryCancelCurrentSession();
                    if (model.Dataset.IsSome)
                        withGanttProcessing(model.Dataset.Value);
                    return CancelDatasetProcessing(msg, model);
                case Msg.ErrorOccurred { Item: var error }:
                    Framework.Log.Error(error, "error occurred");
                    return noCmd(model with { Modal = new ModalDisplay.Error(error) });
                case Msg.CompoundMsg { Item: var msgs }:
                    var cmds = new List<Cmds>();
                    // Inner messages are applied in order, each to the model the previous one
                    // returned, and their commands are batched in the same order.
                    foreach (var inner in msgs)
                    {
                        var (next, cmd) = update(inner, model);
                        model = next;
                        cmds.Add(cmd);
                    }
                    return Tuple.Create(model, Cmd.batch<IEnumerable<Cmds>, Msg>(cmds));
                case Msg.SelectScreen { Item: var screen }:
                    // While the find picker is open it stays the Gui; otherwise the Gantt screen
                    // gets the Gantt Gui and every other screen gets the report Gui.
                    return noCmd(model with { Screen = screen, Gui = model.Gui.Tag == Gui.Tags.findPicker ? model.Gui : screen.IsGantt ? Gui.gantt : Gui.report });
                case Msg.UpdatePanes panes:
                    // The value uses the "name;size;collapsed" form in the invariant culture,
                    // which init splits on ';' when it reads it back.
                    writeSetting(model.AppCtx, panes.setting, FormattableString.Invariant($"{panes.setting};{panes.state.size};{(panes.state.isCollapsed ? "true" : "false")}"));
                    return noCmd(model with { Panes = panes.Item1 });
                case Msg.UpdateGanttColumns { Item: var columns }:
                    writeSetting(model.AppCtx, GanttColumnsSetting, string.Join(",", columns.Select(col => FormattableString.Invariant($"{col.name}:{col.width}"))));
                    return noCmd(model with { GanttColumns = columns });
                case Msg.ChangeRevisionSortKey key:
                    // The enum's name is stored so init can parse it back with Enum.Parse; Map.Add
                    // replaces any earlier key under the same name.
                    writeSetting(model.AppCtx, revisionSetting(key.Item1, key.keyNumber, "key"), key.Item3.ToString());
                    return noCmd(model with { RevisionSortKeys = model.RevisionSortKeys.Add(revisionSetting(key.Item1, key.keyNumber, "key"), key.Item3) });
                case Msg.ChangeRevisionSortKeyDirection dir:
                    writeSetting(model.AppCtx, revisionSetting(dir.Item1, dir.keyNumber, "direction"), dir.Item3.ToString());
                    return noCmd(model with { RevisionSortKeyDirections = model.RevisionSortKeyDirections.Add(revisionSetting(dir.Item1, dir.keyNumber, "direction"), dir.Item3) });
            }
            // Fieldless cases are matched by number; each label must equal the number given to the
            // shared instance in Msg.
            switch (msg.Tag)
            {
                case 0: // CheckLicense
                    var check = Licensing.LicenseServer.Check(null);
                    return noCmd(model with { License = new LicenseState(check.IsLicensed, check.Message) });
                case 1: // ManageLicense
                    return noCmd(model with { Modal = ModalDisplay.License });
                case 2: // ChangeReportingSetting
                    // The negated value is written before the model flips, so the stored and shown
                    // settings agree.
                    writeSetting(model.AppCtx, ShowNearCriticalInReportSetting, model.ShowNearCriticalInReport ? "false" : "true");
                    return noCmd(model with { ShowNearCriticalInReport = !model.ShowNearCriticalInReport });
                case 3: // OpenDataset: nothing opens while unlicensed
                    if (!model.License.IsLicensed)
                        return noCmd(model with { Modal = ModalDisplay.License });
                    var (dialog, dialogCmds) = DatasetManagement.init(null);
                    return Tuple.Create(model with { Modal = ModalDisplay.DatasetDialog, DatasetManagement = dialog },
                        Cmd.batch<IEnumerable<Cmds>, Msg>(new[] { Cmd.map(FSharpFunc<DatasetManagement.Msg, Msg>.FromConverter(Msg.NewDatasetManagement), dialogCmds), Cmd.OfFunc.result(Msg.NewDatasetManagement(DatasetManagement.Msg.LoadDialog)) }));
                case 62: // FlushLogs
                    // Flushing runs on the thread pool, and FlushLogsCompleted follows once it
                    // finishes.
                    return Tuple.Create(model, Cmd.OfTask.perform(FSharpFunc<Unit, Task<Unit>>.FromConverter(_ => Task.Run(() => { Framework.Log.Flush(); return (Unit)null; })), null, FSharpFunc<Unit, Msg>.FromConverter(_ => Msg.FlushLogsCompleted)));
                case 63: // FlushLogsCompleted
                    // A flush ends in ShutDown only when Exit started it; an ordinary flush stops
                    // here.
                    return Tuple.Create(model, model.IsShuttingDown ? Cmd.OfFunc.result(Msg.ShutDown) : Cmds.Empty);
                case 64: // Exit
                    // Exit starts a sequence of FlushLogs, then FlushLogsCompleted, then ShutDown,
                    // so the logs are written before the application closes.
                    return Tuple.Create(model with { IsShuttingDown = true }, Cmd.OfFunc.result(Msg.FlushLogs));
                case 65: // ShutDown
                    model.ShutDownApplication();
                    return noCmd(model);
                case 68: // NoOp
                    return noCmd(model);
            }
            // Every remaining message needs a loaded dataset; without one, it leaves the model
            // unchanged.
            return model.Dataset.IsSome ? updateDataset(msg, model, model.Dataset.Value) : noCmd(model);
        }

        /// <summary>The messages that act on the loaded dataset.</summary>
        static Update updateDataset(Msg msg, Model model, DatasetModel dataset)
        {
            var database = model.AppCtx.database;
            var viewState = dataset.ViewState;
            Update withViewState(Gantt.GanttViewState state) => withDataset(model, dataset with { ViewState = state });
            switch (msg)
            {
                case Msg.SelectTimelineNode { Item: var selection }:
                    // ValueNone clears the current instant, so nodePtr falls back to the first
                    // node.
                    return selection.IsSome ? selectTimelineNode(model, dataset, selection.Value) : withDataset(model, dataset with { CurrentInstant = FSharpValueOption<TimelineNodePtr>.ValueNone });
                case Msg.SelectActivity { Item: var args }:
                    var selected = args.screen.IsNetwork ? Msg.NewGoToNetworkActivity(FSharpValueOption<int>.NewValueSome(args.activityId))
                        : args.screen.IsGantt ? Msg.NewGoToGanttActivity(FSharpValueOption<int>.NewValueSome(args.activityId), ActivityFocusBehavior.FocusOnBar) : Msg.NoOp;
                    return Tuple.Create(model, Cmd.OfFunc.result(selected));
                case Msg.FindActivity { Item: var args }:
                    var codes = dataset.Partitioned.dataset.schedule.data.network.activityCodes.rawArrayUnsafe;
                    // The first activity whose code equals the trimmed text, ignoring case, is
                    // found; partial matches do not count, and no match leaves the model
                    // unchanged.
                    int found = Array.FindIndex(codes, code => string.Equals(code, args.text?.Trim(), StringComparison.OrdinalIgnoreCase));
                    return found < 0 ? noCmd(model) : setActivityToFind(model, dataset, activityHandle(dataset.Partitioned, found), true);
                case Msg.GoToReportSection { sectionId: var sectionId }:
                    return withDataset(model, dataset with { Report = Report.goToSection(model.ReportSections, dataset.Report, sectionId) });
                case Msg.OnReportExportComplete { Item: var result }:
                    // Every outcome stops the export view; only a completed one opens the exported
                    // report.
                    dataset.Report.exportVM.StopExport(result);
                    if (result is Types.Cancellable<FSharpValueOption<Report.ExportError>>.Complete)
                        OpenExportedReport(result, dataset);
                    return noCmd(model);
                case Msg.GanttSelectRow { Item: var row }:
                    return withViewState(Gantt.selectRow(dataset.Cache, dataset.Partitioned, simPtr(dataset), viewState, model.GanttControl, row));
                case Msg.GanttChangeSelectedActivitySubView { Item: var subView }:
                    return withViewState(Gantt.copyViewState(viewState, subView: subView));
                case Msg.SetGanttSortField { Item: var field }:
                    return withViewState(Gantt.setSortField(database, dataset.Id, dataset.Partitioned, eventPtr(dataset), field, viewState));
                case Msg.SetGanttSortFieldIsAscending { Item: var ascending }:
                    return withViewState(Gantt.setSortFieldIsAscending(database, dataset.Id, dataset.Partitioned, eventPtr(dataset), ascending, viewState));
                case Msg.SetGanttIsGroupedByWbs { Item: var grouped }:
                    return withViewState(Gantt.setIsGroupedByWbs(database, dataset.Id, dataset.Partitioned, eventPtr(dataset), grouped, viewState));
                case Msg.SetGanttIsFilteringEnabled { Item: var enabled }:
                    return withViewState(Gantt.setIsFilteringEnabled(database, dataset.Id, dataset.Partitioned, eventPtr(dataset), enabled, viewState));
                case Msg.SetGanttMustAllFiltersMatch { Item: var all }:
                    return withViewState(Gantt.setMustMatchAllFilters(database, dataset.Id, dataset.Partitioned, eventPtr(dataset), all, viewState));
                case Msg.SetGanttFilterIsActive filter:
                    return withViewState(Gantt.setFilterIsActive(database, dataset.Id, dataset.Partitioned, eventPtr(dataset), filter.Item1, filter.Item2, viewState));
                case Msg.SetGanttShowExceptionLines { Item: var show }:
                    return withViewState(Gantt.setShowExceptionLines(database, dataset.Id, show, viewState));
                case Msg.SetShowDelayAnnotations { Item: var show }:
                    return withViewState(Gantt.setShowDelayAnnotations(database, dataset.Id, show, viewState));
                case Msg.OnGanttExportComplete { Item: var result }:
                    viewState.exportVM.StopExport(result);
                    return noCmd(model);
                case Msg.SetLabelsMode { Item: var mode }:
                    return updateNetwork(model, dataset, inputs => inputs with { labelsMode = mode });
                case Msg.SetColorsMode { Item: var mode }:
                    return updateNetwork(model, dataset, inputs => inputs with { colorsMode = mode });
                case Msg.SetIsLegendPaneExpanded { Item: var expanded }:
                    return withDataset(model, dataset with { Network = dataset.Network with { IsLegendPaneExpanded = expanded } });
                case Msg.SetPartitionScheme { Item: var scheme }:
                    // The scheme is stored in the model and in the network inputs, and then the
                    // dataset is reanalysed with its current threshold.
                    var rescheme = updateNetwork(model with { PartitionScheme = scheme }, dataset, inputs => inputs with { partitionScheme = scheme });
                    // minutes / 60 and the later rounding back give the same minutes again: 90
                    // becomes 1.5 and then 90.
                    return resimulateWithNearCritical(rescheme.Item1, rescheme.Item1.Dataset.Value, dataset.Partitioned.simulation.parameters.nearCriticalMinutes / 60d);
                case Msg.SetNodeExpansion expansion:
                    return updateNetwork(model, dataset, inputs => inputs with
                    {
                        expandedNodes = expansion.Item2 ? inputs.expandedNodes.Add(expansion.Item1) : inputs.expandedNodes.Remove(expansion.Item1)
                    });
                case Msg.SelectNetworkNode click:
                    var clicked = updateNetwork(model, dataset, inputs => inputs with { selectedNode = FSharpValueOption<int>.NewValueSome(click.Item2) });
                    // A toggle click also sends SetNodeExpansion with the opposite of the node's
                    // state before the click.
                    return click.Item1 == NodeClickType.ToggleExpansion
                        ? Tuple.Create(clicked.Item1, Cmd.OfFunc.result(Msg.NewSetNodeExpansion(click.Item2, !dataset.Network.RenderInputs.expandedNodes.Contains(click.Item2))))
                        : clicked;
                case Msg.GoToNetworkActivity { Item: var activityId }:
                    // The view is focused even when no activity is given; the selection changes
                    // only when one is.
                    FocusOnVertex(dataset, activityId);
                    return activityId.IsSome ? updateNetwork(model, dataset, inputs => inputs with { selectedNode = activityId }) : noCmd(model);
                case Msg.GoToGanttActivity go:
                    return go.Item1.IsSome ? goToActivity(model, dataset, go.Item1.Value, go.focusBehavior) : noCmd(model);
                case Msg.SetIsFindActive find:
                    var findModel = model with { Gui = find.isActive ? Gui.findPicker : model.Screen.IsGantt ? Gui.gantt : Gui.report };
                    var findDataset = dataset with { FindState = dataset.FindState with { IsActive = find.isActive, OpenSearchAutomatically = find.openSearchAutomatically } };
                    // Activating the find switches the Gui to the picker, and deactivating it
                    // returns the Gui to the screen's own and clears the activity to find.
                    return find.isActive ? withDataset(findModel, findDataset) : ClearActivityToFind(findModel, findDataset);
                case Msg.SetActivityToFind toFind:
                    return toFind.Item1.IsSome ? setActivityToFind(model, dataset, toFind.Item1.Value, toFind.focusOnActivity) : ClearActivityToFind(model, dataset);
                case Msg.SetTargetActivityView { Item: var handle }:
                    var target = handle.activityId.IsSome ? Engine.BackwardPassTarget.NewActivity(handle.activityId.Value) : Engine.BackwardPassTarget.ProjectFinish;
                    // The old target and handle are recorded so that a cancel can put them back.
                    var restore = RestorationStep.NewRestoreBackwardPassTarget(dataset.Simulation.BackwardPassTarget, dataset.Simulation.TargetHandle);
                    var targeted = dataset with { Simulation = dataset.Simulation with { BackwardPassTarget = target, TargetHandle = handle } };
                    return Tuple.Create(model with { Modal = new ModalDisplay.Processing(restore), Dataset = FSharpValueOption<DatasetModel>.NewValueSome(targeted) },
                        background(() => ResimulateWithTargetAsync(model.AppCtx, model, dataset, target), result => ofCancellable(result, Msg.NewReanalysisCompletedAfterTargetChanged)));
                case Msg.EditNearCritical { Item: var hours }:
                    return withDataset(model, dataset with { Simulation = dataset.Simulation with { NearCriticalThresholdHours = hours } });
                // A result that arrives after its processing was cancelled finds no Processing
                // modal and is dropped; this guarded case must stay before the next two.
                case Msg.ReanalysisCompletedAfterTargetChanged or Msg.ReanalysisCompletedAfterNearCriticalEdit when model.Modal is not ModalDisplay.Processing: // cancelled meanwhile
                    return noCmd(model);
                case Msg.ReanalysisCompletedAfterTargetChanged { Item: var partitioned }:
                    return reanalysisCompleted(model, dataset, partitioned);
                case Msg.ReanalysisCompletedAfterNearCriticalEdit { Item: var partitioned }:
                    return reanalysisCompleted(model, dataset, partitioned);
                case Msg.SetAnnotationPages { Item: var pages }:
                    // New pages always start at the first page.
                    return withDataset(model, dataset with { Annotations = new Annotations.AnnotationsState(pages, 0) });
            }
            switch (msg.Tag)
            {
                case 12: // LaunchReportExport
                    return noCmd(model with { Modal = ModalDisplay.ReportExport });
                case 13: // ExportReport
                    return exportReport(model, dataset);
                case 15: // CancelReportExport
                case 34: // CancelGanttExport
                    // Cancels whatever session is current in the model's cancellation manager; the
                    // export view learns the outcome from its completion message.
                    model.Cancellation.TryCancelCurrentSession();
                    return noCmd(model);
                case 16: // CloseReportExport
                case 35: // CloseGanttExport
                    return noCmd(model with { Modal = ModalDisplay.NoModal });
                case 18: // GanttMoveSelectionDown
                    return MoveSelectedRowDown(model, dataset, nodePtr(dataset));
                case 19: // GanttMoveSelectionUp
                    return MoveSelectedRowUp(model, dataset, nodePtr(dataset));
                case 28: // UpdateGanttStructure
                    return withViewState(Gantt.updateGanttStructure(model.GanttControl, model.GanttRepository, viewState));
                case 29: // GanttCollapseAll
                    return withViewState(Gantt.collapseAll(database, dataset.Id, model.GanttControl, viewState));
                case 30: // GanttExpandAll
                    return withViewState(Gantt.expandAll(database, dataset.Id, model.GanttControl, viewState));
                case 31: // LaunchGanttExport
                    return noCmd(model with { Modal = ModalDisplay.GanttExport });
                case 32: // ExportGantt
                    return exportGantt(model, dataset);
                case 45: // StartNearCriticalEdit
                    return withDataset(model with { Modal = ModalDisplay.NearCriticalEdit }, dataset with { Simulation = dataset.Simulation with { IsEditingNearCritical = true } });
                case 47: // CancelNearCriticalEdit
                    // Restores the threshold on the restarted dataset and discards the restore's
                    // commands; the next line ends editing on the restored dataset.
                    var (restored, _) = RestoreNearCriticalThreshold(model, withGanttProcessing(dataset));
                    return withDataset(restored, restored.Dataset.Value with { Simulation = restored.Dataset.Value.Simulation with { IsEditingNearCritical = false } });
                case 48: // SubmitNearCriticalEdit
                    // Submits the hours entered through EditNearCritical.
                    return resimulateWithNearCritical(model, dataset, dataset.Simulation.NearCriticalThresholdHours);
                case 49: // ClearNearCritical
                    return resimulateWithNearCritical(model, dataset, 0);
                case 56: // PrevAnnotationPage
                    // Stops at the first page.
                    return withDataset(model, dataset with { Annotations = dataset.Annotations with { PageIdx = Math.Max(0, dataset.Annotations.PageIdx - 1) } });
                case 57: // NextAnnotationPage
                    // Stops at the last page; with three pages, index 2 stays 2, and with no pages
                    // the index stays 0.
                    return withDataset(model, dataset with { Annotations = dataset.Annotations with { PageIdx = Math.Min(Math.Max(0, dataset.Annotations.Pages.Length - 1), dataset.Annotations.PageIdx + 1) } });
            }
            // Messages that match no case here leave the model unchanged.
            return noCmd(model);
        }
    }
}
