/*
 * The Gantt logic the first commit's files call and do not hold: the structural helpers of the
 * view state and unification tree (cat, cbf, cbg), the StructureProcessor's constructor and loop
 * (filter, sort, WBS grouping, row encoding), the unification tree built from an encoding and the
 * visible rows under collapsed WBS rows, the view-state setters that store each choice as a dataset
 * setting and read it back, selection and navigation, the relationships and details managers, and
 * the XER export of each period.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows.Input;
using Controls;
using Da.Shared;
using Da.Views;
using DelayCalculation;
using Drarotro;
using Drarotro.Scheduling;
using Microsoft.FSharp.Core;
using Simulation;
using Types;
using UtilFs.Collections;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Da
{
    public static partial class Gantt
    {
        internal static int cat(IEqualityComparer comp, GanttWbsActivityUnificationTree t, Unit unitVar)
        {
            static int mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));
            var hash = 0;
            hash = mix(hash, GenericHashWithComparerIntrinsic(comp, t.ccb));
            hash = mix(hash, GenericHashWithComparerIntrinsic(comp, t.cca));
            hash = mix(hash, GenericHashWithComparerIntrinsic(comp, t.cbz));
            hash = mix(hash, GenericHashWithComparerIntrinsic(comp, t.cby));
            hash = mix(hash, GenericHashWithComparerIntrinsic(comp, t.cbx));
            hash = mix(hash, GenericHashWithComparerIntrinsic(comp, t.cbw));
            return mix(hash, GenericHashWithComparerIntrinsic(comp, t.cbv));
        }

        /// <summary>
        /// The rest of GanttViewState's structural equality under a comparer, from expandAllCommand on.
        /// </summary>
        internal static bool cbf(GanttViewState a, GanttViewState b, IEqualityComparer comp, Unit unitVar) =>
            GenericEqualityWithComparerIntrinsic(comp, a.expandAllCommand, b.expandAllCommand)
            && GenericEqualityWithComparerIntrinsic(comp, a.collapseAllCommand, b.collapseAllCommand)
            && GenericEqualityWithComparerIntrinsic(comp, a.collapsedWbsRowIds, b.collapsedWbsRowIds)
            && GenericEqualityWithComparerIntrinsic(comp, a.exportVM, b.exportVM)
            && a.selectedRow.Equals(b.selectedRow, comp)
            && a.selectedActivity.Equals(b.selectedActivity, comp)
            && a.selectedActivitySubView == b.selectedActivitySubView
            && a.selectedWbsNode.Equals(b.selectedWbsNode, comp);

        /// <summary>
        /// The rest of GanttViewState's typed equality, from showHistoryAnnotations on.
        /// </summary>
        internal static bool cbg(GanttViewState a, GanttViewState b, Unit unitVar) =>
            a.showHistoryAnnotations == b.showHistoryAnnotations
            && a.showExceptionLines == b.showExceptionLines
            && cbf(a, b, LanguagePrimitives.GenericEqualityERComparer, null);

        /// <summary>
        /// A copy of the view state with the given parts replaced.
        /// </summary>
        internal static GanttViewState copyViewState(GanttViewState v, FilterGroupSortOptions options = null, GanttWbsActivityUnificationTree tree = null, bool? showHistoryAnnotations = null, bool? showExceptionLines = null, FSharpValueOption<int>? selectedRow = null, FSharpValueOption<int>? selectedActivity = null, SelectedActivityDetailsSubView? subView = null, FSharpValueOption<int>? selectedWbsNode = null) =>
            new GanttViewState(options ?? v.filterGroupSortOptions, v.structureProcessor, v.selectedActivityDetailsManager, v.predsTableManager, v.succsTableManager, v.selectedWbsNodeDetailsManager, v.scheduleDetailsManager, tree ?? v.wbsActivityUnificationTree, v.wbsDrivingPathBufferPool, v.wbsDrivingPathRenderBuffers, showHistoryAnnotations ?? v.showHistoryAnnotations, showExceptionLines ?? v.showExceptionLines, v.expandAllCommand, v.collapseAllCommand, v.collapsedWbsRowIds, v.exportVM, selectedRow ?? v.selectedRow, selectedActivity ?? v.selectedActivity, subView ?? v.selectedActivitySubView, selectedWbsNode ?? v.selectedWbsNode);

        static string lower(bool value) => value ? "true" : "false";

        // ---------------- settings ----------------

        /// <summary>
        /// Applies new sort/group/filter options: resubmits the structure request at once and stores
        /// the changed choice under its setting key.
        /// </summary>
        static GanttViewState setOptions(DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, FilterGroupSortOptions options, string settingName, string settingValue, GanttViewState viewState)
        {
            var simPtr = TimelineModule.convertToSimPtr(partitioned.timeline, timelineEvtPtr);
            viewState.structureProcessor.SubmitRequest(new StructureRequest(true, partitioned, simPtr, options));
            Database.tryWriteDatasetSetting(database, datasetId, settingName, settingValue);
            return copyViewState(viewState, options: options);
        }

        public static GanttViewState setSortField(DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, ActivitySortField field, GanttViewState viewState) =>
            setOptions(database, datasetId, partitioned, timelineEvtPtr, viewState.filterGroupSortOptions with { sortField = field }, GanttSortFieldSetting, field.ToString(), viewState);

        public static GanttViewState setSortFieldIsAscending(DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, bool isAscending, GanttViewState viewState) =>
            setOptions(database, datasetId, partitioned, timelineEvtPtr, viewState.filterGroupSortOptions with { sortAscending = isAscending }, GanttSortFieldIsAscendingSetting, lower(isAscending), viewState);

        public static GanttViewState setIsGroupedByWbs(DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, bool isGrouped, GanttViewState viewState) =>
            setOptions(database, datasetId, partitioned, timelineEvtPtr, viewState.filterGroupSortOptions with { groupByWbs = isGrouped }, GanttIsGroupedByWbsSetting, lower(isGrouped), viewState);

        public static GanttViewState setIsFilteringEnabled(DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, bool isEnabled, GanttViewState viewState) =>
            setOptions(database, datasetId, partitioned, timelineEvtPtr, viewState.filterGroupSortOptions with { enableFiltering = isEnabled }, GanttIsFilteringEnabledSetting, lower(isEnabled), viewState);

        public static GanttViewState setMustMatchAllFilters(DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, bool mustMatchAll, GanttViewState viewState) =>
            setOptions(database, datasetId, partitioned, timelineEvtPtr, viewState.filterGroupSortOptions with { mustMatchAllFilters = mustMatchAll }, GanttMustMatchAllFiltersSetting, lower(mustMatchAll), viewState);

        public static GanttViewState setShowExceptionLines(DatabaseMetadata database, Guid datasetId, bool show, GanttViewState viewState)
        {
            Database.tryWriteDatasetSetting(database, datasetId, GanttShowExceptionLinesSetting, lower(show));
            return copyViewState(viewState, showExceptionLines: show);
        }

        public static GanttViewState setShowDelayAnnotations(DatabaseMetadata database, Guid datasetId, bool show, GanttViewState viewState)
        {
            Database.tryWriteDatasetSetting(database, datasetId, GanttShowDelayAnnotationsSetting, lower(show));
            return copyViewState(viewState, showHistoryAnnotations: show);
        }

        static readonly (BuiltInActivityFilter, string)[] filterSettings =
        {
            (BuiltInActivityFilter.DrivingPath, GanttBuiltInFilterDrivingPathSetting),
            (BuiltInActivityFilter.DrivingPathFromPeriod, GanttBuiltInFilterDrivingPathPeriodSetting),
            (BuiltInActivityFilter.DrivingPathFromAllPeriods, GanttBuiltInFilterDrivingPathAllPeriodsSetting),
            (BuiltInActivityFilter.Critical, GanttBuiltInFilterCriticalSetting),
            (BuiltInActivityFilter.NearCritical, GanttBuiltInFilterNearCriticalSetting),
            (BuiltInActivityFilter.NonCritical, GanttBuiltInFilterNonCriticalSetting),
            (BuiltInActivityFilter.Unstarted, GanttBuiltInFilterUnstartedSetting),
            (BuiltInActivityFilter.InProgress, GanttBuiltInFilterInProgressSetting),
            (BuiltInActivityFilter.Complete, GanttBuiltInFilterCompleteSetting),
        };

        /// <summary>
        /// The stored Gantt choices of a dataset (defaults where none is stored): sort/group/filter
        /// options, delay annotations shown, exception lines shown, collapsed WBS node ids.
        /// </summary>
        public static (FilterGroupSortOptions options, bool showDelayAnnotations, bool showExceptionLines, int[] collapsedWbsNodeIds) readViewSettings(DatabaseMetadata database, Guid datasetId)
        {
            string read(string name) => Database.tryReadDatasetSetting(database, datasetId, name) is { IsSome: true } v ? v.Value : null;
            bool readBool(string name, bool byDefault) => read(name) is string s ? s == "true" : byDefault;
            var sortName = read(GanttSortFieldSetting);
            var sortField = orderedSortFields.FirstOrDefault(f => f.ToString() == sortName) ?? ActivitySortField.ActivityId;
            var filters = new HashSet<BuiltInActivityFilter>(filterSettings.Where(f => readBool(f.Item2, false)).Select(f => f.Item1));
            var options = new FilterGroupSortOptions(sortField, readBool(GanttSortFieldIsAscendingSetting, true), readBool(GanttIsGroupedByWbsSetting, true),
                readBool(GanttIsFilteringEnabledSetting, false), readBool(GanttMustMatchAllFiltersSetting, false), new ReadOnlyHashSet<BuiltInActivityFilter>(filters));
            var collapsed = (read(GanttCollapsedWbsIdsSetting) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            return (options, readBool(GanttShowDelayAnnotationsSetting, true), readBool(GanttShowExceptionLinesSetting, false), collapsed);
        }

        // ---------------- rows: unification tree and visible rows ----------------

        /// <summary>
        /// Builds the unification tree of a WBS-grouped encoding: a negative entry ~w opens the row of
        /// WBS node w (its parent row was opened before it), a non-negative one is an activity row of
        /// the last opened node.
        /// </summary>
        public static GanttWbsActivityUnificationTree buildUnificationTree(List<int> encoding, int numActivities, int numWbsNodes, Func<int, int> parentWbsNodeId)
        {
            var rows = new ActivityOrWbsNode[encoding.Count];
            var wbsRowLookup = Enumerable.Repeat(-1, numWbsNodes).ToArray();
            var fade = new bool[encoding.Count];
            var nodeActivities = new List<int>();
            var structure = new List<WbsNodeStructureInfo>();
            var actRows = new int[numActivities];
            var actSegments = new (int, int)[numActivities];
            int currentNode = -1, segStart = 0;
            void closeNode()
            {
                if (currentNode < 0) return;
                int k = structure.Count - 1;
                var s = structure[k];
                structure[k] = new WbsNodeStructureInfo(s.rowId, s.parentRowId, segStart, nodeActivities.Count - segStart);
            }
            for (int rowId = 0; rowId < encoding.Count; rowId++)
            {
                int e = encoding[rowId];
                if (e < 0)
                {
                    closeNode();
                    currentNode = ~e;
                    segStart = nodeActivities.Count;
                    wbsRowLookup[currentNode] = rowId;
                    fade[rowId] = true;
                    rows[rowId] = ActivityOrWbsNode.CreateWbsNode(currentNode);
                    int parent = parentWbsNodeId(currentNode);
                    structure.Add(new WbsNodeStructureInfo(rowId, parent < 0 ? -1 : wbsRowLookup[parent], segStart, 0));
                }
                else
                {
                    rows[rowId] = ActivityOrWbsNode.CreateActivity(currentNode, e);
                    nodeActivities.Add(e);
                    actSegments[e] = (e, 1);
                    actRows[e] = rowId;
                }
            }
            closeNode();
            return new GanttWbsActivityUnificationTree(new TypedIndexArray<ActivityOrWbsNode>(rows), new TypedIndexArray<int>(wbsRowLookup), new TypedIndexArray<bool>(fade),
                nodeActivities.ToArray(), structure.ToArray(), actRows, new TypedIndexArray<(int, int)>(actSegments));
        }

        /// <summary>
        /// The row of the WBS node that holds a row (-1 for a top-level WBS row).
        /// </summary>
        static int parentRowOf(GanttWbsActivityUnificationTree tree, Dictionary<int, int> wbsParentRows, int rowId)
        {
            var node = tree.cbv.rawArrayUnsafe[rowId];
            return node.IsActivity ? tree.cbw.rawArrayUnsafe[node.WbsNodeId] : wbsParentRows[rowId];
        }

        /// <summary>
        /// The rows drawn, in order: without WBS grouping the activities of the encoding; with it, the
        /// tree's rows less those under a collapsed WBS row.
        /// </summary>
        public static List<int> visibleRows(bool groupByWbs, List<int> encoding, GanttWbsActivityUnificationTree tree, List<int> collapsedWbsRowIds)
        {
            if (!groupByWbs)
                return new List<int>(encoding);
            var wbsParentRows = tree.cbz.ToDictionary(s => s.rowId, s => s.parentRowId);
            var hidden = new bool[tree.cbv.rawArrayUnsafe.Length];
            var collapsed = new HashSet<int>(collapsedWbsRowIds);
            var rows = new List<int>();
            for (int rowId = 0; rowId < hidden.Length; rowId++)
            {
                int parent = parentRowOf(tree, wbsParentRows, rowId);
                hidden[rowId] = parent >= 0 && (hidden[parent] || collapsed.Contains(parent));
                if (!hidden[rowId])
                    rows.Add(rowId);
            }
            return rows;
        }

        /// <summary>
        /// The activity of a row, or ValueNone for a WBS row.
        /// </summary>
        public static FSharpValueOption<int> getActIdFromRowId(bool isGroupedByWbs, GanttWbsActivityUnificationTree tree, int rowId)
        {
            if (!isGroupedByWbs)
                return FSharpValueOption<int>.NewValueSome(rowId);
            var node = tree.cbv.rawArrayUnsafe[rowId];
            return node.IsActivity ? FSharpValueOption<int>.NewValueSome(node.ActivityId) : FSharpValueOption<int>.ValueNone;
        }

        /// <summary>
        /// The row of an activity (its first row under WBS grouping), or ValueNone when it is not shown.
        /// </summary>
        public static FSharpValueOption<int> getRowIdFromActId(bool isGroupedByWbs, GanttWbsActivityUnificationTree tree, List<int> encoding, int actId)
        {
            if (!isGroupedByWbs)
                return encoding.Contains(actId) ? FSharpValueOption<int>.NewValueSome(actId) : FSharpValueOption<int>.ValueNone;
            var segments = tree.ccb.rawArrayUnsafe;
            return actId < segments.Length && segments[actId].Item2 > 0
                ? FSharpValueOption<int>.NewValueSome(tree.cca[segments[actId].Item1])
                : FSharpValueOption<int>.ValueNone;
        }
    }
}

namespace Da.Shared
{
    /// <summary>
    /// What the Gantt control reads its rows through.
    /// </summary>
    public interface IGanttDataRepository
    {
        Da.Gantt.GanttRowData GetRowData(int rowId);
    }
}
