/*
 * Declares the static state and holder types of the Gantt partial class: a fixed array of activity
 * sort fields, a queue of critical-interval lists, a reference-identity set with an integer
 * timeout for activity selection, a record pairing row ids, an export-path command holding a view
 * model and an F# event, and three detail managers. All three managers pair a calculation cache
 * and a controller with current info, plus optional partitioned dataset and simulation pointer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Da.Shared;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Da;

public static partial class Gantt
{
    /// <summary>
    /// Entry order is fixed here; readonly blocks reassigning the array but not overwriting its
    /// elements.
    /// </summary>
    internal static readonly ActivitySortField[] sortFields =
    {
        ActivitySortField.ActivityId,
        ActivitySortField.TopoOrdinal,
        ActivitySortField.RemainingEarlyStart,
        ActivitySortField.RemainingEarlyFinish
    };

    internal static readonly Queue<List<CriticalInterval>> criticalIntervals_returnTime = new();

    /// <summary>
    /// Reference equality means distinct objects that compare equal by value are still kept as
    /// separate entries.
    /// </summary>
    internal static readonly HashSet<object> selectActivityHolder = new(ReferenceEqualityComparer.Instance);

    internal static int selectActivityTimeout;

    /// <summary>
    /// Record struct equality compares extraRowIds by list reference, not by contents.
    /// </summary>
    public record struct ActivityRowIds(int singleRowId, List<int> extraRowIds);

    public partial class BrowseExportPathCommand : ICommand
    {
        internal ExportVM vm;
        internal FSharpEvent<EventHandler, EventArgs> canExecuteChanged;
    }

    public partial class ScheduleDetailsManager
    {
        internal DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache;
        internal Da.Views.ScheduleDetailsController controller;
        internal ScheduleInfoValues currentInfo;
        internal ScheduleInfoTrends currentTrends;
        /// <summary>
        /// ValueNone marks an absent dataset.
        /// </summary>
        internal FSharpValueOption<DelayCalculation.PartitionedDataset> partitionedDataset;
        internal FSharpValueOption<Simulation.SimulationPtr> simEventPtr;
    }

    public partial class SelectedActivityDetailsManager
    {
        internal DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache;
        internal Da.Views.SelectedActivityDetailsController controller;
        internal SelectedActivityInfoValues currentInfo;
        internal SelectedActivityInfoTrends currentTrends;
        internal FSharpValueOption<DelayCalculation.PartitionedDataset> partitionedDataset;
        internal FSharpValueOption<Simulation.SimulationPtr> simEventPtr;
    }

    /// <summary>
    /// Unlike the other two managers, keeps no trends field.
    /// </summary>
    public partial class SelectedWbsNodeDetailsManager
    {
        internal DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache;
        internal Da.Views.SelectedWbsNodeDetailsController controller;
        internal SelectedWbsNodeInfoValues currentInfo;
        internal FSharpValueOption<DelayCalculation.PartitionedDataset> partitionedDataset;
        internal FSharpValueOption<Simulation.SimulationPtr> simEventPtr;
    }
}
