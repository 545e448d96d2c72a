/*
 * The view-facing data of the program's messages (Program.Msg payloads and the parameters its
 * view hands to update): screens, panes, columns, Network modes, find and select arguments,
 * revision sort keys; and the list box's selection offset modes.
 */
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Da.Shared
{
    /// <summary>An activity as the views show it (code and name), or the project finish when activityId is none.</summary>
    public sealed record ElementHandle(FSharpValueOption<int> activityId, string code, string name)
    {
        public static ElementHandle ProjectFinish { get; } = new ElementHandle(FSharpValueOption<int>.ValueNone, "", "Project finish");
    }

    public sealed class Screen
    {
        public static class Tags
        {
            public const int Report = 0, Gantt = 1, Network = 2;
        }

        public static Screen Report { get; } = new Screen(Tags.Report);
        public static Screen Gantt { get; } = new Screen(Tags.Gantt);
        public static Screen Network { get; } = new Screen(Tags.Network);

        Screen(int tag) => Tag = tag;

        public int Tag { get; }
        public bool IsReport => Tag == Tags.Report;
        public bool IsGantt => Tag == Tags.Gantt;
        public bool IsNetwork => Tag == Tags.Network;
        public override string ToString() => Tag switch { Tags.Report => "Report", Tags.Gantt => "Gantt", _ => "Network" };
    }

    /// <summary>A pane of a screen: its size and whether it is collapsed.</summary>
    public sealed record ScreenPaneState(double size, bool isCollapsed);

    /// <summary>The panes' states by their setting name.</summary>
    public sealed record PaneStates(FSharpMap<string, ScreenPaneState> byName);

    /// <summary>A column of the Gantt table: its name and width.</summary>
    public sealed record GanttColumn(string name, double width);

    public enum NodeClickType { Select = 0, ToggleExpansion = 1 }

    public enum LabelsMode { ActivityId = 0, ActivityName = 1, NoLabels = 2 }

    public enum ColorsMode { Criticality = 0, Status = 1 }

    /// <summary>How the Network cuts the timeline: by the periods between snapshots, or by each simulation event.</summary>
    public enum TimelinePartitionScheme { Periods = 0, Events = 1 }

    /// <summary>An activity chosen in a screen's table or graph.</summary>
    public sealed record SelectActivityArgs(int activityId, Screen screen);

    /// <summary>The text typed in the find box: an activity code.</summary>
    public sealed record FindActivityArgs(string text);

    /// <summary>The synthetic actual dates of a simulation whose lists the Report sorts.</summary>
    public enum SyntheticEventKind { ActualStart = 0, ActualFinish = 1 }

    public enum RevisionKey { ActivityId = 0, ActivityName = 1, Date = 2 }

    public enum RevisionKeyDirection { Ascending = 0, Descending = 1 }

    /// <summary>What the Network draws: its modes, the expanded nodes and the selected node.</summary>
    public sealed record NetworkRenderInputs(LabelsMode labelsMode, ColorsMode colorsMode, TimelinePartitionScheme partitionScheme, FSharpSet<int> expandedNodes, FSharpValueOption<int> selectedNode);

    public sealed record FindNodeParams(int BarIdx, Screen Screen);

    public sealed record SetCurrentInstantParameter(int instant, bool restrictedToCurrentInterval);

    public enum MoveCurrentInstantUnit { Day = 0, Hour = 1, Minute = 2 }

    public sealed record MoveCurrentInstantParameter(bool goBackward, MoveCurrentInstantUnit unit, bool restrictedToCurrentInterval);

    public sealed record ActivateActivityCommandOptions(ActivityFocusBehavior focusBehavior);

    /// <summary>The structural hash of the payloads above under a comparer, as the union cases holding them compute it.</summary>
    public static class StructuralHash
    {
        public static int GetHashCode(this object value, IEqualityComparer comp) => value == null ? 0 : comp.GetHashCode(value);
    }
}

namespace Controls
{
    /// <summary>Which node a list box selects and how it keeps the scroll offset when the timeline's selection moves.</summary>
    public enum SuperListBoxSelectionOffsetMode
    {
        SelectNodeWith_startTime = 0,
        SelectNodeWith_endTime_minInterval = 1,
        SelectNodePreservingOffset_byInterval = 2,
    }
}
