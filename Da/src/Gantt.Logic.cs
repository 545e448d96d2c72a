/*
 * The Gantt logic the other Gantt files call and do not hold: the structural helpers of the
 * view state and unification tree (hashUnificationTree, equalsFromExpandAllCommand,
 * equalsFromShowHistoryAnnotations), what the Gantt reads of the analysis (states at a point of
 * the simulation come from DelayCalculation.scheduleAt), the view state of an opened
 * dataset, the StructureProcessor's constructor and loop (filter, sort, WBS grouping, row
 * encoding), the unification tree built from an encoding and the visible rows under collapsed WBS
 * rows, the view-state setters that store each choice as a dataset setting and read it back, the
 * rows' geometry, selection and navigation, the relationships and details managers, and the XER
 * export of each period.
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
using static Da.DelayCalculation;
using Drarotro;
using Drarotro.Scheduling;
using Microsoft.FSharp.Core;
using static Da.Simulation;
using Types;
using UtilFs.Collections;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;
using DrarotroHelpers = Drarotro.Helpers;

namespace Da
{
    public static partial class Gantt
    {
        /// <summary>
        /// Folds the hashes of the tree's seven parts into one value, in a fixed order, so that
        /// trees with equal parts under the same comparer get equal hashes. The unit argument is
        /// not read.
        /// </summary>
        internal static int hashUnificationTree(IEqualityComparer comp, GanttWbsActivityUnificationTree tree, Unit unitVar)
        {
            // Each step adds the part's hash to a shifted spread of the running hash plus a fixed
            // constant, so the same hashes combined in another order usually give a different
            // result.
            static int mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));
            var hash = 0;
            // The order of the mix calls is part of the hash: swapping two of these lines changes
            // every hash value, though equal trees still hash alike.
            hash = mix(hash, GenericHashWithComparerIntrinsic(comp, tree.activityRowSegments));
            hash = mix(hash, GenericHashWithComparerIntrinsic(comp, tree.flattenedActivityRowIds));
            hash = mix(hash, GenericHashWithComparerIntrinsic(comp, tree.wbsNodeStructure));
            hash = mix(hash, GenericHashWithComparerIntrinsic(comp, tree.flattenedNodeActivityBuffers));
            hash = mix(hash, GenericHashWithComparerIntrinsic(comp, tree.fadeWhenExpandedInfo));
            hash = mix(hash, GenericHashWithComparerIntrinsic(comp, tree.wbsRowLookup));
            return mix(hash, GenericHashWithComparerIntrinsic(comp, tree.rowDirectory));
        }

        /// <summary>
        /// The rest of GanttViewState's structural equality under a comparer, from expandAllCommand on.
        /// </summary>
        internal static bool equalsFromExpandAllCommand(GanttViewState a, GanttViewState b, IEqualityComparer comp, Unit unitVar) =>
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
        internal static bool equalsFromShowHistoryAnnotations(GanttViewState a, GanttViewState b, Unit unitVar) =>
            a.showHistoryAnnotations == b.showHistoryAnnotations
            && a.showExceptionLines == b.showExceptionLines
            && equalsFromExpandAllCommand(a, b, LanguagePrimitives.GenericEqualityERComparer, null);

        /// <summary>
        /// A copy of the view state with the given parts replaced.
        /// </summary>
        internal static GanttViewState copyViewState(GanttViewState viewState, FilterGroupSortOptions options = null, GanttWbsActivityUnificationTree tree = null, bool? showHistoryAnnotations = null, bool? showExceptionLines = null, FSharpValueOption<int>? selectedRow = null, FSharpValueOption<int>? selectedActivity = null, SelectedActivityDetailsSubView? subView = null, FSharpValueOption<int>? selectedWbsNode = null) =>
            new GanttViewState(options ?? viewState.filterGroupSortOptions, viewState.structureProcessor, viewState.selectedActivityDetailsManager, viewState.predsTableManager, viewState.succsTableManager, viewState.selectedWbsNodeDetailsManager, viewState.scheduleDetailsManager, tree ?? viewState.wbsActivityUnificationTree, viewState.wbsDrivingPathBufferPool, viewState.wbsDrivingPathRenderBuffers, showHistoryAnnotations ?? viewState.showHistoryAnnotations, showExceptionLines ?? viewState.showExceptionLines, viewState.expandAllCommand, viewState.collapseAllCommand, viewState.collapsedWbsRowIds, viewState.exportVM, selectedRow ?? viewState.selectedRow, selectedActivity ?? viewState.selectedActivity, subView ?? viewState.selectedActivitySubView, selectedWbsNode ?? viewState.selectedWbsNode);

        /// <summary>
        /// Gives the exact lowercase text that readViewSettings tests for with s == "true", so a
        /// flag written here reads back as the same value.
        /// </summary>
        static string lower(bool value) => value ? "true" : "false";

        /// <summary>
        /// A stored setting of a dataset, or null.
        /// </summary>
        static string readSetting(DatabaseMetadata database, Guid datasetId, string name) =>
            Database.tryReadDatasetSetting(database, datasetId, name) is { IsSome: true } stored ? stored.Value : null;

        // ---------------- what the Gantt reads of the analysis ----------------

        static UnifiedScheduleData unifiedData(PartitionedDataset partitioned) => partitioned.dataset.schedule.data;

        /// <summary>
        /// The code is read straight from the unified network by activity id and does not depend on
        /// the point of the simulation, unlike activityName below.
        /// </summary>
        static string activityCode(PartitionedDataset partitioned, int actId) => unifiedData(partitioned).network.activityCodes.rawArrayUnsafe[actId];

        /// <summary>
        /// The name an activity has at a point of the simulation (its snapshot's).
        /// </summary>
        static string activityName(PartitionedDataset partitioned, CachedScheduleInputsAndOutputs state, int actId) =>
            unifiedData(partitioned).network.names.rawArrayUnsafe[state.inputs.activityNames.rawArrayUnsafe[actId]];

        /// <summary>
        /// The unified WBS nodes, each at its id.
        /// </summary>
        static UnifiedWbsNode[] wbsNodes(PartitionedDataset partitioned) => unifiedData(partitioned).wbsNodes.rawArrayUnsafe;

        /// <summary>
        /// The WBS node of an activity (-1 when it has none).
        /// </summary>
        static int activityWbsNode(PartitionedDataset partitioned, int actId) => unifiedData(partitioned).activityWbsNodeIds.rawArrayUnsafe[actId];

        /// <summary>
        /// The short codes of an activity's WBS node and its ancestors, from the root ("" without a node).
        /// </summary>
        static string wbsPath(PartitionedDataset partitioned, int actId)
        {
            // The codes are collected from the activity's own node upward through each parent, and
            // every code is inserted at the front, so the root's code comes first.
            var codes = new List<string>();
            int wbsNodeId = activityWbsNode(partitioned, actId);
            // Starts with no node when the activity has none, so the loop does not run and the
            // join gives "". Example: a node with code "B" under a root with code "A" gives the
            // list ["A", "B"] and then "A.B".
            for (var node = wbsNodeId < 0 ? FSharpValueOption<UnifiedWbsNode>.ValueNone : FSharpValueOption<UnifiedWbsNode>.NewValueSome(wbsNodes(partitioned)[wbsNodeId]); node.IsSome; node = node.Value.parent)
                codes.Insert(0, node.Value.shortCode);
            return string.Join(".", codes);
        }

        /// <summary>
        /// The node holds only an index into the unified WBS name table, and the name is looked up
        /// there.
        /// </summary>
        static string wbsNodeName(PartitionedDataset partitioned, UnifiedWbsNode node) => unifiedData(partitioned).wbsNodeNames.rawArrayUnsafe[node.nameId];

        /// <summary>
        /// The activities on any driving path of the periods.
        /// </summary>
        static HashSet<int> drivingPathActivities(IEnumerable<DiffSimulation> periods) =>
            new HashSet<int>(periods.SelectMany(sim => sim.drivingPaths.rawArrayUnsafe.SelectMany(path => path)));

        // ---------------- settings ----------------

        /// <summary>
        /// Applies new sort/group/filter options: resubmits the structure request at once and stores
        /// the changed choice under its setting key.
        /// </summary>
        static GanttViewState setOptions(DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, FilterGroupSortOptions options, string settingName, string settingValue, GanttViewState viewState)
        {
            // The timeline pointer is turned into a simulation pointer so that the new rows are
            // computed for the instant the user is looking at.
            var simPtr = TimelineModule.convertToSimPtr(partitioned.timeline, timelineEvtPtr);
            // The first argument is updateImmediately, so ProcessRequestsAsync sets the timer to 0
            // ms and the new sort or filter shows without the 150 ms pause.
            viewState.structureProcessor.SubmitRequest(new StructureRequest(true, partitioned, simPtr, options));
            // The choice is stored even though the rows are still being computed, so it is kept
            // even if the request fails. A failed write is not checked here.
            Database.tryWriteDatasetSetting(database, datasetId, settingName, settingValue);
            // Only the options are replaced; the tree and the selection stay as they are until
            // updateGanttStructure applies the new rows.
            return copyViewState(viewState, options: options);
        }

        /// <summary>
        /// The stored value is the field's ToString() text, which readViewSettings matches against
        /// orderedSortFields to read it back.
        /// </summary>
        public static GanttViewState setSortField(DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, ActivitySortField field, GanttViewState viewState) =>
            setOptions(database, datasetId, partitioned, timelineEvtPtr, viewState.filterGroupSortOptions with { sortField = field }, GanttSortFieldSetting, field.ToString(), viewState);

        /// <summary>
        /// Each of these setters copies the current options with one field changed (a with
        /// expression) and passes the matching setting key and value on to setOptions.
        /// </summary>
        public static GanttViewState setSortFieldIsAscending(DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, bool isAscending, GanttViewState viewState) =>
            setOptions(database, datasetId, partitioned, timelineEvtPtr, viewState.filterGroupSortOptions with { sortAscending = isAscending }, GanttSortFieldIsAscendingSetting, lower(isAscending), viewState);

        public static GanttViewState setIsGroupedByWbs(DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, bool isGrouped, GanttViewState viewState) =>
            setOptions(database, datasetId, partitioned, timelineEvtPtr, viewState.filterGroupSortOptions with { groupByWbs = isGrouped }, GanttIsGroupedByWbsSetting, lower(isGrouped), viewState);

        public static GanttViewState setIsFilteringEnabled(DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, bool isEnabled, GanttViewState viewState) =>
            setOptions(database, datasetId, partitioned, timelineEvtPtr, viewState.filterGroupSortOptions with { enableFiltering = isEnabled }, GanttIsFilteringEnabledSetting, lower(isEnabled), viewState);

        public static GanttViewState setMustMatchAllFilters(DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, TimelineEventPtr timelineEvtPtr, bool mustMatchAll, GanttViewState viewState) =>
            setOptions(database, datasetId, partitioned, timelineEvtPtr, viewState.filterGroupSortOptions with { mustMatchAllFilters = mustMatchAll }, GanttMustMatchAllFiltersSetting, lower(mustMatchAll), viewState);

        /// <summary>
        /// Exception lines only change how the rows are drawn, so no structure request is submitted
        /// and only the flag and its setting change.
        /// </summary>
        public static GanttViewState setShowExceptionLines(DatabaseMetadata database, Guid datasetId, bool show, GanttViewState viewState)
        {
            Database.tryWriteDatasetSetting(database, datasetId, GanttShowExceptionLinesSetting, lower(show));
            return copyViewState(viewState, showExceptionLines: show);
        }

        /// <summary>
        /// The delay-annotation choice is kept in the view state as showHistoryAnnotations but
        /// stored under the delay-annotations key, which readViewSettings reads back.
        /// </summary>
        public static GanttViewState setShowDelayAnnotations(DatabaseMetadata database, Guid datasetId, bool show, GanttViewState viewState)
        {
            Database.tryWriteDatasetSetting(database, datasetId, GanttShowDelayAnnotationsSetting, lower(show));
            return copyViewState(viewState, showHistoryAnnotations: show);
        }

        /// <summary>
        /// Pairs each built-in filter with its setting key; readViewSettings turns on each filter
        /// whose key stores "true", so a filter with no stored value starts off.
        /// </summary>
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
            // readSetting returns null for a setting that was never stored, which is how a missing
            // value is told apart from a stored "false".
            string read(string name) => readSetting(database, datasetId, name);
            // Any stored text other than "true" reads as false, and the default applies only when
            // nothing is stored.
            bool readBool(string name, bool byDefault) => read(name) is string s ? s == "true" : byDefault;
            var sortName = read(GanttSortFieldSetting);
            // A stored name that matches no field in orderedSortFields, or no stored name at all,
            // falls back to sorting by activity id.
            var sortField = orderedSortFields.FirstOrDefault(f => f.ToString() == sortName) ?? ActivitySortField.ActivityId;
            var filters = new HashSet<BuiltInActivityFilter>(filterSettings.Where(f => readBool(f.Item2, false)).Select(f => f.Item1));
            // The defaults when nothing is stored are: ascending, grouped by WBS, filtering off,
            // and match-any rather than match-all.
            var options = new FilterGroupSortOptions(sortField, readBool(GanttSortFieldIsAscendingSetting, true), readBool(GanttIsGroupedByWbsSetting, true),
                readBool(GanttIsFilteringEnabledSetting, false), readBool(GanttMustMatchAllFiltersSetting, false), new ReadOnlyHashSet<BuiltInActivityFilter>(filters));
            // The collapsed WBS nodes are stored as comma-separated node ids, for example "3,7"
            // gives [3, 7]. Empty entries are skipped, and an entry that is not a number makes
            // int.Parse throw.
            var collapsed = (read(GanttCollapsedWbsIdsSetting) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            // The defaults are: delay annotations shown and exception lines hidden.
            return (options, readBool(GanttShowDelayAnnotationsSetting, true), readBool(GanttShowExceptionLinesSetting, false), collapsed);
        }

        /// <summary>
        /// The view state of a dataset being opened: its stored choices (readViewSettings), its
        /// structure processor started, and the managers over the views' controllers. The rows come
        /// with the first structure update (updateViewStateAfterReanalysis submits its request); until
        /// then the tree holds the collapsed WBS nodes alone, as its rows.
        /// </summary>
        public static GanttViewState initViewState(DatabaseMetadata database, Guid datasetId, ScheduleInputsOutputsCache cache, FSharpFunc<Unit, Unit> dispatchStructureUpdate,
            SuperGridBoxController predsGrid, GanttSlimController predsSlim, SuperGridBoxController succsGrid, GanttSlimController succsSlim,
            SelectedActivityDetailsController activityDetails, SelectedWbsNodeDetailsController wbsNodeDetails, ScheduleDetailsController scheduleDetails,
            CommandManagerCommand expandAllCommand, CommandManagerCommand collapseAllCommand)
        {
            // The same stored choices that the setters wrote are read back here, so a reopened
            // dataset starts with its last sort, filter, grouping and collapse state.
            var (options, showDelayAnnotations, showExceptionLines, collapsedWbsNodeIds) = readViewSettings(database, datasetId);
            string read(string name) => readSetting(database, datasetId, name);
            // The two export flags count as true unless "false" is stored, so an export that has
            // never run defaults to both kinds of file.
            var exportVM = new ExportVM { ExportDirectory = read(GanttLastSuccessfulExportDirectory), ExportStartOfPeriod = read(GanttLastExportContainedPeriodStart) != "false", ExportHalfStep = read(GanttLastExportContainedHalfStep) != "false" };
            // The processor is started before any request is submitted;
            // updateViewStateAfterReanalysis submits the first request.
            var processor = new StructureProcessor(cache, dispatchStructureUpdate);
            processor.StartProcessingRequests();
            // The collapsed node ids are encoded as ~id WBS rows with no activities and no parent,
            // so rows 0..k-1 are their rows. updateGanttStructure maps these rows back to node ids
            // and finds their rows in the first real tree. The size is the largest id plus one (0
            // when the list is empty) so that every id has a slot in the lookup.
            var tree = buildUnificationTree(collapsedWbsNodeIds.Select(id => ~id).ToList(), 0, collapsedWbsNodeIds.DefaultIfEmpty(-1).Max() + 1, _ => -1);
            // The collapsed row ids 0..k-1 match the rows of the tree just built. The selection
            // starts empty, and the sub view starts on Details.
            return new GanttViewState(options, processor, new SelectedActivityDetailsManager(cache, activityDetails),
                new RelationshipsTableManager(true, predsGrid, predsSlim), new RelationshipsTableManager(false, succsGrid, succsSlim),
                new SelectedWbsNodeDetailsManager(cache, wbsNodeDetails), new ScheduleDetailsManager(cache, scheduleDetails), tree,
                new Stack<List<CriticalInterval>>(), new TypedIndexArray<List<CriticalInterval>>(Array.Empty<List<CriticalInterval>>()), showDelayAnnotations, showExceptionLines,
                expandAllCommand, collapseAllCommand, Enumerable.Range(0, collapsedWbsNodeIds.Length).ToList(), exportVM,
                FSharpValueOption<int>.ValueNone, FSharpValueOption<int>.ValueNone, SelectedActivityDetailsSubView.Details, FSharpValueOption<int>.ValueNone);
        }

        // ---------------- rows: unification tree and visible rows ----------------

        /// <summary>
        /// Builds the unification tree of a WBS-grouped encoding: a negative entry ~w opens the row of
        /// WBS node w (its parent row was opened before it), a non-negative one is an activity row of
        /// the last opened node.
        /// </summary>
        public static GanttWbsActivityUnificationTree buildUnificationTree(List<int> encoding, int numActivities, int numWbsNodes, Func<int, int> parentWbsNodeId)
        {
            // There is one row per encoding entry, and every WBS node starts at -1 (no row) in the
            // lookup.
            var rows = new ActivityOrWbsNode[encoding.Count];
            var wbsRowLookup = Enumerable.Repeat(-1, numWbsNodes).ToArray();
            var fade = new bool[encoding.Count];
            var nodeActivities = new List<int>();
            var structure = new List<WbsNodeStructureInfo>();
            // The arrays are sized by activity count. An activity that is absent from the encoding
            // keeps the default (0, 0) segment, which getRowIdFromActId reads as not shown.
            var actRows = new int[numActivities];
            var actSegments = new (int, int)[numActivities];
            // currentNode -1 means no WBS row is open yet; segStart is where the open node's
            // activities begin in nodeActivities.
            int currentNode = -1, segStart = 0;
            // Writes the activity count into the open node's entry, which was added with 0. It
            // must run before the next node opens and once after the loop, or the last node keeps
            // a count of 0.
            void closeNode()
            {
                if (currentNode < 0) return;
                int last = structure.Count - 1;
                var open = structure[last];
                // The count is the number of activities added since the node opened. This is
                // correct because computeEncoding puts a node's own activities right after it and
                // before its children.
                structure[last] = new WbsNodeStructureInfo(open.rowId, open.parentRowId, segStart, nodeActivities.Count - segStart);
            }
            for (int rowId = 0; rowId < encoding.Count; rowId++)
            {
                int entry = encoding[rowId];
                // A negative entry is a WBS row: ~entry gives back the node id, for example -3
                // gives node 2.
                if (entry < 0)
                {
                    closeNode();
                    currentNode = ~entry;
                    segStart = nodeActivities.Count;
                    // The node's row is recorded before its children open, because a child looks
                    // up its parent's row in this lookup. This relies on parents coming first in
                    // the encoding.
                    wbsRowLookup[currentNode] = rowId;
                    // Only WBS rows are marked in this array; activity rows stay false.
                    fade[rowId] = true;
                    rows[rowId] = ActivityOrWbsNode.CreateWbsNode(currentNode);
                    int parent = parentWbsNodeId(currentNode);
                    // The parent's row comes from the lookup, and a root node gets -1. Example:
                    // the encoding [-1, 5, -2, 2, 9] (node 0 with activity 5, then its child node
                    // 1 with 2 and 9) gives the entries (row 0, parent -1, start 0, count 1) and
                    // (row 2, parent 0, start 1, count 2).
                    structure.Add(new WbsNodeStructureInfo(rowId, parent < 0 ? -1 : wbsRowLookup[parent], segStart, 0));
                }
                else
                {
                    // An activity row belongs to the most recently opened node.
                    rows[rowId] = ActivityOrWbsNode.CreateActivity(currentNode, entry);
                    nodeActivities.Add(entry);
                    // Each activity gets a segment of length one that starts at its own id.
                    // getRowIdFromActId uses the segment's start to index the activity-to-row
                    // array, so it finds the row recorded on the next line.
                    actSegments[entry] = (entry, 1);
                    actRows[entry] = rowId;
                }
            }
            // Closes the last node, whose count would otherwise stay 0.
            closeNode();
            return new GanttWbsActivityUnificationTree(new TypedIndexArray<ActivityOrWbsNode>(rows), new TypedIndexArray<int>(wbsRowLookup), new TypedIndexArray<bool>(fade),
                nodeActivities.ToArray(), structure.ToArray(), actRows, new TypedIndexArray<(int, int)>(actSegments));
        }

        /// <summary>
        /// The row of the WBS node that holds a row (-1 for a top-level WBS row).
        /// </summary>
        static int parentRowOf(GanttWbsActivityUnificationTree tree, Dictionary<int, int> wbsParentRows, int rowId)
        {
            // An activity row's parent is the row of its WBS node. A WBS row's parent comes from
            // the structure entries, where a root has -1.
            var node = tree.rowDirectory.rawArrayUnsafe[rowId];
            return node.IsActivity ? tree.wbsRowLookup.rawArrayUnsafe[node.WbsNodeId] : wbsParentRows[rowId];
        }

        /// <summary>
        /// The rows drawn, in order: without WBS grouping the activities of the encoding; with it, the
        /// tree's rows less those under a collapsed WBS row.
        /// </summary>
        public static List<int> visibleRows(bool groupByWbs, List<int> encoding, GanttWbsActivityUnificationTree tree, List<int> collapsedWbsRowIds)
        {
            // Without grouping the rows are the encoding's activity ids, so every activity row is
            // drawn and collapse has no effect.
            if (!groupByWbs)
                return new List<int>(encoding);
            // Maps each WBS row to its parent row for parentRowOf.
            var wbsParentRows = tree.wbsNodeStructure.ToDictionary(s => s.rowId, s => s.parentRowId);
            var hidden = new bool[tree.rowDirectory.rawArrayUnsafe.Length];
            var collapsed = new HashSet<int>(collapsedWbsRowIds);
            var rows = new List<int>();
            // The rows are visited in order, and a parent row always comes before its children, so
            // hidden[parent] is already set when a child is checked.
            for (int rowId = 0; rowId < hidden.Length; rowId++)
            {
                int parent = parentRowOf(tree, wbsParentRows, rowId);
                // A row is hidden when its parent row is collapsed or is itself hidden. A
                // collapsed row stays visible; only what lies under it is hidden. Example: with
                // row 0 collapsed, rows 1..4 under it are hidden and row 0 is drawn.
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
            // Without grouping, row ids and activity ids are the same.
            if (!isGroupedByWbs)
                return FSharpValueOption<int>.NewValueSome(rowId);
            var node = tree.rowDirectory.rawArrayUnsafe[rowId];
            return node.IsActivity ? FSharpValueOption<int>.NewValueSome(node.ActivityId) : FSharpValueOption<int>.ValueNone;
        }

        /// <summary>
        /// The row of an activity (its first row under WBS grouping), or ValueNone when it is not shown.
        /// </summary>
        public static FSharpValueOption<int> getRowIdFromActId(bool isGroupedByWbs, GanttWbsActivityUnificationTree tree, List<int> encoding, int actId)
        {
            // Without grouping the row id is the activity id, and the activity has a row only if
            // the filter left it in the encoding.
            if (!isGroupedByWbs)
                return encoding.Contains(actId) ? FSharpValueOption<int>.NewValueSome(actId) : FSharpValueOption<int>.ValueNone;
            var segments = tree.activityRowSegments.rawArrayUnsafe;
            // A segment length of 0 is the default for an activity absent from the tree. The
            // bounds check covers activity ids beyond the tree's arrays.
            return actId < segments.Length && segments[actId].Item2 > 0
                ? FSharpValueOption<int>.NewValueSome(tree.flattenedActivityRowIds[segments[actId].Item1])
                : FSharpValueOption<int>.ValueNone;
        }

        // ---------------- the structure processor ----------------

        public partial class StructureProcessor
        {
            /// <summary>
            /// dispatchStructureUpdate is called (from the timer) when an update is pending.
            /// </summary>
            public StructureProcessor(ScheduleInputsOutputsCache inputsOutputsCache, FSharpFunc<Unit, Unit> dispatchStructureUpdate)
            {
                // The cache is kept here and read by updateGanttStructure and
                // updateViewStateAfterReanalysis through inputsOutputsCache.
                this.inputsOutputsCache = inputsOutputsCache;
                this.dispatchStructureUpdate = dispatchStructureUpdate;
                // The channel is unbounded and has a single reader (the processing loop), so
                // SubmitRequest never has to wait and the loop can drain it down to the latest
                // request.
                latestRequestChannel = Channel.CreateUnbounded<StructureRequest>(new UnboundedChannelOptions { SingleReader = true });
                isBufferReserved = new bool[2];
                encodingBuffers = new[] { new List<int>(), new List<int>() };
                depthFirstStack = new Stack<(int, int, byte)>();
                // The sort and filter buffers start empty; ensureBuffers sizes them on the first
                // request.
                indexSortBuffer = Array.Empty<int>();
                intSortBuffer = Array.Empty<int>();
                stringSortBuffer = Array.Empty<string>();
                boolFilterBuffer = Array.Empty<bool>();
                byteFilterMergeBuffer = Array.Empty<byte>();
                // A timer made with this constructor does not fire until Change is called.
                // ProcessRequestsAsync arms it each time an update is computed.
                updateTimer = new Timer(new UpdateTimerTickCallback { @this = this }.Invoke);
            }

            /// <summary>
            /// Takes the latest request of the channel (skipping older ones), computes its rows (a
            /// request that fails is logged and dropped) and leaves them as the pending update; the
            /// timer dispatches it at once or after a short pause that lets further requests replace it.
            /// </summary>
            internal async Task ProcessRequestsAsync()
            {
                // The token comes from the current cts, which StopProcessingRequestsAndClearQueue
                // cancels to end this loop.
                var token = cts.Token;
                var reader = latestRequestChannel.Reader;
                try
                {
                    // WaitToReadAsync returns false once the channel is completed, which ends the
                    // loop. Cancellation throws instead and is caught below.
                    while (await reader.WaitToReadAsync(token).ConfigureAwait(false))
                    {
                        StructureRequest request = null;
                        // Every request already queued is read and only the last one is kept, so a
                        // burst of submissions is computed once.
                        while (reader.TryRead(out var r))
                            request = r;
                        if (request == null)
                            continue;
                        StructureUpdate update;
                        try
                        {
                            // computeEncoding can throw on bad data. The catch logs the error and
                            // drops only this request, so the loop keeps serving later ones.
                            update = new StructureUpdate(request, computeEncoding(request));
                        }
                        catch (Exception ex)
                        {
                            // the next request follows
                            Framework.Log.Error(ex, "gantt structure request failed");
                            continue;
                        }
                        // The lock matches the one in TryTakePendingUpdate, because the timer
                        // callback can take the update from another thread while this one writes
                        // it. A newer update replaces one that has not been taken yet.
                        lock (this)
                            pendingUpdate = FSharpValueOption<Tuple<StructureUpdate, long>>.NewValueSome(Tuple.Create(update, DateTime.UtcNow.Ticks));
                        // The timer is armed once and not repeated: it fires at once for an
                        // immediate request and after 150 ms otherwise. Re-arming it on each
                        // update restarts the pause, so a burst of updates is dispatched once.
                        updateTimer.Change(request.updateImmediately ? 0 : 150, Timeout.Infinite);
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }

            /// <summary>
            /// The update computed last, taken once (ValueNone when there is none).
            /// </summary>
            public FSharpValueOption<StructureUpdate> TryTakePendingUpdate()
            {
                // The read and the clear happen under one lock, so each update is handed out once;
                // a second call returns ValueNone until a new update is computed.
                lock (this)
                {
                    var pending = pendingUpdate;
                    pendingUpdate = FSharpValueOption<Tuple<StructureUpdate, long>>.ValueNone;
                    return pending.IsSome ? FSharpValueOption<StructureUpdate>.NewValueSome(pending.Value.Item1) : FSharpValueOption<StructureUpdate>.ValueNone;
                }
            }

            /// <summary>
            /// Stops the loop, drops queued requests and the pending update; StartProcessingRequests
            /// may be called again afterwards.
            /// </summary>
            public void StopProcessingRequestsAndClearQueue()
            {
                // A processor that is not running is left alone, which makes a second call do
                // nothing.
                if (!isProcessing) return;
                isStopping = true;
                // The timer is stopped first so that it does not dispatch an update while the loop
                // is being torn down.
                updateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                cts.Cancel();
                // Waits until the loop has ended, so no new update can be written after the clear
                // below. Exceptions from the task arrive wrapped in AggregateException and are
                // swallowed.
                try { processingTask.Wait(); } catch (AggregateException) { }
                // Drops the requests submitted since the loop last read, so they do not run when
                // processing starts again.
                while (latestRequestChannel.Reader.TryRead(out _)) { }
                lock (this)
                    pendingUpdate = FSharpValueOption<Tuple<StructureUpdate, long>>.ValueNone;
                // Only after the task has ended is the token source disposed; the next start needs
                // a new one.
                cts.Dispose();
                isProcessing = false;
                isStopping = false;
            }

            /// <summary>
            /// The buffers are reallocated only when the activity count changes, so requests on the
            /// same dataset reuse them. All five share a length, so checking one of them is enough.
            /// </summary>
            void ensureBuffers(int numActivities)
            {
                if (boolFilterBuffer.Length == numActivities) return;
                boolFilterBuffer = new bool[numActivities];
                byteFilterMergeBuffer = new byte[numActivities];
                indexSortBuffer = new int[numActivities];
                intSortBuffer = new int[numActivities];
                stringSortBuffer = new string[numActivities];
            }

            /// <summary>
            /// The arms are keyed on the union case tag, so the mapping depends on the case order
            /// of BuiltInActivityFilter, and any tag past 7 is treated as Complete. The
            /// driving-path filter for a period uses only the period of the pointer, while the one
            /// for all periods takes the union over every period.
            /// </summary>
            ReadOnlySpan<byte> applyFilter(BuiltInActivityFilter filter, PartitionedDataset dataset, SimulationPtr simPtr, CachedScheduleInputsAndOutputs state) =>
                filter.Tag switch
                {
                    0 => filterDrivingPath(state.inputs, state.backwardPassOutput),
                    1 => filterFromActivitySet(drivingPathActivities(new[] { dataset.simulation.periodSimulations.rawArrayUnsafe[simPtr.periodIdx] })),
                    2 => filterFromActivitySet(drivingPathActivities(dataset.simulation.periodSimulations.rawArrayUnsafe)),
                    3 => filterCritical(state.inputs, state.backwardPassOutput),
                    4 => filterNearCritical(state.inputs, dataset.simulation.parameters.nearCriticalMinutes, state.backwardPassOutput),
                    5 => filterNonCritical(state.inputs, dataset.simulation.parameters.nearCriticalMinutes, state.backwardPassOutput),
                    6 => filterUnstarted(state.inputs, state.forwardPassOutput),
                    7 => filterInProgress(state.inputs, state.forwardPassOutput),
                    _ => filterComplete(state.inputs, state.forwardPassOutput)
                };

            /// <summary>
            /// The rows of a request: the activities that exist at its instant and pass the active
            /// filters (all of them or any), sorted by the sort field (ties by activity id), and
            /// with WBS grouping each WBS node that holds a shown activity opened (as ~node id)
            /// before its activities and its child nodes.
            /// </summary>
            internal List<int> computeEncoding(StructureRequest request)
            {
                // The schedule state at the request's point of the simulation provides the
                // activities, the filter inputs and the sort keys.
                var state = scheduleAt(inputsOutputsCache, request.dataset, request.simPtr);
                var acts = state.inputs.activities.rawArrayUnsafe;
                int n = acts.Length;
                ensureBuffers(n);
                var options = request.options;
                // Turning filtering on with no active filter shows every activity, as if filtering
                // were off.
                bool filtering = options.enableFiltering && options.activeFilters.Count > 0;
                // Match-all starts each activity at 1 and ANDs in each filter's result, while
                // match-any starts at 0 and ORs them. With filtering off, every activity starts at
                // 1.
                byte init = (byte)(options.mustMatchAllFilters ? 1 : 0);
                for (int i = 0; i < n; i++)
                    byteFilterMergeBuffer[i] = filtering ? init : (byte)1;
                if (filtering)
                {
                    foreach (var filter in options.activeFilters.OrderBy(f => f.Tag))
                    {
                        // For example, with two active filters, an activity that passes only one
                        // of them ends at 1 & 0 = 0 under match-all and at 0 | 1 = 1 under
                        // match-any.
                        var pass = applyFilter(filter, request.dataset, request.simPtr, state);
                        for (int i = 0; i < n; i++)
                            byteFilterMergeBuffer[i] = options.mustMatchAllFilters ? (byte)(byteFilterMergeBuffer[i] & pass[i]) : (byte)(byteFilterMergeBuffer[i] | pass[i]);
                    }
                }
                int count = 0;
                // Only activities that pass the filters and exist at this instant are kept. Their
                // ids are packed at the front of the sort buffer in ascending order.
                for (int i = 0; i < n; i++)
                    if (byteFilterMergeBuffer[i] != 0 && acts[i].Exists)
                        indexSortBuffer[count++] = i;
                // An ArraySegment is a view of the buffer, not a copy, so it shows the order
                // produced by the in-place sort below.
                var shown = new ArraySegment<int>(indexSortBuffer, 0, count);
                var field = options.sortField;
                Comparison<int> byField;
                if (field.Equals(ActivitySortField.ActivityId))
                {
                    // The codes are gathered for every activity, shown or not, so the comparison
                    // can index the buffer by activity id.
                    for (int i = 0; i < n; i++) stringSortBuffer[i] = activityCode(request.dataset, i);
                    byField = (a, b) => string.CompareOrdinal(stringSortBuffer[a], stringSortBuffer[b]);
                }
                else
                {
                    // The topological ordinal sorts by activity id itself. Any field other than
                    // ActivityId, TopoOrdinal and RemainingEarlyStart sorts by remaining early
                    // finish.
                    for (int i = 0; i < n; i++)
                        intSortBuffer[i] = field.Equals(ActivitySortField.TopoOrdinal) ? i
                            : field.Equals(ActivitySortField.RemainingEarlyStart) ? state.forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe[i]
                            : state.forwardPassOutput.actRemEarlyFinishes.rawArrayUnsafe[i];
                    byField = (a, b) => intSortBuffer[a].CompareTo(intSortBuffer[b]);
                }
                int sign = options.sortAscending ? 1 : -1;
                // Only the key comparison is reversed for descending order. Ties always go to the
                // lower activity id, so the order is stable between runs: for example, ids 7 and 3
                // with equal keys sort as 3 then 7 in both directions.
                Array.Sort(indexSortBuffer, 0, count, Comparer<int>.Create((a, b) => { int c = byField(a, b); return c != 0 ? sign * c : a.CompareTo(b); }));

                var encoding = new List<int>(count);
                // Without grouping the encoding is just the sorted activity ids.
                if (!options.groupByWbs)
                {
                    encoding.AddRange(shown);
                    return encoding;
                }
                // The sorted activities are split by WBS node, and each node's list keeps the
                // sorted order. Activities without a node fall under key -1, which no node has, so
                // they get no row under grouping.
                var actsByNode = new Dictionary<int, List<int>>();
                foreach (var act in shown)
                {
                    int node = activityWbsNode(request.dataset, act);
                    if (!actsByNode.TryGetValue(node, out var list))
                        actsByNode[node] = list = new List<int>();
                    list.Add(act);
                }
                var holdsShown = new Dictionary<int, bool>();
                // Works out, with memoisation, whether a node or any node below it holds a shown
                // activity; each node is worked out once per request.
                bool holds(UnifiedWbsNode node)
                {
                    if (!holdsShown.TryGetValue(node.id, out var h))
                    {
                        h = actsByNode.ContainsKey(node.id);
                        foreach (var child in node.children)
                            h |= holds(child);
                        holdsShown[node.id] = h;
                    }
                    return h;
                }
                depthFirstStack.Clear();
                var nodesById = wbsNodes(request.dataset);
                var roots = nodesById.Where(node => node.parent.IsNone).ToList();
                // The roots are pushed in reverse so that they pop in the order they have in the
                // node array; the children are pushed the same way further down.
                for (int r = roots.Count - 1; r >= 0; r--)
                    depthFirstStack.Push((roots[r].id, 0, 0));
                while (depthFirstStack.Count > 0)
                {
                    var (nodeId, _, _) = depthFirstStack.Pop();
                    var node = nodesById[nodeId];
                    // A node with no shown activity in its subtree is skipped along with its
                    // children, because none of them holds a shown activity either.
                    if (!holds(node)) continue;
                    // Each node is written as ~id and followed by its own activities, before any
                    // child node, which is the order buildUnificationTree and wbsRowActivities
                    // depend on.
                    encoding.Add(~nodeId);
                    if (actsByNode.TryGetValue(nodeId, out var nodeActs))
                        encoding.AddRange(nodeActs);
                    for (int c = node.children.Count - 1; c >= 0; c--)
                        depthFirstStack.Push((node.children[c].id, node.level + 1, 0));
                }
                return encoding;
            }
        }

        /// <summary>
        /// Applies the pending structure update (Msg UpdateGanttStructure): the tree of its rows, the
        /// rows drawn, and the repository's row source.
        /// </summary>
        public static GanttViewState updateGanttStructure(GanttControlController ganttControl, GanttDataRepository repository, GanttViewState viewState)
        {
            // Takes the update left by the processor; when the timer fires but the update was
            // already taken, nothing changes.
            var update = viewState.structureProcessor.TryTakePendingUpdate();
            if (update.IsNone)
                return viewState;
            var request = update.Value.request;
            var encoding = update.Value.encoding;
            // The activity count at the request's instant sizes the tree's per-activity arrays.
            int numActivities = scheduleAt(viewState.structureProcessor.inputsOutputsCache, request.dataset, request.simPtr).inputs.activities.rawArrayUnsafe.Length;
            var nodesById = wbsNodes(request.dataset);
            // without WBS grouping the tree is kept, so the collapsed WBS rows are found again once grouped
            var oldTree = viewState.wbsActivityUnificationTree;
            // Under grouping a new tree is built from the encoding, with each node's parent taken
            // from the unified WBS nodes.
            var tree = request.options.groupByWbs
                ? buildUnificationTree(encoding, numActivities, nodesById.Length, id => nodesById[id].parent.IsSome ? nodesById[id].parent.Value.id : -1)
                : oldTree;
            // The collapsed rows of the old tree are turned into WBS node ids so they can be found
            // again in the new tree. Nodes that have no row in the new tree are dropped.
            var collapsedNodes = viewState.collapsedWbsRowIds.Select(row => oldTree.rowDirectory.rawArrayUnsafe[row].WbsNodeId).ToList();
            viewState.collapsedWbsRowIds.Clear();
            viewState.collapsedWbsRowIds.AddRange(collapsedNodes.Where(node => node < tree.wbsRowLookup.rawArrayUnsafe.Length && tree.wbsRowLookup.rawArrayUnsafe[node] >= 0).Select(node => tree.wbsRowLookup.rawArrayUnsafe[node]));
            // The repository's fields are set before SetRows, because the control reads the
            // geometry of the new rows through them.
            repository.inputsOutputsCache = viewState.structureProcessor.inputsOutputsCache;
            repository.wbsUnificationTree = tree;
            repository.isUsingWbs = request.options.groupByWbs;
            repository.partitionedDataset = FSharpValueOption<PartitionedDataset>.NewValueSome(request.dataset);
            repository.simEventPtr = FSharpValueOption<SimulationPtr>.NewValueSome(request.simPtr);
            // The relationship tables map activity ids to rows with the same tree and grouping
            // flag as the Gantt.
            foreach (var manager in new[] { viewState.predsTableManager, viewState.succsTableManager })
            {
                manager.wbsUnificationTree = tree;
                manager.isUsingWbs = request.options.groupByWbs;
            }
            // The encoding is kept on the control so that collapse, expand, goToActivity and the
            // WBS details can read it later without a new request.
            ganttControl.SetRows(visibleRows(request.options.groupByWbs, encoding, tree, viewState.collapsedWbsRowIds));
            ganttControl.encoding = encoding;
            // the selection stays on its activity or WBS node, wherever its row went
            var wbsRows = tree.wbsRowLookup.rawArrayUnsafe;
            // A selected activity keeps its selection at its new row, and a selected WBS node
            // keeps it only under grouping and only if the node still has a row. Otherwise the
            // selection is cleared; selectedActivity and selectedWbsNode themselves are left as
            // they were.
            var selectedRow = viewState.selectedActivity.IsSome ? getRowIdFromActId(request.options.groupByWbs, tree, encoding, viewState.selectedActivity.Value)
                : viewState.selectedWbsNode.IsSome && request.options.groupByWbs && wbsRows[viewState.selectedWbsNode.Value] >= 0 ? FSharpValueOption<int>.NewValueSome(wbsRows[viewState.selectedWbsNode.Value])
                : FSharpValueOption<int>.ValueNone;
            ganttControl.SetSelectedRow(selectedRow);
            return copyViewState(viewState, tree: tree, selectedRow: selectedRow);
        }

        // ---------------- collapse / expand ----------------

        static void storeCollapsed(DatabaseMetadata database, Guid datasetId, GanttViewState viewState)
        {
            // The collapsed state is stored as WBS node ids, not row ids, because row numbers
            // change with every new encoding.
            var tree = viewState.wbsActivityUnificationTree;
            var ids = viewState.collapsedWbsRowIds.Select(row => tree.rowDirectory.rawArrayUnsafe[row].WbsNodeId);
            Database.tryWriteDatasetSetting(database, datasetId, GanttCollapsedWbsIdsSetting, string.Join(",", ids));
        }

        /// <summary>
        /// Redraws from the encoding kept on the control and from the current collapsed list,
        /// without computing the rows again.
        /// </summary>
        static void showRows(GanttControlController ganttControl, GanttViewState viewState) =>
            ganttControl.SetRows(visibleRows(viewState.filterGroupSortOptions.groupByWbs, ganttControl.encoding, viewState.wbsActivityUnificationTree, viewState.collapsedWbsRowIds));

        /// <summary>
        /// Collapses an expanded WBS row or expands a collapsed one.
        /// </summary>
        public static GanttViewState toggleWbsRowCollapsed(DatabaseMetadata database, Guid datasetId, GanttControlController ganttControl, int rowId, GanttViewState viewState)
        {
            // Remove returns false when the row was not collapsed, so a single call flips the row
            // either way.
            if (!viewState.collapsedWbsRowIds.Remove(rowId))
                viewState.collapsedWbsRowIds.Add(rowId);
            storeCollapsed(database, datasetId, viewState);
            showRows(ganttControl, viewState);
            // The collapsed list is the same object in every copy of the view state, so the change
            // already holds and no copy is needed.
            return viewState;
        }

        public static GanttViewState collapseAll(DatabaseMetadata database, Guid datasetId, GanttControlController ganttControl, GanttViewState viewState)
        {
            viewState.collapsedWbsRowIds.Clear();
            // Every WBS row is collapsed, so only the top-level WBS rows remain visible.
            viewState.collapsedWbsRowIds.AddRange(viewState.wbsActivityUnificationTree.wbsNodeStructure.Select(s => s.rowId));
            storeCollapsed(database, datasetId, viewState);
            showRows(ganttControl, viewState);
            return viewState;
        }

        public static GanttViewState expandAll(DatabaseMetadata database, Guid datasetId, GanttControlController ganttControl, GanttViewState viewState)
        {
            viewState.collapsedWbsRowIds.Clear();
            storeCollapsed(database, datasetId, viewState);
            showRows(ganttControl, viewState);
            return viewState;
        }

        // ---------------- selection and navigation ----------------

        /// <summary>
        /// Selects a row: an activity row fills the relationships tables and the activity details, a
        /// WBS row the WBS node details.
        /// </summary>
        public static GanttViewState selectRow(ScheduleInputsOutputsCache cache, PartitionedDataset partitioned, SimulationPtr simPtr, GanttViewState viewState, GanttControlController ganttControl, FSharpValueOption<int> rowId)
        {
            // A WBS row gives no activity id, and only then is the row's WBS node taken, so at
            // most one of the two is set.
            var grouped = viewState.filterGroupSortOptions.groupByWbs;
            var actId = rowId.IsSome ? getActIdFromRowId(grouped, viewState.wbsActivityUnificationTree, rowId.Value) : FSharpValueOption<int>.ValueNone;
            var wbsNode = rowId.IsSome && actId.IsNone ? FSharpValueOption<int>.NewValueSome(viewState.wbsActivityUnificationTree.rowDirectory.rawArrayUnsafe[rowId.Value].WbsNodeId) : FSharpValueOption<int>.ValueNone;
            ganttControl.SetSelectedRow(rowId);
            // The relationship tables are refilled only for an activity row; selecting a WBS row
            // or clearing the selection leaves their last content in place.
            if (actId.IsSome)
            {
                foreach (var manager in new[] { viewState.predsTableManager, viewState.succsTableManager })
                {
                    // The tables read the schedule at this instant through these fields when they
                    // give cell text, so the fields are set before the rows are.
                    manager.partitionedDataset = FSharpValueOption<PartitionedDataset>.NewValueSome(partitioned);
                    manager.inputsOutputsCache = cache;
                    manager.simEventPtr = FSharpValueOption<SimulationPtr>.NewValueSome(simPtr);
                    manager.SetRowsForSelectedActivity(actId.Value);
                    manager.UpdateGanttSlimControlRows();
                }
            }
            // Both details managers are always called; the one that gets ValueNone clears its
            // view.
            viewState.selectedActivityDetailsManager.SetSelection(cache, partitioned, simPtr, actId);
            viewState.selectedWbsNodeDetailsManager.SetSelection(cache, partitioned, simPtr, wbsNode, ganttControl.encoding, viewState.wbsActivityUnificationTree);
            // ValueNone passed here replaces the old value, whereas leaving an argument out would
            // keep it.
            return copyViewState(viewState, selectedRow: rowId, selectedActivity: actId, selectedWbsNode: wbsNode);
        }

        /// <summary>
        /// Moves within the rows currently drawn, so rows hidden under a collapsed WBS row are
        /// skipped over.
        /// </summary>
        static GanttViewState moveSelectedRow(int step, ScheduleInputsOutputsCache cache, PartitionedDataset partitioned, SimulationPtr simPtr, GanttViewState viewState, GanttControlController ganttControl, BarFocusBehavior focusBehavior)
        {
            var rows = ganttControl.Rows;
            // The index is -1 when nothing is selected or when the selected row is hidden; then
            // down starts at the first row and up at the last.
            int index = viewState.selectedRow.IsSome ? rows.IndexOf(viewState.selectedRow.Value) : -1;
            int next = index < 0 ? (step > 0 ? 0 : rows.Count - 1) : index + step;
            // Moving past either end does nothing: for example, with five rows and the last one
            // selected, down gives 5, which is out of range. An empty list fails this check for
            // both directions.
            if (next < 0 || next >= rows.Count || next == index)
                return viewState;
            var newState = selectRow(cache, partitioned, simPtr, viewState, ganttControl, FSharpValueOption<int>.NewValueSome(rows[next]));
            ganttControl.FocusOnBar(new BarFocusArgs(rows[next], focusBehavior));
            return newState;
        }

        /// <summary>
        /// Selects the next row drawn (WBS rows included); the same view state when there is none.
        /// </summary>
        public static GanttViewState moveSelectedRowDown(ScheduleInputsOutputsCache cache, PartitionedDataset partitioned, SimulationPtr simPtr, GanttViewState viewState, GanttControlController ganttControl, BarFocusBehavior focusBehavior) =>
            moveSelectedRow(1, cache, partitioned, simPtr, viewState, ganttControl, focusBehavior);

        /// <summary>
        /// Selects the previous row drawn, with the same rules as moveSelectedRowDown.
        /// </summary>
        public static GanttViewState moveSelectedRowUp(ScheduleInputsOutputsCache cache, PartitionedDataset partitioned, SimulationPtr simPtr, GanttViewState viewState, GanttControlController ganttControl, BarFocusBehavior focusBehavior) =>
            moveSelectedRow(-1, cache, partitioned, simPtr, viewState, ganttControl, focusBehavior);

        /// <summary>
        /// Goes to an activity (Msg GoToGanttActivity): expands the WBS rows above it, selects its row
        /// and focuses on its bar; the same view state when it is not shown.
        /// </summary>
        public static GanttViewState goToActivity(ScheduleInputsOutputsCache cache, PartitionedDataset partitioned, SimulationPtr simPtr, GanttViewState viewState, GanttControlController ganttControl, int actId, ActivityFocusBehavior focusBehavior)
        {
            var tree = viewState.wbsActivityUnificationTree;
            bool grouped = viewState.filterGroupSortOptions.groupByWbs;
            // The row is looked up in the encoding kept on the control, so an activity filtered
            // out at the last update is not found.
            var rowId = getRowIdFromActId(grouped, tree, ganttControl.encoding, actId);
            if (rowId.IsNone)
                return viewState;
            if (grouped)
            {
                var wbsParentRows = tree.wbsNodeStructure.ToDictionary(s => s.rowId, s => s.parentRowId);
                // Walks from the activity's row up through each ancestor WBS row until the top
                // (-1) and expands every one of them, so the row is drawn.
                for (int parent = parentRowOf(tree, wbsParentRows, rowId.Value); parent >= 0; parent = parentRowOf(tree, wbsParentRows, parent))
                    viewState.collapsedWbsRowIds.Remove(parent);
                // The rows must be drawn again before the selection, so that the control has the
                // row it is asked to select and focus.
                showRows(ganttControl, viewState);
            }
            var newState = selectRow(cache, partitioned, simPtr, viewState, ganttControl, rowId);
            ganttControl.FocusOnBar(new BarFocusArgs(rowId.Value, focusBehavior == ActivityFocusBehavior.ZoomToBar ? BarFocusBehavior.ZoomToBar : BarFocusBehavior.FocusOnBar));
            return newState;
        }

        /// <summary>
        /// After a reanalysis (new target, near-critical threshold, or its cancellation) or an opening:
        /// the rows are recomputed at once for the new dataset, the details follow it, and the current
        /// instant may move from the first period's start to the last one's finish.
        /// </summary>
        public static GanttViewState updateViewStateAfterReanalysis(GanttControlController ganttControl, PartitionedDataset partitioned, FSharpValueOption<TimelineEventPtr> timelineEvtPtr, GanttViewState viewState)
        {
            var periods = partitioned.timeline.periodRoots.rawArrayUnsafe;
            // The drawn time range runs from the first period's start to the last period's finish;
            // this needs at least one period.
            ganttControl.SetSessionParams(new GanttControlSessionParams(new CoordinateInterval(periods[0].startInstant, periods[^1].finishInstant)));
            // Without a timeline pointer, the first period's start is used as the instant.
            var simPtr = TimelineModule.convertToSimPtr(partitioned.timeline, timelineEvtPtr.IsSome ? timelineEvtPtr.Value : new TimelineEventPtr(periods[0].idx, periods[0].startInstant));
            // Submitted with updateImmediately true, so the rows of the new dataset appear without
            // the 150 ms pause.
            viewState.structureProcessor.SubmitRequest(new StructureRequest(true, partitioned, simPtr, viewState.filterGroupSortOptions));
            var cache = viewState.structureProcessor.inputsOutputsCache;
            viewState.scheduleDetailsManager.SetDataset(cache, partitioned, simPtr);
            // Re-selects the current row so the relationship tables and details read from the new
            // dataset.
            return selectRow(cache, partitioned, simPtr, viewState, ganttControl, viewState.selectedRow);
        }

        /// <summary>
        /// The activities shown under a WBS row: in its node and the nodes below it.
        /// </summary>
        static List<int> wbsRowActivities(PartitionedDataset partitioned, GanttWbsActivityUnificationTree tree, int rowId)
        {
            var nodes = wbsNodes(partitioned);
            var rows = tree.rowDirectory.rawArrayUnsafe;
            // The row's WBS level is the depth limit for the scan below.
            int level = nodes[rows[rowId].WbsNodeId].level;
            var acts = new List<int>();
            // Relies on the depth-first encoding: everything after a WBS row up to the next WBS
            // row at the same level or higher lies under it. This includes rows hidden by a
            // collapse. Example: for [~0, 5, ~1, 2, 9], row 0 gives [5, 2, 9] and row 2 gives [2,
            // 9].
            for (int r = rowId + 1; r < rows.Length && (rows[r].IsActivity || nodes[rows[r].WbsNodeId].level > level); r++)
                if (rows[r].IsActivity)
                    acts.Add(rows[r].ActivityId);
            return acts;
        }

        public partial class GanttDataRepository
        {
            /// <summary>
            /// The geometry of a row at the repository's instant: an activity's bar from its start
            /// (actual once started) to its finish (actual once finished, else early) with its links;
            /// a WBS row's bar over its activities' bars.
            /// </summary>
            public RowGeometry GetRowGeometry(int rowId)
            {
                // The repository must have been given a dataset and an instant (as
                // updateGanttStructure does) before any row's geometry is asked for.
                var partitioned = partitionedDataset.Value;
                var state = scheduleAt(inputsOutputsCache, partitioned, simEventPtr.Value);
                var acts = state.inputs.activities.rawArrayUnsafe;
                var forward = state.forwardPassOutput;
                var backward = state.backwardPassOutput;
                // int.MaxValue marks an actual date that has not happened yet, so the remaining
                // early date is used in its place.
                int start(int a) => acts[a].actualStart < int.MaxValue ? acts[a].actualStart : forward.actRemEarlyStarts.rawArrayUnsafe[a];
                int finish(int a) => acts[a].actualFinish < int.MaxValue ? acts[a].actualFinish : forward.actRemEarlyFinishes.rawArrayUnsafe[a];
                var geom = new RowGeometry { rowId = rowId };
                if (GetRowData(rowId) is GanttRowData.ActivityRow row)
                {
                    (geom.start, geom.finish) = (start(row.Item1), finish(row.Item1));
                    // The activity's links are filled in from the relationships' driving dates,
                    // driving flags and weak-criticality flags at this instant.
                    updateRowLinks(state.inputs, state.inputs.remLags, forward.relDrivingDates, forward.relDrivingDateIsActive, backward.relIsDriving,
                        backward.actStartIsWeaklyCritical, backward.actFinishIsWeaklyCritical, geom, row.Item1, acts[row.Item1]);
                    return geom;
                }
                var below = wbsRowActivities(partitioned, wbsUnificationTree, rowId);
                (geom.start, geom.finish) = below.Count == 0 ? (double.NaN, double.NaN) : (below.Min(start), below.Max(finish));
                return geom;
            }
        }

        // ---------------- relationships and details ----------------

        public partial class RelationshipsTableManager
        {
            /// <summary>
            /// Scratch collections kept across selections so that refilling the table reuses them.
            /// </summary>
            internal readonly List<UnifiedRel> relsSortBuf = new();
            internal readonly List<SuperListBoxItem> controllerRowsBuf = new();
            internal readonly HashSet<int> relatedActIdsWithRow = new();
            internal readonly List<int> ganttRowIds = new();
            internal readonly List<int> tableRowIds = new();
            internal FSharpValueOption<PartitionedDataset> partitionedDataset;
            /// <summary>
            /// The activity whose relationships are listed; GetCellText reads it for the row of the
            /// selected activity itself.
            /// </summary>
            internal FSharpValueOption<int> currentActId;
            internal GanttWbsActivityUnificationTree wbsUnificationTree;
            internal bool isUsingWbs;
            /// <summary>
            /// Chooses between predecessor and successor activity columns, and sets which side of
            /// each relationship the table lists.
            /// </summary>
            internal readonly bool isShowingPreds;
            internal readonly SuperGridBoxController controller;
            internal readonly GanttSlimController ganttSlimController;

            internal ScheduleInputsOutputsCache inputsOutputsCache;
            internal FSharpValueOption<SimulationPtr> simEventPtr;

            public RelationshipsTableManager(bool isShowingPreds, SuperGridBoxController controller, GanttSlimController ganttSlimController)
            {
                this.isShowingPreds = isShowingPreds;
                this.controller = controller;
                this.ganttSlimController = ganttSlimController;
                // The manager is the grid's data source, and the grid asks it for cell text.
                controller.DataSource = this;
                // the related activity's columns and the relationship's, one per cell text GetCellText gives
                Func<ActivityColumnKind, RelationshipsTableColumn> activity = isShowingPreds ? RelationshipsTableColumn.NewPredecessorActivity : RelationshipsTableColumn.NewSuccessorActivity;
                // Each column's id is its case tag times 16 plus its kind, and GetCellText decodes
                // it the same way. The order of kinds in GetCellText's switches must match these
                // kinds.
                controller.AddColumns(new[]
                {
                    new SuperGridBoxColumn(activity(ActivityColumnKind.Id).Id, "Activity ID", 0, 90d),
                    new SuperGridBoxColumn(activity(ActivityColumnKind.Name).Id, "Activity Name", 0, 200d),
                    new SuperGridBoxColumn(RelationshipsTableColumn.NewRelationship(RelationshipColumnKind.RelType).Id, "Type", 0, 45d),
                    new SuperGridBoxColumn(RelationshipsTableColumn.NewRelationship(RelationshipColumnKind.Lag).Id, "Lag (h)", 1, 55d),
                    new SuperGridBoxColumn(RelationshipsTableColumn.NewRelationship(RelationshipColumnKind.IsDriving).Id, "Driving", 0, 55d),
                    new SuperGridBoxColumn(activity(ActivityColumnKind.RemDuration).Id, "Rem. Duration (h)", 1, 80d),
                    new SuperGridBoxColumn(activity(ActivityColumnKind.RemEarlyStart).Id, "Early Start", 0, 110d),
                    new SuperGridBoxColumn(activity(ActivityColumnKind.RemEarlyFinish).Id, "Early Finish", 0, 110d),
                    new SuperGridBoxColumn(activity(ActivityColumnKind.RemLateStart).Id, "Late Start", 0, 110d),
                    new SuperGridBoxColumn(activity(ActivityColumnKind.RemLateFinish).Id, "Late Finish", 0, 110d),
                    new SuperGridBoxColumn(activity(ActivityColumnKind.TotalStartFloat).Id, "Start Float (h)", 1, 80d),
                    new SuperGridBoxColumn(activity(ActivityColumnKind.TotalFinishFloat).Id, "Finish Float (h)", 1, 80d),
                    new SuperGridBoxColumn(activity(ActivityColumnKind.TotalFloat).Id, "Total Float (h)", 1, 80d),
                    new SuperGridBoxColumn(activity(ActivityColumnKind.OnLongestPath).Id, "Longest Path", 0, 80d),
                });
            }

            /// <summary>
            /// The text of a cell at the current instant: a row is a relationship (its id, negated for
            /// a repeated link) or the selected activity (int.MinValue); a column is a
            /// RelationshipsTableColumn's Id.
            /// </summary>
            public string GetCellText(int rowId, int columnId)
            {
                var partitioned = partitionedDataset.Value;
                var state = scheduleAt(inputsOutputsCache, partitioned, simEventPtr.Value);
                // The selected-activity row is checked before Math.Abs is reached, because
                // Math.Abs throws on int.MinValue. A negated id, for a repeated link, still finds
                // its relationship.
                UnifiedRel? rel = rowId == int.MinValue ? null : partitioned.dataset.schedule.data.network.rels.rawArrayUnsafe[Math.Abs(rowId)];
                // Reverses Id: for example, column 35 has tag 2 (successor activity) and kind 3
                // (early start). The mask limits kinds to 0..15.
                int tag = columnId >> 4, kind = columnId & 15;
                // Minutes are shown as hours with at most two decimals, for example 90 gives
                // "1.5".
                string hours(int minutes) => (minutes / 60d).ToString("0.##");
                // int.MaxValue and int.MinValue stand for no date and are shown empty; any other
                // value is read as minutes after the dataset's base date.
                string date(int minutes) => minutes == int.MaxValue || minutes == int.MinValue ? "" : partitioned.dataset.baseDate.AddMinutes(minutes).ToString("dd-MMM-yy HH:mm");
                // Relationship columns are empty on the selected activity's own row, which has no
                // relationship.
                if (tag == 0)
                    return rel is not UnifiedRel r ? "" : kind switch
                    {
                        0 => r.relType switch { RelationshipType.FinishToStart => "FS", RelationshipType.StartToStart => "SS", RelationshipType.FinishToFinish => "FF", _ => "SF" },
                        1 => hours(state.inputs.lags.rawArrayUnsafe[r.id]),
                        _ => state.backwardPassOutput.relIsDriving.rawArrayUnsafe[r.id] ? "Yes" : "No"
                    };
                // A predecessor column shows the relationship's predecessor and a successor column
                // its successor. The selected activity's row shows the current activity in both.
                int actId = rel is UnifiedRel relationship ? (tag == 1 ? relationship.predId : relationship.succId) : currentActId.Value;
                var backward = state.backwardPassOutput;
                return kind switch
                {
                    0 => activityCode(partitioned, actId),
                    1 => activityName(partitioned, state, actId),
                    2 => hours(state.inputs.activities.rawArrayUnsafe[actId].remainingDuration),
                    3 => date(state.forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe[actId]),
                    4 => date(state.forwardPassOutput.actRemEarlyFinishes.rawArrayUnsafe[actId]),
                    5 => date(backward.actRemLateStarts.rawArrayUnsafe[actId].Instant),
                    6 => date(backward.actRemLateFinishes.rawArrayUnsafe[actId].Instant),
                    7 => hours(backward.actStartTotalFloats.rawArrayUnsafe[actId]),
                    8 => hours(backward.actFinishTotalFloats.rawArrayUnsafe[actId]),
                    9 => hours(Math.Min(backward.actStartTotalFloats.rawArrayUnsafe[actId], backward.actFinishTotalFloats.rawArrayUnsafe[actId])),
                    10 => backward.actStartIsWeaklyCritical.rawArrayUnsafe[actId] || backward.actFinishIsWeaklyCritical.rawArrayUnsafe[actId] ? "Yes" : "No",
                    _ => ""
                };
            }
        }

        public partial class SelectedActivityDetailsManager
        {
            public SelectedActivityDetailsManager(ScheduleInputsOutputsCache cache, SelectedActivityDetailsController controller)
            {
                inputsOutputsCache = cache;
                this.controller = controller;
            }

            /// <summary>
            /// Shows the activity at the instant, with the changes of its dates and float since the
            /// start of the instant's period (nothing when no activity is selected).
            /// </summary>
            public void SetSelection(ScheduleInputsOutputsCache cache, PartitionedDataset partitioned, SimulationPtr simPtr, FSharpValueOption<int> actId)
            {
                // The cache, dataset and pointer are stored first, even when nothing is selected,
                // so later reads use the current instant.
                inputsOutputsCache = cache;
                partitionedDataset = FSharpValueOption<PartitionedDataset>.NewValueSome(partitioned);
                simEventPtr = FSharpValueOption<SimulationPtr>.NewValueSome(simPtr);
                if (actId.IsNone)
                {
                    currentInfo = null;
                    currentTrends = null;
                    controller.Update(FSharpValueOption<SelectedActivityInfoValues>.ValueNone, FSharpValueOption<SelectedActivityInfoTrends>.ValueNone);
                    return;
                }
                int activityId = actId.Value;
                var now = scheduleAt(cache, partitioned, simPtr);
                // Event index -1 gives the state at the start of the pointer's period, which the
                // trends are measured from.
                var start = scheduleAt(cache, partitioned, new SimulationPtr(simPtr.periodIdx, -1));
                var act = now.inputs.activities.rawArrayUnsafe[activityId];
                // Total float is the smaller of the start float and the finish float, the same
                // rule the relationship tables use.
                int totalFloat(CachedScheduleInputsAndOutputs s) => Math.Min(s.backwardPassOutput.actStartTotalFloats.rawArrayUnsafe[activityId], s.backwardPassOutput.actFinishTotalFloats.rawArrayUnsafe[activityId]);
                // Only the number of relationships is shown, and it is counted in the inputs at
                // this instant.
                var preds = DrarotroHelpers.getActivityPredecessorRelationships(now.inputs, act).Length;
                var succs = DrarotroHelpers.getActivitySuccessorRelationships(now.inputs, act).Length;
                currentInfo = new SelectedActivityInfoValues(activityCode(partitioned, activityId), activityName(partitioned, now, activityId), wbsPath(partitioned, activityId), act.remainingDuration, act.actualStart, act.actualFinish,
                    now.forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe[activityId], now.forwardPassOutput.actRemEarlyFinishes.rawArrayUnsafe[activityId], totalFloat(now),
                    now.backwardPassOutput.actStartIsWeaklyCritical.rawArrayUnsafe[activityId] || now.backwardPassOutput.actFinishIsWeaklyCritical.rawArrayUnsafe[activityId], preds, succs);
                // Each trend is now minus the period start: for example, an early start of 600 now
                // against 480 at the period start gives +120 minutes.
                currentTrends = new SelectedActivityInfoTrends(now.forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe[activityId] - start.forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe[activityId],
                    now.forwardPassOutput.actRemEarlyFinishes.rawArrayUnsafe[activityId] - start.forwardPassOutput.actRemEarlyFinishes.rawArrayUnsafe[activityId], totalFloat(now) - totalFloat(start));
                controller.Update(FSharpValueOption<SelectedActivityInfoValues>.NewValueSome(currentInfo), FSharpValueOption<SelectedActivityInfoTrends>.NewValueSome(currentTrends));
            }
        }

        public partial class SelectedWbsNodeDetailsManager
        {
            public SelectedWbsNodeDetailsManager(ScheduleInputsOutputsCache cache, SelectedWbsNodeDetailsController controller)
            {
                inputsOutputsCache = cache;
                this.controller = controller;
            }

            /// <summary>
            /// Shows the WBS node with the activities shown under it: their number, earliest start,
            /// latest finish and how many are critical.
            /// </summary>
            public void SetSelection(ScheduleInputsOutputsCache cache, PartitionedDataset partitioned, SimulationPtr simPtr, FSharpValueOption<int> wbsNodeId, List<int> encoding, GanttWbsActivityUnificationTree tree)
            {
                // The dataset and the instant are stored before the check, as in the activity
                // details.
                inputsOutputsCache = cache;
                partitionedDataset = FSharpValueOption<PartitionedDataset>.NewValueSome(partitioned);
                simEventPtr = FSharpValueOption<SimulationPtr>.NewValueSome(simPtr);
                if (wbsNodeId.IsNone)
                {
                    currentInfo = null;
                    controller.Update(FSharpValueOption<SelectedWbsNodeInfoValues>.ValueNone, FSharpValueOption<Unit>.ValueNone);
                    return;
                }
                var now = scheduleAt(cache, partitioned, simPtr);
                var node = wbsNodes(partitioned)[wbsNodeId.Value];
                // The activities are found through the node's row in the tree, so they are the
                // ones shown under it (collapsed or not), including those of the nodes below.
                var acts = wbsRowActivities(partitioned, tree, tree.wbsRowLookup.rawArrayUnsafe[node.id]);
                // With no activities the extremes stay at int.MaxValue and int.MinValue.
                int earlyStart = acts.Count == 0 ? int.MaxValue : acts.Min(a => now.forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe[a]);
                int earlyFinish = acts.Count == 0 ? int.MinValue : acts.Max(a => now.forwardPassOutput.actRemEarlyFinishes.rawArrayUnsafe[a]);
                // An activity counts as critical when its smaller total float is zero or less.
                int critical = acts.Count(a => Math.Min(now.backwardPassOutput.actStartTotalFloats.rawArrayUnsafe[a], now.backwardPassOutput.actFinishTotalFloats.rawArrayUnsafe[a]) <= 0);
                currentInfo = new SelectedWbsNodeInfoValues(node.shortCode, wbsNodeName(partitioned, node), acts.Count, earlyStart, earlyFinish, critical);
                controller.Update(FSharpValueOption<SelectedWbsNodeInfoValues>.NewValueSome(currentInfo), FSharpValueOption<Unit>.ValueNone);
            }
        }

        public partial class ScheduleDetailsManager
        {
            public ScheduleDetailsManager(ScheduleInputsOutputsCache cache, ScheduleDetailsController controller)
            {
                inputsOutputsCache = cache;
                this.controller = controller;
            }

            /// <summary>
            /// Shows the schedule at the instant, with the change of its finish and of the number of
            /// complete activities since the start of the instant's period.
            /// </summary>
            public void SetDataset(ScheduleInputsOutputsCache cache, PartitionedDataset partitioned, SimulationPtr simPtr)
            {
                inputsOutputsCache = cache;
                partitionedDataset = FSharpValueOption<PartitionedDataset>.NewValueSome(partitioned);
                simEventPtr = FSharpValueOption<SimulationPtr>.NewValueSome(simPtr);
                var now = scheduleAt(cache, partitioned, simPtr);
                var start = scheduleAt(cache, partitioned, new SimulationPtr(simPtr.periodIdx, -1));
                // The counts include only activities that exist and are computable at the instant.
                int count(CachedScheduleInputsAndOutputs s, Func<ActivityInputs, bool> pred) => s.inputs.activities.rawArrayUnsafe.Count(a => a.Exists && a.isComputableActivity && pred(a));
                int complete(CachedScheduleInputsAndOutputs s) => count(s, a => a.isFinished);
                // Critical activities are counted over every computable activity, with the same
                // float rule as the WBS details.
                int critical = Enumerable.Range(0, now.inputs.activities.rawArrayUnsafe.Length).Count(i => now.inputs.activities.rawArrayUnsafe[i].isComputableActivity
                    && Math.Min(now.backwardPassOutput.actStartTotalFloats.rawArrayUnsafe[i], now.backwardPassOutput.actFinishTotalFloats.rawArrayUnsafe[i]) <= 0);
                currentInfo = new ScheduleInfoValues(now.inputs.dataDate, now.forwardPassOutput.projectFinish, count(now, _ => true), count(now, a => !a.isStarted), count(now, a => a.isStarted && !a.isFinished), complete(now), critical);
                // The trends are the project finish now minus the finish at the period start, in
                // minutes, and the completed count now minus the count then.
                currentTrends = new ScheduleInfoTrends(now.forwardPassOutput.projectFinish - start.forwardPassOutput.projectFinish, complete(now) - complete(start));
                controller.Update(FSharpValueOption<ScheduleInfoValues>.NewValueSome(currentInfo), FSharpValueOption<ScheduleInfoTrends>.NewValueSome(currentTrends));
            }
        }

        // ---------------- unions, sets and the export view model ----------------

        public partial class ReadOnlyHashSet<T>
        {
            public ReadOnlyHashSet(HashSet<T> inner)
            {
                // The given set is stored as it is, so a later change to it shows through this
                // wrapper.
                this.inner = inner;
            }
        }

        public abstract partial class RelationshipsTableColumn
        {
            public bool IsSuccessorActivity => this is SuccessorActivity;
            /// <summary>
            /// The case order sets the tag: Relationship 0, PredecessorActivity 1,
            /// SuccessorActivity 2. Id and GetCellText both depend on this.
            /// </summary>
            public int Tag => this is Relationship ? 0 : this is PredecessorActivity ? 1 : 2;
            /// <summary>
            /// The column's id in its grid: its case and its kind.
            /// </summary>
            public int Id => Tag * 16 + itemTag;
            /// <summary>
            /// The kind of a column is the tag of its inner value, which GetCellText decodes as the
            /// low four bits of Id.
            /// </summary>
            int itemTag => this switch { Relationship r => r.Item.Tag, PredecessorActivity p => p.Item.Tag, SuccessorActivity s => s.Item.Tag, _ => 0 };

            public sealed class Relationship : RelationshipsTableColumn
            {
                internal Relationship(RelationshipColumnKind item) => Item = item;
                public RelationshipColumnKind Item { get; }
            }

            public sealed class PredecessorActivity : RelationshipsTableColumn
            {
                internal PredecessorActivity(ActivityColumnKind item) => Item = item;
                public ActivityColumnKind Item { get; }
            }

            public sealed class SuccessorActivity : RelationshipsTableColumn
            {
                internal SuccessorActivity(ActivityColumnKind item) => Item = item;
                public ActivityColumnKind Item { get; }
            }

            /// <summary>
            /// Columns are ordered first by case and then by kind, which is the same as ordering by
            /// Id.
            /// </summary>
            public int CompareTo(RelationshipsTableColumn obj) => obj is null ? 1 : Tag != obj.Tag ? Tag - obj.Tag : itemTag - obj.itemTag;
            public int CompareTo(object obj) => CompareTo((RelationshipsTableColumn)obj);
            /// <summary>
            /// The comparer argument is ignored, as it is in the comparer-taking Equals and
            /// GetHashCode below.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) => CompareTo((RelationshipsTableColumn)obj);
            /// <summary>
            /// Two columns are equal exactly when their Ids are equal, and the hash is the Id, so
            /// equal columns hash alike.
            /// </summary>
            public bool Equals(RelationshipsTableColumn obj) => obj is not null && Tag == obj.Tag && itemTag == obj.itemTag;
            public override bool Equals(object obj) => obj is RelationshipsTableColumn other && Equals(other);
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
            public override int GetHashCode() => Id;
            public int GetHashCode(IEqualityComparer comp) => GetHashCode();
        }

        public partial class ExportVM
        {
            public ExportVM()
            {
                // Each view model creates its own browse command, bound to this instance.
                BrowseCommand = new BrowseExportPathCommand(this);
            }
        }

        /// <summary>
        /// Picks the export folder with the system's folder dialog.
        /// </summary>
        public partial class BrowseExportPathCommand
        {
            public BrowseExportPathCommand(ExportVM vm)
            {
                this.vm = vm;
                // Handlers added to CanExecuteChanged are kept in this F# event.
                canExecuteChanged = new Microsoft.FSharp.Control.FSharpEvent<EventHandler, EventArgs>();
            }

            public event EventHandler CanExecuteChanged
            {
                add => canExecuteChanged.Publish.AddHandler(value);
                remove => canExecuteChanged.Publish.RemoveHandler(value);
            }

            /// <summary>
            /// Browsing is disabled while an export runs, so the folder cannot change during one.
            /// </summary>
            public bool CanExecute(object parameter) => !vm.IsExporting;

            public void Execute(object parameter)
            {
                // The dialog opens at the last folder when one is set.
                var dialog = new Microsoft.Win32.OpenFolderDialog { InitialDirectory = vm.ExportDirectory ?? "" };
                // ShowDialog returns a nullable bool, and only an explicit true (a confirmed
                // choice) changes the folder.
                if (dialog.ShowDialog() == true)
                    vm.ExportDirectory = dialog.FolderName;
            }
        }

        // ---------------- XER export of each period ----------------

        /// <summary>
        /// The files an export of a period writes, with the point of the simulation each shows: its
        /// start, and its half step (the state before the finish snapshot's revisions).
        /// </summary>
        static List<(SimulationPtr, string)> exportFiles(PartitionedDataset partitioned, int p, bool exportStartOfPeriod, bool exportHalfStep, DateTime baseDate)
        {
            // Periods are numbered from 1 in the file names, so period index 0 writes files
            // numbered 1.
            var sim = partitioned.simulation.periodSimulations.rawArrayUnsafe[p];
            var files = new List<(SimulationPtr, string)>();
            if (exportStartOfPeriod)
                files.Add((new SimulationPtr(p, -1), getStartOfPeriodExportFileName(p + 1, baseDate.AddMinutes(sim.diff.before.dataDate))));
            if (exportHalfStep)
                files.Add((new SimulationPtr(p, sim.events.rawArrayUnsafe.Length - 2), getHalfStepFileName(p + 1, baseDate.AddMinutes(sim.diff.after.dataDate))));
            return files;
        }

        /// <summary>
        /// Deletes the files of the folder that an export of the dataset (of the chosen kinds) writes.
        /// </summary>
        internal static void deleteExportFiles(PartitionedDataset partitioned, bool exportStartOfPeriod, bool exportHalfStep, string directory, DateTime baseDate)
        {
            if (!Directory.Exists(directory))
                return;
            // The names are rebuilt from the same exportFiles as the export, so only the files
            // that an export with these choices would write are deleted; other files in the folder
            // stay.
            var names = Enumerable.Range(0, partitioned.simulation.periodSimulations.rawArrayUnsafe.Length)
                .SelectMany(p => exportFiles(partitioned, p, exportStartOfPeriod, exportHalfStep, baseDate)).Select(file => file.Item2).ToHashSet();
            foreach (var path in Directory.GetFiles(directory))
                if (names.Contains(Path.GetFileName(path)))
                    File.Delete(path);
        }

        /// <summary>
        /// Writes, for each period, the schedule at its start and at its half step (the start
        /// snapshot progressed to the next data date, before that snapshot's revisions) as copies of
        /// the start snapshot's XER file with the simulated actuals and remaining durations there;
        /// once all are written, stores the directory and the kinds chosen.
        /// </summary>
        internal static FSharpValueOption<ExportError> exportWithOutput(CancellationToken token, FSharpFunc<int, Unit> reportProgressPercent, DatabaseMetadata database, Guid datasetId, PartitionedDataset partitioned, ScheduleInputsOutputsCache inputsOutputsCache, bool exportStartOfPeriod, bool exportHalfStep, string directory, DateTime baseDate)
        {
            var periods = partitioned.simulation.periodSimulations.rawArrayUnsafe;
            // Cancellation is checked between periods; a period that has started is finished
            // (unless the export call itself stops on the token).
            for (int p = 0; p < periods.Length && !token.IsCancellationRequested; p++)
            {
                var snapshot = periods[p].diff.before;
                // Maps the task id of each existing activity in the period's starting snapshot to
                // its index, which the XER writer uses to carry the simulated values over.
                var modifiedActs = new Dictionary<int, int>();
                for (int i = 0; i < snapshot.activityExists.Length; i++)
                    if (snapshot.activityExists[i])
                        modifiedActs[snapshot.schedule.Activities.rawArrayUnsafe[i].TaskId] = i;
                foreach (var (ptr, fileName) in exportFiles(partitioned, p, exportStartOfPeriod, exportHalfStep, baseDate))
                {
                    var state = scheduleAt(inputsOutputsCache, partitioned, ptr);
                    // Every file of a period starts from the starting snapshot's project, and only
                    // the activities and inputs at the file's point change.
                    var exportResult = XerOutput.exportModifiedSchedule(token, snapshot.schedule.Project, Array.Empty<int>(), modifiedActs, baseDate, state.inputs, Path.Combine(directory, fileName));
                    // The first failure stops the export at once; files already written stay, and
                    // the settings are not stored.
                    if (exportResult.IsError)
                        return FSharpValueOption<ExportError>.NewValueSome(ExportError.NewScheduleExportFailed(exportResult.ErrorValue));
                }
                // Progress counts finished periods: for example, with 3 periods it reports 33, 66
                // and 100.
                reportProgressPercent.Invoke((p + 1) * 100 / periods.Length);
            }
            // The folder and the chosen kinds are stored only when every period was written, so a
            // cancelled export leaves the last successful one's settings. A cancelled export still
            // returns ValueNone, like a successful one.
            if (!token.IsCancellationRequested)
            {
                Database.tryWriteDatasetSetting(database, datasetId, GanttLastSuccessfulExportDirectory, directory);
                Database.tryWriteDatasetSetting(database, datasetId, GanttLastExportContainedPeriodStart, lower(exportStartOfPeriod));
                Database.tryWriteDatasetSetting(database, datasetId, GanttLastExportContainedHalfStep, lower(exportHalfStep));
            }
            return FSharpValueOption<ExportError>.ValueNone;
        }
    }
}
