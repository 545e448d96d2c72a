/*
 * View-facing data of the Gantt screen: the sort fields, link styles and link data of a bar, the
 * geometry buffers a row is drawn from, critical intervals, the repository the Gantt control reads
 * rows through, focus requests, and the values and trends shown by the details panes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Drarotro;
using Microsoft.FSharp.Core;

namespace Da.Shared
{
    /// <summary>
    /// The field the Gantt rows are sorted by: a fieldless union, tags 0 to 3.
    /// </summary>
    [Serializable]
    public sealed class ActivitySortField : IEquatable<ActivitySortField>, IStructuralEquatable
    {
        readonly int _tag;
        ActivitySortField(int tag) => _tag = tag;

        public static ActivitySortField ActivityId { get; } = new(0);
        public static ActivitySortField TopoOrdinal { get; } = new(1);
        public static ActivitySortField RemainingEarlyStart { get; } = new(2);
        public static ActivitySortField RemainingEarlyFinish { get; } = new(3);

        public int Tag => _tag;

        public override string ToString() => _tag switch
        {
            0 => "ActivityId",
            1 => "TopoOrdinal",
            2 => "RemainingEarlyStart",
            _ => "RemainingEarlyFinish"
        };

        public bool Equals(ActivitySortField obj) => obj is not null && _tag == obj._tag;
        public override bool Equals(object obj) => obj is ActivitySortField other && Equals(other);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
        public override int GetHashCode() => _tag;
        public int GetHashCode(IEqualityComparer comp) => _tag;
    }

    /// <summary>
    /// How a link is drawn: not driving, inactive at the current instant, driving, or driving
    /// between two critical ends.
    /// </summary>
    public enum LinkStyle
    {
        NonDriving,
        Inactive,
        Driving,
        CriticalDriving
    }

    /// <summary>
    /// One link of a row's bar. lagDate is NaN when the link has no remaining lag.
    /// </summary>
    public readonly record struct LinkData(int relatedId, RelationshipType relType, double lagDate, double drivingDate, bool exists, LinkStyle style);

    /// <summary>
    /// Geometry of one drawn row: its bar and its incoming and outgoing links.
    /// </summary>
    public sealed class RowGeometry
    {
        public int rowId;
        public double start;
        public double finish;
        public readonly List<LinkData> incomingLinks = new();
        public readonly List<LinkData> outgoingLinks = new();
    }

    public readonly record struct RowBasicGeometry(int rowId, double start, double finish);

    public readonly record struct TableCell(int rowId, int column, string text);

    /// <summary>
    /// A span of minutes on which a row lies on the driving path.
    /// </summary>
    public readonly record struct CriticalInterval(double start, double finish);

    public enum SelectedActivityDetailsSubView
    {
        Details,
        Relationships
    }

    public enum BarFocusBehavior
    {
        FocusOnBar,
        ZoomToBar
    }

    public enum ActivityFocusBehavior
    {
        FocusOnBar,
        ZoomToBar
    }

    public readonly record struct BarFocusArgs(int rowId, BarFocusBehavior behavior);

    public readonly record struct CoordinateInterval(double Start, double Finish);

    /// <summary>
    /// What the Gantt control keeps for a session: the minutes the current instant may move in.
    /// </summary>
    public sealed record GanttControlSessionParams(CoordinateInterval currentInstantBounds);

    /// <summary>
    /// The selected activity at the current instant; dates are minutes from the dataset's base
    /// date (int.MaxValue: no actual date).
    /// </summary>
    public sealed record SelectedActivityInfoValues(string code, string name, string wbsPath, int remainingDuration, int actualStart, int actualFinish, int earlyStart, int earlyFinish, int totalFloat, bool isDriving, int numPredecessors, int numSuccessors);

    /// <summary>
    /// How the selected activity's dates and float moved since the start of the period.
    /// </summary>
    public sealed record SelectedActivityInfoTrends(int earlyStartChange, int earlyFinishChange, int totalFloatChange);

    public sealed record SelectedWbsNodeInfoValues(string code, string name, int numActivities, int earlyStart, int earlyFinish, int numCritical);

    public sealed record ScheduleInfoValues(int currentInstant, int projectFinish, int numActivities, int numUnstarted, int numInProgress, int numComplete, int numCritical);

    public sealed record ScheduleInfoTrends(int projectFinishChange, int numCompleteChange);

    /// <summary>
    /// What the Gantt control reads its rows through.
    /// </summary>
    public interface IGanttDataRepository
    {
        Gantt.GanttRowData GetRowData(int rowId);

        RowGeometry GetRowGeometry(int rowId);
    }
}
