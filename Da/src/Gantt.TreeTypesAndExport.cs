/*
 * Defines the row-identity and wbs-structure value types that the gantt's unified wbs/activity
 * tree stores, plus two operations on the gantt: toggling a built-in activity filter and exporting
 * the schedule to xer files. Toggling a filter builds new filter options, submits a structure
 * request to the view state's structure processor, persists the flag as a dataset setting and
 * returns a copied view state. Export clears earlier output, makes sure the target directory
 * exists, hands the writing to exportWithOutput, and repeats the cleanup on error or cancellation.
 * It then logs a timing summary with a failure reason and wraps the outcome in a cancellable
 * result.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using static Da.DelayCalculation;
using Framework;
using Microsoft.FSharp.Core;
using static Drarotro.XerOutput;
using Types;
using UtilFs.Collections;

namespace Da
{
    /// <summary>
    /// Contains settings and functions for the Gantt Viewer
    /// </summary>
    public static partial class Gantt
    {
        /// <summary>
        /// A struct of two integers. One denoting the id of the row's wbs node, and
        /// the other denoting the activityId if the row is an activity
        /// </summary>
        public readonly struct ActivityOrWbsNode : IEquatable<ActivityOrWbsNode>, IStructuralEquatable, IComparable<ActivityOrWbsNode>, IComparable, IStructuralComparable
        {
            internal int wbsNodeId { get; }

            internal int activityId { get; }

            /// <summary>
            /// The constructor is internal, so outside code creates rows through CreateActivity or
            /// CreateWbsNode. CreateWbsNode stores int.MinValue as the activity id, and IsActivity
            /// tests for exactly that value.
            /// </summary>
            internal ActivityOrWbsNode(int wbsNodeId, int activityId)
            {
                this.wbsNodeId = wbsNodeId;
                this.activityId = activityId;
            }

            /// <summary>
            /// Whether this row is an activity rather than a wbs only node
            /// </summary>
            public bool IsActivity => activityId != int.MinValue;

            /// <summary>
            /// For a wbs-only row this returns int.MinValue rather than a real id, so check
            /// IsActivity before using it.
            /// </summary>
            public int ActivityId => activityId;

            public int WbsNodeId => wbsNodeId;

            /// <summary>
            /// Creates a row type that is an activity
            /// </summary>
            public static ActivityOrWbsNode CreateActivity(int wbsNodeId, int actId) => new ActivityOrWbsNode(wbsNodeId, actId);

            /// <summary>
            /// Creates a row type that is a wbs only node
            /// </summary>
            public static ActivityOrWbsNode CreateWbsNode(int wbsNodeId) => new ActivityOrWbsNode(wbsNodeId, int.MinValue);

            public override string ToString() =>
                $"{{ wbsNodeId = {wbsNodeId}{Environment.NewLine}  activityId = {activityId} }}";

            /// <summary>
            /// Orders by wbs node first and by activity id only within the same node. Because a
            /// wbs-only row holds int.MinValue, it sorts no later than any activity row of its
            /// node, e.g. (3, MinValue) &lt; (3, 7) &lt; (4, 0).
            /// </summary>
            public int CompareTo(ActivityOrWbsNode obj)
            {
                var byWbsNode = wbsNodeId.CompareTo(obj.wbsNodeId);
                if (byWbsNode != 0)
                {
                    return byWbsNode;
                }

                return activityId.CompareTo(obj.activityId);
            }

            /// <summary>
            /// Unboxing throws if obj is null or is not an ActivityOrWbsNode, so this overload
            /// never returns for foreign objects.
            /// </summary>
            public int CompareTo(object obj) => CompareTo((ActivityOrWbsNode)obj);

            /// <summary>
            /// The comparer argument is ignored; the result is the same field-by-field comparison
            /// as the typed overload.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) => CompareTo((ActivityOrWbsNode)obj);

            /// <summary>
            /// The comparer is ignored. Starting from 0, each field is folded in by adding the
            /// constant, the field and the previous hash shifted left 6 and right 2, activityId
            /// first. For activityId a, the first step gives C + a, and the second gives C +
            /// wbsNodeId + ((C + a) &lt;&lt; 6) + ((C + a) &gt;&gt; 2).
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                var hash = 0;
                hash = -1640531527 + activityId + (hash << 6) + (hash >> 2);
                hash = -1640531527 + wbsNodeId + (hash << 6) + (hash >> 2);
                return hash;
            }

            /// <summary>
            /// Delegates to the structural overload, which ignores the comparer, so both overloads
            /// return the same value and stay consistent with Equals.
            /// </summary>
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Any object that is not an ActivityOrWbsNode, including null, gives false; the
            /// comparer is not used.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) => obj is ActivityOrWbsNode other && Equals(other);

            public bool Equals(ActivityOrWbsNode obj) => wbsNodeId == obj.wbsNodeId && activityId == obj.activityId;

            public override bool Equals(object obj) => obj is ActivityOrWbsNode other && Equals(other);
        }

        /// <summary>
        /// The place of a wbs node in the gantt tree, with the segment of activities that belong to it
        /// </summary>
        public readonly struct WbsNodeStructureInfo : IEquatable<WbsNodeStructureInfo>, IStructuralEquatable, IComparable<WbsNodeStructureInfo>, IComparable, IStructuralComparable
        {
            public int rowId { get; }

            public int parentRowId { get; }

            public int activitySegmentStart { get; }

            public int activitySegmentLength { get; }

            public WbsNodeStructureInfo(int rowId, int parentRowId, int activitySegmentStart, int activitySegmentLength)
            {
                this.rowId = rowId;
                this.parentRowId = parentRowId;
                this.activitySegmentStart = activitySegmentStart;
                this.activitySegmentLength = activitySegmentLength;
            }

            public override string ToString() =>
                $"{{ rowId = {rowId}{Environment.NewLine}  parentRowId = {parentRowId}{Environment.NewLine}  activitySegmentStart = {activitySegmentStart}{Environment.NewLine}  activitySegmentLength = {activitySegmentLength} }}";

            /// <summary>
            /// Lexicographic comparison: rowId decides first, then parentRowId, then the segment
            /// start, then its length, so two infos for the same row are ordered by their parent
            /// row next.
            /// </summary>
            public int CompareTo(WbsNodeStructureInfo obj)
            {
                var result = rowId.CompareTo(obj.rowId);
                if (result != 0)
                {
                    return result;
                }

                result = parentRowId.CompareTo(obj.parentRowId);
                if (result != 0)
                {
                    return result;
                }

                result = activitySegmentStart.CompareTo(obj.activitySegmentStart);
                if (result != 0)
                {
                    return result;
                }

                return activitySegmentLength.CompareTo(obj.activitySegmentLength);
            }

            public int CompareTo(object obj) => CompareTo((WbsNodeStructureInfo)obj);

            public int CompareTo(object obj, IComparer comp) => CompareTo((WbsNodeStructureInfo)obj);

            /// <summary>
            /// Uses the same folding as ActivityOrWbsNode but feeds fields in the reverse of the
            /// comparison order (length, start, parent, rowId), so rowId enters last and takes no
            /// shift. The comparer is ignored.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                var hash = 0;
                hash = -1640531527 + activitySegmentLength + (hash << 6) + (hash >> 2);
                hash = -1640531527 + activitySegmentStart + (hash << 6) + (hash >> 2);
                hash = -1640531527 + parentRowId + (hash << 6) + (hash >> 2);
                hash = -1640531527 + rowId + (hash << 6) + (hash >> 2);
                return hash;
            }

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            public bool Equals(object obj, IEqualityComparer comp) => obj is WbsNodeStructureInfo other && Equals(other);

            public bool Equals(WbsNodeStructureInfo obj) =>
                rowId == obj.rowId
                && parentRowId == obj.parentRowId
                && activitySegmentStart == obj.activitySegmentStart
                && activitySegmentLength == obj.activitySegmentLength;

            public override bool Equals(object obj) => obj is WbsNodeStructureInfo other && Equals(other);
        }

        /// <summary>
        /// The unified tree of wbs nodes and activities shown as rows in the gantt
        /// </summary>
        public sealed partial class GanttWbsActivityUnificationTree : IEquatable<GanttWbsActivityUnificationTree>, IStructuralEquatable
        {
            /// <summary>
            /// Each entry says whether that row is an activity or a wbs-only node and which wbs
            /// node it belongs to.
            /// </summary>
            public TypedIndexArray<ActivityOrWbsNode> rowDirectory { get; }

            public TypedIndexArray<int> wbsRowLookup { get; }

            public TypedIndexArray<bool> fadeWhenExpandedInfo { get; }

            public int[] flattenedNodeActivityBuffers { get; }

            /// <summary>
            /// Each entry places one wbs node by its row and parent row and gives the start and
            /// length of its activity segment.
            /// </summary>
            public WbsNodeStructureInfo[] wbsNodeStructure { get; }

            public int[] flattenedActivityRowIds { get; }

            public TypedIndexArray<(int, int)> activityRowSegments { get; }
        }

        /// <summary>
        /// Returns the new view state that reflects the toggling of one of the 'built-in' filters.
        /// The filter is also saved in the dataset's schedule settings database
        /// </summary>
        public static GanttViewState setFilterIsActive(
            DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, BuiltInActivityFilter filter, bool isActive, GanttViewState viewState)
        {            
            // Add and Remove return the set that is used below; the existing options are not
            // altered by this method, so the old view state keeps its filters.
            var activeFilters = viewState.filterGroupSortOptions.activeFilters;
            ReadOnlyHashSet<BuiltInActivityFilter> newActiveFilters;
            if (isActive)
            {
                newActiveFilters = activeFilters.Add(filter);
            }
            else
            {
                newActiveFilters = activeFilters.Remove(filter);
            }

            var oldSortAndFilters = viewState.filterGroupSortOptions;
            // The with expression copies the options with only activeFilters replaced; grouping
            // and sorting settings carry over unchanged.
            var newSortAndFilters = oldSortAndFilters with { activeFilters = newActiveFilters };

            // The event pointer is converted against the partitioned timeline before the request
            // is built. The request is submitted before the setting is written and before the new
            // view state is returned.
            var simPtr = TimelineModule.convertToSimPtr(partitioned.timeline, timelineEvtPtr);
            var structureRequest = new Gantt.StructureRequest(true, partitioned, simPtr, newSortAndFilters);
            viewState.structureProcessor.SubmitRequest(structureRequest);

            // Maps the toggled filter to its setting key. Complete, and any value not listed
            // above, falls through to the complete-filter setting.
            var currentFilterSettingName =
                filter == Gantt.BuiltInActivityFilter.DrivingPath ? GanttBuiltInFilterDrivingPathSetting :
                filter == Gantt.BuiltInActivityFilter.DrivingPathFromPeriod ? GanttBuiltInFilterDrivingPathPeriodSetting :
                filter == Gantt.BuiltInActivityFilter.DrivingPathFromAllPeriods ? GanttBuiltInFilterDrivingPathAllPeriodsSetting :
                filter == Gantt.BuiltInActivityFilter.Critical ? GanttBuiltInFilterCriticalSetting :
                filter == Gantt.BuiltInActivityFilter.NearCritical ? GanttBuiltInFilterNearCriticalSetting :
                filter == Gantt.BuiltInActivityFilter.NonCritical ? GanttBuiltInFilterNonCriticalSetting :
                filter == Gantt.BuiltInActivityFilter.Unstarted ? GanttBuiltInFilterUnstartedSetting :
                filter == Gantt.BuiltInActivityFilter.InProgress ? GanttBuiltInFilterInProgressSetting :
                GanttBuiltInFilterCompleteSetting;
            // bool.ToString gives "True" or "False", so the value is lowercased to "true" or
            // "false". The call's return value is not inspected, so a failed write does not stop
            // the view state from being updated.
            Database.tryWriteDatasetSetting(database, datasetId, currentFilterSettingName, isActive.ToString().ToLowerInvariant());

            // The returned view state carries the same options that were sent to the structure
            // processor.
            return copyViewState(viewState, options: newSortAndFilters);
        }

        /// <summary>
        /// Returns the file name used for exporting the period start
        /// </summary>
        public static string getStartOfPeriodExportFileName(int periodNum, DateTime dataDate) =>
            $"Period {periodNum} Start (DD = {dataDate.ToString("MMM-dd-yy")}).xer";

        /// <summary>
        /// Returns the file name used for exporting the half-step
        /// </summary>
        public static string getHalfStepFileName(int periodNum, DateTime dataDate) =>
            $"Period {periodNum} Half-Step (DD = {dataDate.ToString("MMM-dd-yy")}).xer";

        /// <summary>
        /// Performs the export to an xer file from the data in a gantt chart.
        /// </summary>
        public static Cancellable<FSharpValueOption<ExportError>> export(CancellationToken token, FSharpFunc<int, Unit> reportProgressPercent, DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, ScheduleInputsOutputsCache inputsOutputsCache, bool exportStartOfPeriod, bool exportHalfStep, string directory)
        {
            // The stopwatch spans cleanup, directory setup and writing, and its time appears in
            // both the failure and the success log.
            var sw = Stopwatch.StartNew();

            // The dataset's base date is the data date passed to both cleanup and writing, so both
            // work from the same date.
            var dataDate = partitioned.dataset.baseDate;

            reportProgressPercent.Invoke(0);
            // A failure in this first cleanup is only logged; the export still goes ahead.
            try
            {
                deleteExportFiles(partitioned, exportStartOfPeriod, exportHalfStep, directory, dataDate);
            }
            catch (Exception ex)
            {
                Framework.Log.Error(ex, "couldn't clear export files initially");
            }

            // ValueNone means no error so far; each later stage runs only while it is still none.
            var result = FSharpValueOption<ExportError>.ValueNone;
            try
            {
                // If the directory cannot be checked or created, the error is
                // CouldNotCreateDirectory and exportWithOutput is skipped.
                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }
            }
            catch (Exception)
            {
                result = FSharpValueOption<ExportError>.NewValueSome(ExportError.CouldNotCreateDirectory);
            }

            if (result.IsNone)
            {
                // Any exception thrown by exportWithOutput becomes ExportError.Unknown; the
                // exception itself is neither logged nor returned.
                try
                {
                    result = exportWithOutput(token, reportProgressPercent, database, datasetId, partitioned, inputsOutputsCache, exportStartOfPeriod, exportHalfStep, directory, dataDate);
                }
                catch (Exception)
                {
                    result = FSharpValueOption<ExportError>.NewValueSome(ExportError.Unknown);
                }
            }

            // Cancellation is checked here as well as errors, because a cancelled run may reach
            // this point with no error recorded. The same cleanup as at the start is repeated,
            // with failures only logged.
            if (result.IsSome || token.IsCancellationRequested)
            {
                try
                {
                    deleteExportFiles(partitioned, exportStartOfPeriod, exportHalfStep, directory, dataDate);
                }
                catch (Exception ex)
                {
                    Framework.Log.Error(ex, "couldn't clear export files after error or cancellation");
                }
            }

            if (result.IsSome)
            {
                // Builds a short reason for the log. ScheduleExportFailed is split by its inner
                // error, where any inner case not listed reads "input file not found"; any other
                // outer case reads "unknown". For example, an OutputFileCreateUnknown whose
                // exception message is "access denied" gives "output file could not be created
                // (access denied)".
                var exportError = result.Item;
                var reportExportFailureReason =
                    exportError.IsCouldNotCreateDirectory ? "couldn't create output dir" :
                    exportError.IsDirectoryOverwriteScanFailed ? "dir scan failed" :
                    exportError is ExportError.ScheduleExportFailed scheduleExportErr ?
                        (scheduleExportErr.item is ExportScheduleError.InputFileOpenUnknown inputOpenErr ? $"input file could not be opened ({inputOpenErr.Item.Message})" :
                         scheduleExportErr.item is ExportScheduleError.OutputFileCreateUnknown outputOpenErr ? $"output file could not be created ({outputOpenErr.Item.Message})" :
                         scheduleExportErr.item.IsInvalidHeaderLine ? "input file has invalid header line" :
                         scheduleExportErr.item is ExportScheduleError.Unknown unknownScheduleExportErr ? $"unknown schedule export error: ({unknownScheduleExportErr.Item.Message})" :
                         "input file not found") :
                    "unknown";

                Log.Error("gantt export failed after {reportExportTimeMs} ms for reason: {reportExportFailureReason}", sw.ElapsedMilliseconds, reportExportFailureReason);
            }
            else
            {
                // The counts come from the lengths of the period-root and activity-code arrays of
                // the partitioned dataset.
                Log.Information("gantt exported with {numDatasetPeriods} periods with {numDatasetActivities} activities in {reportExportTimeMs} ms", partitioned.timeline.periodRoots.rawArrayUnsafe.Length, partitioned.dataset.schedule.data.network.activityCodes.rawArrayUnsafe.Length, sw.ElapsedMilliseconds);
            }

            // Cancellation wins over the result: a cancelled token returns Canceled even if an
            // error was recorded. Otherwise Complete wraps the result, where ValueNone means the
            // export succeeded.
            if (token.IsCancellationRequested)
            {
                return Cancellable<FSharpValueOption<ExportError>>.Canceled;
            }
            else
            {
                return Cancellable<FSharpValueOption<ExportError>>.NewComplete(result);
            }
        }
    }
}
