/*
 * An analysed dataset as the program holds it (DatasetModel): the analysis, the Report's data,
 * the Gantt's view state, the current instant, the target and near-critical threshold, the
 * Network's state, the report export's options, the find state and the delay annotations.
 */
using System;
using Da;
using Da.Shared;
using Drarotro.Scheduling;
using Microsoft.FSharp.Core;

namespace Annotations
{
    /// <summary>The activity the find box holds; focusOnActivity when the screens go to it.</summary>
    public sealed record ActivityToFind(ElementHandle handle, bool focusOnActivity);

    /// <summary>One page of the delay annotations.</summary>
    public sealed record AnnotationPage(string title, string text);

    public static class AnnotationPageDefaults
    {
        public static AnnotationPage empty { get; } = new AnnotationPage("", "");
    }

    /// <summary>The delay annotations' pages and the one shown.</summary>
    public sealed record AnnotationsState(AnnotationPage[] Pages, int PageIdx)
    {
        public AnnotationPage Current => PageIdx < Pages.Length ? Pages[PageIdx] : AnnotationPageDefaults.empty;
    }

    public sealed record FindState(bool IsActive, bool OpenSearchAutomatically, bool HighlightMatches, FSharpValueOption<ActivityToFind> ToFind);

    /// <summary>The target the dataset is analysed for, and the near-critical threshold (hours) as edited.</summary>
    public sealed record SimulationState(Engine.BackwardPassTarget BackwardPassTarget, ElementHandle TargetHandle, double NearCriticalThresholdHours, bool IsEditingNearCritical);

    /// <summary>The Network's drawing (its controller) and what it draws.</summary>
    public sealed record NetworkState(Da.Views.NetworkViewController View, NetworkRenderInputs RenderInputs, bool IsLegendPaneExpanded);

    /// <summary>Where the report export writes: one workbook or a directory of them; AutoOpen opens the result when it completes.</summary>
    public sealed record ReportExportOptions(bool IsInConsolidatedMode, string ConsolidatedPath, string SeparatedDirectory, bool AutoOpen);

    public sealed record ReportExport(ReportExportOptions Options);

    public sealed record DatasetModel<TViewState>(
        Guid Id,
        string Name,
        DelayCalculation.PartitionedDataset Partitioned,
        DelayCalculation.ScheduleInputsOutputsCache Cache,
        Report.ReportData Report,
        TViewState ViewState,
        FSharpValueOption<TimelineNodePtr> CurrentInstant,
        SimulationState Simulation,
        NetworkState Network,
        ReportExport Export,
        FindState FindState,
        AnnotationsState Annotations)
    {
        /// <summary>The current instant as a date (the dataset's base date when there is none).</summary>
        public DateTime CurrentTime => Partitioned.dataset.baseDate.AddMinutes(CurrentInstant.IsSome ? CurrentInstant.Value.instant : 0);
    }
}

namespace Da.Views
{
    /// <summary>The Network view's state that the logic drives: the vertex focused on and the one highlighted.</summary>
    public sealed class NetworkViewController
    {
        public FSharpValueOption<int> FocusedVertex { get; private set; }
        public FSharpValueOption<int> HighlightedVertex { get; private set; }
        public event EventHandler Changed;

        public void FocusOnVertex(int vertexId)
        {
            FocusedVertex = FSharpValueOption<int>.NewValueSome(vertexId);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void SetHighlightedVertex(FSharpValueOption<int> vertexId, bool redraw)
        {
            HighlightedVertex = vertexId;
            if (redraw)
                Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
