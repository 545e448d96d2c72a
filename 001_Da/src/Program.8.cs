using System.Threading;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Program
    {
        public abstract partial class Msg
        {
            public sealed class DatasetInitialized : Msg
            {
                public DatasetInitialized(
                    int item1,
                    CancellationTokenSource item2,
                    string item3,
                    DelayCalculation.ScheduleInputsOutputsCache item4,
                    DelayCalculation.PartitionedDataset item5)
                {
                    Item1 = item1;
                    Item2 = item2;
                    Item3 = item3;
                    Item4 = item4;
                    Item5 = item5;
                }

                public int Item1 { get; }
                public CancellationTokenSource Item2 { get; }
                public string Item3 { get; }
                public DelayCalculation.ScheduleInputsOutputsCache Item4 { get; }
                public DelayCalculation.PartitionedDataset Item5 { get; }
            }

            public sealed class CancelDatasetProcessing : Msg
            {
                public CancelDatasetProcessing(Program.RestorationStep item) { Item = item; }
                public Program.RestorationStep Item { get; }
            }

            public sealed class SelectTimelineNode : Msg
            {
                public SelectTimelineNode(FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>> item) { Item = item; }
                public FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>> Item { get; }
            }

            public sealed class SelectActivity : Msg
            {
                public SelectActivity(Da.Shared.SelectActivityArgs item) { Item = item; }
                public Da.Shared.SelectActivityArgs Item { get; }
            }

            public sealed class FindActivity : Msg
            {
                public FindActivity(Da.Shared.FindActivityArgs item) { Item = item; }
                public Da.Shared.FindActivityArgs Item { get; }
            }

            public sealed class SelectScreen : Msg
            {
                public SelectScreen(Da.Shared.Screen item) { Item = item; }
                public Da.Shared.Screen Item { get; }
            }

            public sealed class GoToReportSection : Msg
            {
                public GoToReportSection(int sectionId) { this.sectionId = sectionId; }
                public int sectionId { get; }
            }

            public sealed class OnReportExportComplete : Msg
            {
                public OnReportExportComplete(Types.Cancellable<FSharpValueOption<Report.ExportError>> item) { Item = item; }
                public Types.Cancellable<FSharpValueOption<Report.ExportError>> Item { get; }
            }

            public sealed class GanttSelectRow : Msg
            {
                public GanttSelectRow(FSharpValueOption<int> item) { Item = item; }
                public FSharpValueOption<int> Item { get; }
            }

            public sealed class GanttChangeSelectedActivitySubView : Msg
            {
                public GanttChangeSelectedActivitySubView(Da.Shared.SelectedActivityDetailsSubView item) { Item = item; }
                public Da.Shared.SelectedActivityDetailsSubView Item { get; }
            }

            public sealed class SetGanttSortField : Msg
            {
                public SetGanttSortField(Da.Shared.ActivitySortField item) { Item = item; }
                public Da.Shared.ActivitySortField Item { get; }
            }

            public sealed class SetGanttSortFieldIsAscending : Msg
            {
                public SetGanttSortFieldIsAscending(bool item) { Item = item; }
                public bool Item { get; }
            }

            public sealed class SetGanttIsGroupedByWbs : Msg
            {
                public SetGanttIsGroupedByWbs(bool item) { Item = item; }
                public bool Item { get; }
            }

            public sealed class SetGanttIsFilteringEnabled : Msg
            {
                public SetGanttIsFilteringEnabled(bool item) { Item = item; }
                public bool Item { get; }
            }

            public sealed class SetGanttMustAllFiltersMatch : Msg
            {
                public SetGanttMustAllFiltersMatch(bool item) { Item = item; }
                public bool Item { get; }
            }

            public sealed class SetGanttFilterIsActive : Msg
            {
                public SetGanttFilterIsActive(Gantt.BuiltInActivityFilter item1, bool item2)
                {
                    Item1 = item1;
                    Item2 = item2;
                }

                public Gantt.BuiltInActivityFilter Item1 { get; }
                public bool Item2 { get; }
            }

            public sealed class SetGanttShowExceptionLines : Msg
            {
                public SetGanttShowExceptionLines(bool item) { Item = item; }
                public bool Item { get; }
            }

            public sealed class OnGanttExportComplete : Msg
            {
                public OnGanttExportComplete(Types.Cancellable<FSharpValueOption<Gantt.ExportError>> item) { Item = item; }
                public Types.Cancellable<FSharpValueOption<Gantt.ExportError>> Item { get; }
            }

            public sealed class SetLabelsMode : Msg
            {
                public SetLabelsMode(Da.Shared.LabelsMode item) { Item = item; }
                public Da.Shared.LabelsMode Item { get; }
            }

            public sealed class SetColorsMode : Msg
            {
                public SetColorsMode(Da.Shared.ColorsMode item) { Item = item; }
                public Da.Shared.ColorsMode Item { get; }
            }

            public sealed class SetIsLegendPaneExpanded : Msg
            {
                public SetIsLegendPaneExpanded(bool item) { Item = item; }
                public bool Item { get; }
            }

            public sealed class SetPartitionScheme : Msg
            {
                public SetPartitionScheme(Da.Shared.TimelinePartitionScheme item) { Item = item; }
                public Da.Shared.TimelinePartitionScheme Item { get; }
            }

            public sealed class SetShowDelayAnnotations : Msg
            {
                public SetShowDelayAnnotations(bool item) { Item = item; }
                public bool Item { get; }
            }

            public sealed class SetNodeExpansion : Msg
            {
                public SetNodeExpansion(int item1, bool item2)
                {
                    Item1 = item1;
                    Item2 = item2;
                }

                public int Item1 { get; }
                public bool Item2 { get; }
            }

            public sealed class SetIsFindActive : Msg
            {
                public SetIsFindActive(bool isActive, bool openSearchAutomatically)
                {
                    this.isActive = isActive;
                    this.openSearchAutomatically = openSearchAutomatically;
                }

                public bool isActive { get; }
                public bool openSearchAutomatically { get; }
            }

            public sealed class SetActivityToFind : Msg
            {
                public SetActivityToFind(Da.Shared.FindActivityArgs findActivityArgs) { this.findActivityArgs = findActivityArgs; }
                public Da.Shared.FindActivityArgs findActivityArgs { get; }
            }
        }
    }
}
