/*
 * Update-loop helpers for a loaded dataset, each returning a new model and command list built with
 * `with` copies rather than changing state in place. `CancelDatasetProcessing` picks a restoration
 * step that puts back the title, backward-pass target or near-critical threshold and closes the
 * modal. Other helpers move the selected Gantt row, clear the find state, open exported reports,
 * and start background resimulation. Each async resimulation entry point reports a first progress
 * step. It then starts stopping the Gantt structure processor on the thread pool and hands that
 * task to the resimulation run, also on the thread pool.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Drarotro.Scheduling.Engine;

namespace Da
{
    using Cmd = FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>;
    using Update = Tuple<Program.Model, FSharpList<FSharpFunc<FSharpFunc<Program.Msg, Unit>, Unit>>>;
    using DatasetModel = Annotations.DatasetModel<Gantt.GanttViewState>;
    using ResimulationResult = Types.Cancellable<DelayCalculation.PartitionedDataset>;

    public static partial class Program
    {
        /// <summary>
        /// Calls `onDataset` with the loaded dataset. When none is loaded, it returns the model
        /// unchanged with an empty command list.
        /// </summary>
        public static Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<TMsg, Unit>, Unit>>> ifDatasetExists<TMsg>(
            FSharpFunc<DatasetModel, Tuple<Model, FSharpList<FSharpFunc<FSharpFunc<TMsg, Unit>, Unit>>>> onDataset,
            Model model)
        {
            if (model.Dataset.IsSome)
                return onDataset.Invoke(model.Dataset.Value);
            return Tuple.Create(model, FSharpList<FSharpFunc<FSharpFunc<TMsg, Unit>, Unit>>.Empty);
        }

        internal static Task<Types.Cancellable<Tuple<DelayCalculation.PartitionedDataset, DelayCalculation.ScheduleInputsOutputsCache>>> PartitionLoadedDatasetInBackground(
            Types.ApplicationContext appCtx,
            Model model,
            DatasetManagement.OpenProjectModel openProjectModel,
            DatasetManagement.StoredDataset storedDataset,
            DelayCalculation.LoadedDataset loadedDataset,
            Progress<DelayCalculation.CalculationProgress> progress)
        {
            // Partitioning runs on the thread pool, and the returned task carries the cancellable
            // result.
            return Task.Run(() => PartitionLoadedDataset(appCtx, model, openProjectModel, storedDataset, loadedDataset, progress));
        }

        /// <summary>
        /// Puts the given target and handle back into the simulation settings and recomputes the
        /// Gantt view state without an event pointer. It returns the model with the modal closed
        /// and no commands.
        /// </summary>
        internal static Update RestoreBackwardPassTarget(Model model, BackwardPassTarget target, Da.Shared.ElementHandle handle, DatasetModel dataset)
        {
            var simulation = dataset.Simulation with { BackwardPassTarget = target, TargetHandle = handle };
            var viewState = Gantt.updateViewStateAfterReanalysis(model.GanttControl, dataset.Partitioned, FSharpValueOption<TimelineEventPtr>.ValueNone, dataset.ViewState);
            var restored = dataset with { Simulation = simulation, ViewState = viewState };
            return Tuple.Create(
                model with { Modal = ModalDisplay.NoModal, Dataset = FSharpValueOption<DatasetModel>.NewValueSome(restored) },
                Cmd.Empty);
        }

        internal static Update RestoreNearCriticalThreshold(Model model, DatasetModel dataset)
        {
            // Takes the threshold from the partitioned simulation's parameters and converts
            // minutes to hours, e.g. 90 minutes becomes 1.5 hours.
            int nearCriticalMaxMinutes = dataset.Partitioned.simulation.parameters.nearCriticalMinutes;
            double nearCriticalHours = nearCriticalMaxMinutes / 60d;
            var viewState = Gantt.updateViewStateAfterReanalysis(model.GanttControl, dataset.Partitioned, FSharpValueOption<TimelineEventPtr>.ValueNone, dataset.ViewState);
            var restored = dataset with
            {
                Simulation = dataset.Simulation with { NearCriticalThresholdHours = nearCriticalHours },
                ViewState = viewState
            };
            return Tuple.Create(
                model with { Modal = ModalDisplay.NoModal, Dataset = FSharpValueOption<DatasetModel>.NewValueSome(restored) },
                Cmd.Empty);
        }

        /// <summary>
        /// The cast requires `msg` to be the `CancelDatasetProcessing` case. Any step that cannot
        /// be applied, including a restore when no dataset is loaded, falls through to simply
        /// closing the modal.
        /// </summary>
        internal static Update CancelDatasetProcessing(Msg msg, Model model)
        {
            var step = ((Msg.CancelDatasetProcessing)msg).Item;
            switch (step)
            {
                case RestorationStep.RestorePrevTitle restoreTitle:
                    return Tuple.Create(model with { Title = restoreTitle.Item, Modal = ModalDisplay.NoModal }, Cmd.Empty);
                case RestorationStep.RestoreBackwardPassTarget restoreTarget:
                    if (model.Dataset.IsSome)
                        return RestoreBackwardPassTarget(model, restoreTarget.Item1, restoreTarget.Item2, model.Dataset.Value);
                    break;
                default:
                    // Of the remaining step kinds, only `RestoreNearCriticalThreshold` restores
                    // anything.
                    if (step.IsRestoreNearCriticalThreshold && model.Dataset.IsSome)
                        return RestoreNearCriticalThreshold(model, model.Dataset.Value);
                    break;
            }
            return Tuple.Create(model with { Modal = ModalDisplay.NoModal }, Cmd.Empty);
        }

        internal static void FocusOnVertex(DatasetModel dataset, FSharpValueOption<int> vertexId)
        {
            if (vertexId.IsSome)
                dataset.Network.View.FocusOnVertex(vertexId.Value);
        }

        internal static void FocusOnRow(Model model, FSharpValueOption<int> rowId)
        {
            if (rowId.IsSome)
                model.GanttControl.FocusOnBar(new Da.Shared.BarFocusArgs(rowId.Value, Da.Shared.BarFocusBehavior.FocusOnBar));
        }

        /// <summary>
        /// `result` is cast to `Complete`, so only finished exports reach here. Nothing opens when
        /// there was an export error or `AutoOpen` is off. A consolidated export opens its file
        /// with excel.exe; otherwise explorer.exe opens the output directory.
        /// </summary>
        internal static void OpenExportedReport(Types.Cancellable<FSharpValueOption<Report.ExportError>> result, DatasetModel dataset)
        {
            var error = ((Types.Cancellable<FSharpValueOption<Report.ExportError>>.Complete)result).Item;
            var options = dataset.Export.Options;
            if (!error.IsNone || !options.AutoOpen)
                return;

            if (options.IsInConsolidatedMode)
            {
                try
                {
                    // The path is wrapped in quotes so that a path containing spaces arrives as
                    // one argument.
                    var startInfo = new ProcessStartInfo("excel.exe", $"\"{options.ConsolidatedPath}\"");
                    startInfo.UseShellExecute = true;
                    // Disposing the `Process` object releases only the handle, not the launched
                    // application. A launch failure is swallowed so the export result is
                    // unaffected.
                    using var process = Process.Start(startInfo);
                }
                catch (Exception)
                {
                }
                return;
            }

            try
            {
                var startInfo = new ProcessStartInfo("explorer.exe", $"\"{options.SeparatedDirectory}\"");
                startInfo.UseShellExecute = true;
                using var process = Process.Start(startInfo);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Converts the timeline pointer into a simulation pointer for the Gantt. If the returned
        /// view state is the same object as before, the model is returned unchanged instead of
        /// copied.
        /// </summary>
        internal static Update MoveSelectedRowDown(Model model, DatasetModel dataset, TimelineNodePtr node)
        {
            Simulation.SimulationPtr simPtr = TimelineModule.convertToSimPtr(dataset.Partitioned.timeline, TimelineModule.convertToEventPtr(node));
            var viewState = Gantt.moveSelectedRowDown(dataset.Cache, dataset.Partitioned, simPtr, dataset.ViewState, model.GanttControl, Da.Shared.BarFocusBehavior.FocusOnBar);
            Model updated;
            if (WbsTrees.isSameObject(viewState, dataset.ViewState))
                updated = model;
            else
                updated = model with { Dataset = FSharpValueOption<DatasetModel>.NewValueSome(dataset with { ViewState = viewState }) };
            return Tuple.Create(updated, Cmd.Empty);
        }

        /// <summary>
        /// Mirror of `MoveSelectedRowDown`, moving the selection in the other direction.
        /// </summary>
        internal static Update MoveSelectedRowUp(Model model, DatasetModel dataset, TimelineNodePtr node)
        {
            Simulation.SimulationPtr simPtr = TimelineModule.convertToSimPtr(dataset.Partitioned.timeline, TimelineModule.convertToEventPtr(node));
            var viewState = Gantt.moveSelectedRowUp(dataset.Cache, dataset.Partitioned, simPtr, dataset.ViewState, model.GanttControl, Da.Shared.BarFocusBehavior.FocusOnBar);
            Model updated;
            if (WbsTrees.isSameObject(viewState, dataset.ViewState))
                updated = model;
            else
                updated = model with { Dataset = FSharpValueOption<DatasetModel>.NewValueSome(dataset with { ViewState = viewState }) };
            return Tuple.Create(updated, Cmd.Empty);
        }

        /// <summary>
        /// Highlights are reset only when match highlighting is on. In all cases the activity to
        /// find is cleared in a new find state.
        /// </summary>
        internal static Update ClearActivityToFind(Model model, DatasetModel dataset)
        {
            if (dataset.FindState.HighlightMatches)
            {
                dataset.Network.View.SetHighlightedVertex(FSharpValueOption<int>.ValueNone, true);
                model.GanttControl.SetHighlightedRow(null, true);
            }
            var findState = dataset.FindState with { ToFind = FSharpValueOption<Annotations.ActivityToFind>.ValueNone };
            return Tuple.Create(
                model with { Dataset = FSharpValueOption<DatasetModel>.NewValueSome(dataset with { FindState = findState }) },
                Cmd.Empty);
        }

        internal static ResimulationResult ResimulateWithTarget(
            Types.ApplicationContext appCtx,
            Model model,
            DatasetModel dataset,
            BackwardPassTarget newTarget,
            IProgress<DelayCalculation.CalculationProgress> progress,
            Helpers.CancellationSession cancellationSession,
            int nearCriticalMinutes,
            Da.Shared.TimelinePartitionScheme partitionScheme)
        {
            // The cache is emptied first so the pipeline, which receives the same cache, starts
            // without results of the earlier analysis.
            dataset.Cache.Clear();
            return DelayCalculation.resimulationPipeline(cancellationSession.token, progress, appCtx, dataset.Cache, newTarget, nearCriticalMinutes, model.SchedulingOptions, partitionScheme, dataset.Partitioned.dataset);
        }

        /// <summary>
        /// Forwards to `RunResimulationWithTarget`, passing along the task that is stopping Gantt
        /// processing.
        /// </summary>
        internal static Task<ResimulationResult> ResimulateWithTargetAfterGanttStopped(
            Types.ApplicationContext appCtx,
            Model model,
            DatasetModel dataset,
            BackwardPassTarget newTarget,
            IProgress<DelayCalculation.CalculationProgress> progress,
            Task ganttStoppingTask)
        {
            return RunResimulationWithTarget(appCtx, model, dataset, newTarget, progress, ganttStoppingTask);
        }

        internal static Task<ResimulationResult> ResimulateWithTargetAsync(Types.ApplicationContext appCtx, Model model, DatasetModel dataset, BackwardPassTarget newTarget)
        {
            // `Progress<T>` posts callbacks to the synchronization context captured here, so
            // `ReportCalculationProgress` runs on the creating thread.
            IProgress<DelayCalculation.CalculationProgress> progress =
                new Progress<DelayCalculation.CalculationProgress>(p => ReportCalculationProgress(model, p));
            // Reports step 1 of 2 before any background work starts.
            progress.Report(new DelayCalculation.CalculationProgress(1, 2, "Stopping Gantt Processing", 0));
            // Stopping the structure processor and clearing its queue run on the thread pool. Its
            // task goes to the resimulation rather than being awaited here.
            Task ganttStoppingTask = Task.Run(dataset.ViewState.structureProcessor.StopProcessingRequestsAndClearQueue);
            // `Task.Run` unwraps the inner task, so callers get a `Task<ResimulationResult>`
            // directly.
            return Task.Run(() => ResimulateWithTargetAfterGanttStopped(appCtx, model, dataset, newTarget, progress, ganttStoppingTask));
        }

        /// <summary>
        /// Same as `ResimulateWithTarget`, but it varies the near-critical minutes and keeps the
        /// given backward-pass target.
        /// </summary>
        internal static ResimulationResult ResimulateWithNearCriticalMax(
            Types.ApplicationContext appCtx,
            Model model,
            DatasetModel dataset,
            int nearCriticalMaxMinutes,
            IProgress<DelayCalculation.CalculationProgress> progress,
            Helpers.CancellationSession cancellationSession,
            BackwardPassTarget backwardPassTarget,
            Da.Shared.TimelinePartitionScheme partitionScheme)
        {
            dataset.Cache.Clear();
            return DelayCalculation.resimulationPipeline(cancellationSession.token, progress, appCtx, dataset.Cache, backwardPassTarget, nearCriticalMaxMinutes, model.SchedulingOptions, partitionScheme, dataset.Partitioned.dataset);
        }

        internal static Task<ResimulationResult> ResimulateWithNearCriticalMaxAfterGanttStopped(
            Types.ApplicationContext appCtx,
            Model model,
            DatasetModel dataset,
            int nearCriticalMaxMinutes,
            IProgress<DelayCalculation.CalculationProgress> progress,
            Task ganttStoppingTask)
        {
            return RunResimulationWithNearCriticalMax(appCtx, model, dataset, nearCriticalMaxMinutes, progress, ganttStoppingTask);
        }

        /// <summary>
        /// Same sequence as `ResimulateWithTargetAsync`, using the near-critical maximum as the
        /// changed input.
        /// </summary>
        internal static Task<ResimulationResult> ResimulateWithNearCriticalMaxAsync(Types.ApplicationContext appCtx, Model model, DatasetModel dataset, int nearCriticalMaxMinutes)
        {
            IProgress<DelayCalculation.CalculationProgress> progress =
                new Progress<DelayCalculation.CalculationProgress>(p => ReportCalculationProgress(model, p));
            progress.Report(new DelayCalculation.CalculationProgress(1, 2, "Stopping Gantt Processing", 0));
            Task ganttStoppingTask = Task.Run(dataset.ViewState.structureProcessor.StopProcessingRequestsAndClearQueue);
            return Task.Run(() => ResimulateWithNearCriticalMaxAfterGanttStopped(appCtx, model, dataset, nearCriticalMaxMinutes, progress, ganttStoppingTask));
        }
    }
}
