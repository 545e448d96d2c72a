/*
 * The Gantt over the demo dataset (data/snapshots, analysed as AnalysisTests does, near-critical
 * up to 40 hours) at 01-16 12:00 in period 2: the state after the last event finished by then, the
 * point SimulationPtr(1, 1), replayed to 01-16 08:00. There Start and Design are done, Build
 * (started 01-11, 56 h left) and Procure (started 01-15, 16 h left) run, Test and Finish wait;
 * total floats: Start 88 h, Design 24 h, Procure 40 h, the rest 0. Ids 0..5: A1000 Start, A1010 Design, A1020 Build, A1030 Procure, A1040 Test, A1050
 * Finish. WBS: DEMO > CON (Build, Procure) > T (Test, Finish), DEMO > ENG (Start, Design).
 */
using Controls;
using Da.Shared;
using Da.Views;
using Drarotro;
using Drarotro.Scheduling;
using Microsoft.FSharp.Core;
using Types;
using Xunit;
using static Da.DelayCalculation;
using static Da.Gantt;

namespace Da.Tests;

/// <summary>
/// Each test builds its own Screen, so settings written to one temporary database never leak into
/// another test.
/// </summary>
public class GanttTests
{
    /// <summary>
    /// Stands for "nothing selected" in the selection assertions.
    /// </summary>
    static readonly FSharpValueOption<int> none = FSharpValueOption<int>.ValueNone;

    static FSharpValueOption<int> Some(int value) => FSharpValueOption<int>.NewValueSome(value);

    /// <summary>The Gantt screen of an opened dataset, its controllers and the structure updates the processor hands on.</summary>
    sealed class Screen
    {
        internal readonly DatabaseMetadata database;
        internal readonly Guid datasetId;
        internal readonly PartitionedDataset partitioned;
        internal readonly ScheduleInputsOutputsCache cache;
        internal readonly GanttControlController control = new();
        internal readonly GanttDataRepository repository = new();
        internal readonly SuperGridBoxController predsGrid = new(), succsGrid = new();
        internal readonly GanttSlimController predsSlim = new(), succsSlim = new();
        internal readonly SelectedActivityDetailsController activityDetails = new();
        internal readonly SelectedWbsNodeDetailsController wbsNodeDetails = new();
        /// <summary>
        /// Released by the callback passed to initViewState whenever the structure processor hands
        /// on a result; every submitted request has to be matched by exactly one wait, or later
        /// Apply calls pick up stale releases.
        /// </summary>
        readonly SemaphoreSlim updated = new(0);
        internal readonly TimelineEventPtr instant;
        /// <summary>
        /// The current view state; each operation returns a new one, which replaces it here.
        /// </summary>
        internal GanttViewState state;

        /// <summary>The demo dataset at 01-16 12:00; or the snapshots named at their first period's start.</summary>
        internal Screen(DatabaseMetadata database = null, Guid datasetId = default, params string[] snapshots)
        {
            // A fresh temporary database unless one is given; passing an existing database and
            // dataset id lets a second Screen read back the first one's stored choices.
            this.database = database ?? new DatabaseMetadata(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));
            this.datasetId = datasetId == default ? Guid.NewGuid() : datasetId;
            (partitioned, cache) = AnalysisTests.Analyse(2400, snapshots);
            var first = partitioned.timeline.periodRoots.rawArrayUnsafe[0];
            // With snapshots named, the instant is the start of the first period; otherwise it is
            // 01-16 12:00 inside the second period.
            instant = snapshots.Length > 0 ? new TimelineEventPtr(first.idx, first.startInstant)
                : new TimelineEventPtr(partitioned.timeline.periodRoots.rawArrayUnsafe[1].idx, Calendars.dateTimeToMin(partitioned.dataset.baseDate, new DateTime(2024, 1, 16, 12, 0, 0)));
            // The callback only releases the semaphore and returns null for the F# unit; the
            // actual structure is applied later in Apply, on the test thread.
            state = initViewState(this.database, this.datasetId, cache, FSharpFunc<Unit, Unit>.FromConverter(_ => { updated.Release(); return null; }),
                predsGrid, predsSlim, succsGrid, succsSlim, activityDetails, wbsNodeDetails, new ScheduleDetailsController(), null, null);
            // The first structure goes through the same wait as every later one.
            Apply(updateViewStateAfterReanalysis(control, partitioned, FSharpValueOption<TimelineEventPtr>.NewValueSome(instant), state));
        }

        internal int Min(int day, int hour) => Calendars.dateTimeToMin(partitioned.dataset.baseDate, new DateTime(2024, 1, day, hour, 0, 0));

        /// <summary>
        /// Recomputed on each use from the fixed instant; for the demo it is the pointer named in
        /// the file's header.
        /// </summary>
        internal Simulation.SimulationPtr simPtr => TimelineModule.convertToSimPtr(partitioned.timeline, instant);

        /// <summary>Applies the structure update of a state whose request was submitted, once the processor hands it on; the rows drawn.</summary>
        internal string[] Apply(GanttViewState submitted)
        {
            // Fails the test if no result arrives within 10 seconds, rather than applying a state
            // whose request was never served.
            Assert.True(updated.Wait(10000));
            state = updateGanttStructure(control, repository, submitted);
            return Rows();
        }

        internal bool Dispatched(int milliseconds) => updated.Wait(milliseconds);

        /// <summary>
        /// Activity rows show their code and WBS rows their short code; any other kind of row shows
        /// null.
        /// </summary>
        internal string[] Rows() => control.Rows.Select(row => repository.GetRowData(row) switch
        {
            GanttRowData.ActivityRow act => partitioned.dataset.schedule.data.network.activityCodes.rawArrayUnsafe[act.Item1],
            GanttRowData.WbsRow wbs => partitioned.dataset.schedule.data.wbsNodes.rawArrayUnsafe[wbs.Item].shortCode,
            _ => null
        }).ToArray();

        /// <summary>
        /// Two requests, each awaited in turn: the field is set first, then the direction.
        /// </summary>
        internal string[] Sorted(ActivitySortField field, bool ascending)
        {
            Apply(setSortField(database, datasetId, partitioned, instant, field, state));
            return Apply(setSortFieldIsAscending(database, datasetId, partitioned, instant, ascending, state));
        }

        /// <summary>
        /// Selection takes effect synchronously and submits no structure request, so there is
        /// nothing to wait for.
        /// </summary>
        internal void Select(int actId) =>
            state = goToActivity(cache, partitioned, simPtr, state, control, actId, ActivityFocusBehavior.ZoomToBar);

        /// <summary>
        /// Moves the selection one visible row, focusing the bar.
        /// </summary>
        internal void Move(bool down) =>
            state = down ? moveSelectedRowDown(cache, partitioned, simPtr, state, control, BarFocusBehavior.FocusOnBar)
                : moveSelectedRowUp(cache, partitioned, simPtr, state, control, BarFocusBehavior.FocusOnBar);
    }

    [Fact]
    public void RowsAreSortedByEachFieldBothWaysTiesByActivity()
    {
        var screen = new Screen();
        // Ungrouped, so that the rows are only activities and the sort order can be read directly.
        screen.Apply(setIsGroupedByWbs(screen.database, screen.datasetId, screen.partitioned, screen.instant, false, screen.state));

        // Descending by activity id reverses the code order.
        Assert.Equal(new[] { "A1050", "A1040", "A1030", "A1020", "A1010", "A1000" }, screen.Sorted(ActivitySortField.ActivityId, false));
        Assert.Equal(new[] { "A1000", "A1010", "A1020", "A1030", "A1040", "A1050" }, screen.Sorted(ActivitySortField.ActivityId, true));
        Assert.Equal(new[] { "A1000", "A1010", "A1020", "A1030", "A1040", "A1050" }, screen.Sorted(ActivitySortField.TopoOrdinal, true));
        Assert.Equal(new[] { "A1050", "A1040", "A1030", "A1020", "A1010", "A1000" }, screen.Sorted(ActivitySortField.TopoOrdinal, false));
        // Build and Procure both start 01-16 08:00, Test and Finish both finish 01-31 16:00
        Assert.Equal(new[] { "A1050", "A1040", "A1020", "A1030", "A1010", "A1000" }, screen.Sorted(ActivitySortField.RemainingEarlyStart, false));
        Assert.Equal(new[] { "A1000", "A1010", "A1020", "A1030", "A1040", "A1050" }, screen.Sorted(ActivitySortField.RemainingEarlyStart, true));
        // Procure's 16 hours from 01-16 08:00 end 01-17 16:00, before Build's 56 hours end 01-24
        // 16:00.
        Assert.Equal(new[] { "A1000", "A1010", "A1030", "A1020", "A1040", "A1050" }, screen.Sorted(ActivitySortField.RemainingEarlyFinish, true));
        // Test and Finish tie at 01-31 16:00 and stay in activity order even when descending, as
        // Build and Procure do on their start.
        Assert.Equal(new[] { "A1040", "A1050", "A1020", "A1030", "A1010", "A1000" }, screen.Sorted(ActivitySortField.RemainingEarlyFinish, false));
    }

    [Fact]
    public void GroupedByWbsEachNodeHeadsItsActivitiesThenItsChildNodesAndCollapsesThem()
    {
        var screen = new Screen();

        // Within each WBS node its activities come first, then its child nodes: T and its
        // activities follow Build and Procure under CON.
        Assert.Equal(new[] { "DEMO", "CON", "A1020", "A1030", "T", "A1040", "A1050", "ENG", "A1000", "A1010" }, screen.Rows());
        var tree = screen.state.wbsActivityUnificationTree;
        // Each WBS row is paired with its parent's row: DEMO at row 0 is the root (-1), CON at row
        // 1 and ENG at row 7 sit under it, and T at row 4 sits under CON.
        Assert.Equal(new[] { (0, -1), (1, 0), (4, 1), (7, 0) }, tree.wbsNodeStructure.Select(node => (node.rowId, node.parentRowId)));
        // Row 5 is Test (id 4); row 4 is T itself and maps to no activity.
        Assert.Equal(Some(4), getActIdFromRowId(true, tree, 5));
        Assert.Equal(none, getActIdFromRowId(true, tree, 4));

        // Collapsing CON at row 1 hides its activities and the whole of T beneath it.
        screen.state = toggleWbsRowCollapsed(screen.database, screen.datasetId, screen.control, 1, screen.state);
        Assert.Equal(new[] { "DEMO", "CON", "ENG", "A1000", "A1010" }, screen.Rows());
        // stored by node: a regrouping, and opening the dataset again, find the row again
        screen.Apply(setSortFieldIsAscending(screen.database, screen.datasetId, screen.partitioned, screen.instant, false, screen.state));
        Assert.Equal(new[] { "DEMO", "CON", "ENG", "A1010", "A1000" }, screen.Rows());
        // A new Screen on the same database and dataset id reads back both the collapse and the
        // sort direction.
        Assert.Equal(new[] { "DEMO", "CON", "ENG", "A1010", "A1000" }, new Screen(screen.database, screen.datasetId).Rows());

        screen.state = expandAll(screen.database, screen.datasetId, screen.control, screen.state);
        // All ten rows show once everything is expanded.
        Assert.Equal(10, screen.control.Rows.Count);
        screen.state = collapseAll(screen.database, screen.datasetId, screen.control, screen.state);
        // Collapsing everything leaves only the root.
        Assert.Equal(new[] { "DEMO" }, screen.Rows());
    }

    [Fact]
    public void AnActivityInTheProjectNodeIsShownUnderIt()
    {
        // plant-2 and plant-3: B300, a finish milestone in the project node PLT; B220 only in plant-3
        var screen = new Screen(null, default, "plant-2", "plant-3");

        Assert.Equal(new[] { "PLT", "B300", "CIV", "B100", "FND", "B110", "B120", "MEC", "B200", "B210" }, screen.Rows());
        screen.Select(Array.IndexOf(screen.partitioned.dataset.schedule.data.network.activityCodes.rawArrayUnsafe, "B300"));
        Assert.Equal(Some(1), screen.state.selectedRow);
    }

    [Fact]
    public void EachBuiltInFilterKeepsItsActivitiesAndFiltersMatchAllOrAny()
    {
        var screen = new Screen();
        // Ungrouped, with filtering switched on; each built-in filter is then tried alone.
        screen.Apply(setIsGroupedByWbs(screen.database, screen.datasetId, screen.partitioned, screen.instant, false, screen.state));
        screen.Apply(setIsFilteringEnabled(screen.database, screen.datasetId, screen.partitioned, screen.instant, true, screen.state));
        string[] Filtered(BuiltInActivityFilter filter, bool isActive) =>
            screen.Apply(setFilterIsActive(screen.database, screen.datasetId, screen.partitioned, screen.instant, filter, isActive, screen.state));
        // Turns the filter on, keeps the rows, then turns it off again, so that the next check
        // starts with no filter active.
        string[] Only(BuiltInActivityFilter filter)
        {
            var rows = Filtered(filter, true);
            // Its result is not needed, but it still goes through Apply so that the semaphore
            // stays matched one to one.
            Filtered(filter, false);
            return rows;
        }

        Assert.Equal(new[] { "A1020", "A1040", "A1050" }, Only(BuiltInActivityFilter.DrivingPath));
        Assert.Equal(new[] { "A1020", "A1040", "A1050" }, Only(BuiltInActivityFilter.DrivingPathFromPeriod));
        // Counted over all periods, Design joins the path, since it drove period 1.
        Assert.Equal(new[] { "A1010", "A1020", "A1040", "A1050" }, Only(BuiltInActivityFilter.DrivingPathFromAllPeriods));
        Assert.Equal(new[] { "A1020", "A1040", "A1050" }, Only(BuiltInActivityFilter.Critical));
        // Design's 24 hours and Procure's 40 hours of float are both within the 40-hour threshold;
        // Start's 88 hours are not.
        Assert.Equal(new[] { "A1010", "A1030" }, Only(BuiltInActivityFilter.NearCritical));
        Assert.Equal(new[] { "A1000" }, Only(BuiltInActivityFilter.NonCritical));
        Assert.Equal(new[] { "A1040", "A1050" }, Only(BuiltInActivityFilter.Unstarted));
        Assert.Equal(new[] { "A1020", "A1030" }, Only(BuiltInActivityFilter.InProgress));
        Assert.Equal(new[] { "A1000", "A1010" }, Only(BuiltInActivityFilter.Complete));

        Filtered(BuiltInActivityFilter.Critical, true);
        // With Critical and InProgress both active, rows matching either one are kept.
        Assert.Equal(new[] { "A1020", "A1030", "A1040", "A1050" }, Filtered(BuiltInActivityFilter.InProgress, true));
        // Requiring every active filter leaves only Build, which is both critical and in progress.
        Assert.Equal(new[] { "A1020" }, screen.Apply(setMustMatchAllFilters(screen.database, screen.datasetId, screen.partitioned, screen.instant, true, screen.state)));
        // Switching filtering off shows all six activities, although filters are still marked
        // active.
        Assert.Equal(6, screen.Apply(setIsFilteringEnabled(screen.database, screen.datasetId, screen.partitioned, screen.instant, false, screen.state)).Length);
    }

    [Fact]
    public void ARequestThatFailsLeavesTheStructureProcessorServingTheNextOne()
    {
        var screen = new Screen();
        // a request for a period the dataset does not have
        screen.state.structureProcessor.SubmitRequest(new StructureRequest(true, screen.partitioned, new Simulation.SimulationPtr(9, -1), screen.state.filterGroupSortOptions));
        // No result is handed on within half a second.
        Assert.False(screen.Dispatched(500));

        // A reanalysis with the same cache and the same threshold gives the processor a new
        // dataset.
        var reanalysed = ((Types.Cancellable<PartitionedDataset>.Complete)resimulationPipeline(CancellationToken.None, new Progress<CalculationProgress>(), null, screen.cache,
            Engine.BackwardPassTarget.ProjectFinish, 2400, new SchedulingOptions(false, false), (object)null, screen.partitioned.dataset)).Item;
        // The next request is served normally: the ten grouped rows come back.
        Assert.Equal(10, screen.Apply(updateViewStateAfterReanalysis(screen.control, reanalysed, FSharpValueOption<TimelineEventPtr>.NewValueSome(screen.instant), screen.state)).Length);
    }

    [Fact]
    public void ChoicesAreStoredAndReadBackPerDataset()
    {
        var screen = new Screen();
        screen.Apply(setSortField(screen.database, screen.datasetId, screen.partitioned, screen.instant, ActivitySortField.RemainingEarlyFinish, screen.state));
        screen.Apply(setFilterIsActive(screen.database, screen.datasetId, screen.partitioned, screen.instant, BuiltInActivityFilter.NearCritical, true, screen.state));
        screen.state = setShowExceptionLines(screen.database, screen.datasetId, true, screen.state);

        // The view settings are read straight back from the database for this dataset.
        var (options, showDelayAnnotations, showExceptionLines, _) = readViewSettings(screen.database, screen.datasetId);
        Assert.Equal(screen.state.filterGroupSortOptions, options);
        Assert.Equal(ActivitySortField.RemainingEarlyFinish, options.sortField);
        // Delay annotations read back as shown, though this test never set them.
        Assert.Equal((true, true), (showDelayAnnotations, showExceptionLines));
        // A dataset id with nothing stored falls back to sorting by activity id.
        Assert.Equal(ActivitySortField.ActivityId, readViewSettings(screen.database, Guid.NewGuid()).options.sortField);
    }

    [Fact]
    public void MovingTheSelectionStopsOnWbsRowsAndSkipsCollapsedOnes()
    {
        var screen = new Screen();
        // The bounds run from the first snapshot's data date to the last one's.
        Assert.Equal(new CoordinateInterval(screen.Min(8, 8), screen.Min(22, 8)), screen.control.SessionParams.Value.currentInstantBounds);
        // Procure (id 3) sits on row 3 of the grouped view.
        screen.Select(3);
        Assert.Equal((Some(3), Some(3)), (screen.state.selectedRow, screen.state.selectedActivity));

        screen.Move(down: true);
        // Down from Procure lands on T's WBS row: no activity is selected, but WBS node 2 is.
        Assert.Equal((Some(4), none, Some(2)), (screen.state.selectedRow, screen.state.selectedActivity, screen.state.selectedWbsNode));
        // T's details include its earliest start, 01-25 08:00, and its latest finish, 01-31 16:00.
        Assert.Equal(new SelectedWbsNodeInfoValues("T", "Testing", 2, screen.Min(25, 8), screen.Min(31, 16), 2), screen.wbsNodeDetails.Values.Value);
        screen.Move(down: true);
        // Down again reaches Test (row 5, id 4).
        Assert.Equal((Some(5), Some(4)), (screen.state.selectedRow, screen.state.selectedActivity));
        screen.Move(down: false);
        screen.Move(down: false);
        // Two steps up pass back through T to Procure.
        Assert.Equal((Some(3), Some(3)), (screen.state.selectedRow, screen.state.selectedActivity));

        // T collapsed: down from it goes to ENG; going to Test opens T again
        screen.state = toggleWbsRowCollapsed(screen.database, screen.datasetId, screen.control, 4, screen.state);
        screen.Move(down: true);
        screen.Move(down: true);
        // With T collapsed, the two steps go from Procure to T and then jump past Test and Finish
        // to ENG at row 7.
        Assert.Equal(Some(7), screen.state.selectedRow);
        screen.Select(4);
        // Selecting Test expands T again, so the view shows ten rows and Test is back on row 5.
        Assert.Equal((Some(5), 10), (screen.state.selectedRow, screen.control.Rows.Count));
        // Going to an activity zooms to its bar.
        Assert.Equal(new BarFocusArgs(5, BarFocusBehavior.ZoomToBar), screen.control.LastFocus.Value);

        // sorted the other way, the selection stays on Test: DEMO, CON, Procure, Build, T, Finish, Test
        screen.Apply(setSortFieldIsAscending(screen.database, screen.datasetId, screen.partitioned, screen.instant, false, screen.state));
        // Descending, Test moves to row 6, and the state and the control agree on the selection.
        Assert.Equal((Some(6), Some(6)), (screen.state.selectedRow, screen.control.SelectedRow));
    }

    [Fact]
    public void RelationshipTablesSortLinksByActivityAndMarkARepeatedLink()
    {
        var screen = new Screen();
        // Row ids of a relationship grid, in displayed order.
        List<int> Ids(SuperGridBoxController grid)
        {
            var ids = new List<int>();
            grid.Rows.CollectOrderedIds(ids);
            return ids;
        }

        // Test's predecessors: Build FS (rel 3) and SS (rel 5, repeated), Procure FS (rel 4), then Test
        screen.Select(4);
        // Grid rows are relationship ids, negated for the repeated link, plus int.MinValue for the
        // selected activity's own row, which comes last among predecessors.
        Assert.Equal(new[] { 3, -5, 4, int.MinValue }, Ids(screen.predsGrid));
        // The slim Gantt lists Gantt row ids, Build 2, Procure 3 and Test 5, with the repeated
        // Build link negated.
        Assert.Equal(new[] { 2, -2, 3, 5 }, screen.predsSlim.Rows);
        // the repeated link's cells, one per column of the grid: Build (critical, 56 h left; its late finish
        // is Test's late start, the same working instant as 01-24 16:00), SS, no lag, not driving
        Assert.Equal(new[] { "A1020", "Build", "SS", "0", "No", "56", "16-Jan-24 08:00", "24-Jan-24 16:00", "16-Jan-24 08:00", "25-Jan-24 08:00", "0", "0", "0", "Yes" },
            screen.predsGrid.Columns.Select(column => screen.state.predsTableManager.GetCellText(-5, column.id)));

        // Test's bar, 01-25 08:00 to 01-31 16:00, driven by Build's finish (both critical); the SS link
        // from Build, already started, is inactive
        var bar = screen.repository.GetRowGeometry(5);
        // Row 5 of the grouped view is Test.
        Assert.Equal((screen.Min(25, 8), screen.Min(31, 16)), (bar.start, bar.finish));
        // Each incoming link is given as the related activity id, the relationship type and the
        // drawing style.
        Assert.Equal(new[] { (2, RelationshipType.FinishToStart, LinkStyle.CriticalDriving), (3, RelationshipType.FinishToStart, LinkStyle.NonDriving), (2, RelationshipType.StartToStart, LinkStyle.Inactive) },
            bar.incomingLinks.Select(link => (link.relatedId, link.relType, link.style)));

        // Build's successors: Build, then Test FS and SS
        screen.Select(2);
        // Among successors, the selected activity's own row comes first.
        Assert.Equal(new[] { int.MinValue, 3, -5 }, Ids(screen.succsGrid));
        // The first two columns hold the related activity's code and name.
        Assert.Equal(("A1040", "Test"), (screen.state.succsTableManager.GetCellText(3, screen.succsGrid.Columns[0].id), screen.state.succsTableManager.GetCellText(3, screen.succsGrid.Columns[1].id)));
        // Build's row 2 comes first, then Test's row 5 twice, the second time negated for the SS
        // link.
        Assert.Equal(new[] { 2, 5, -5 }, screen.succsSlim.Rows);
    }

    [Fact]
    public void DetailsOfTheSelectedActivityAndTheirChangeSinceThePeriodStart()
    {
        var screen = new Screen();
        screen.Select(2);

        // 3360 minutes are Build's 56 working hours left (56 × 60); Build started 01-11 08:00 and
        // runs early from 01-16 08:00 to 01-24 16:00.
        Assert.Equal(new SelectedActivityInfoValues("A1020", "Build", "DEMO.CON", 3360, screen.Min(11, 8), int.MaxValue, screen.Min(16, 8), screen.Min(24, 16), 0, true, 1, 2), screen.activityDetails.Values.Value);
        // a day later than at 01-15 08:00, no later to finish
        Assert.Equal(new SelectedActivityInfoTrends(1440, 0, 0), screen.activityDetails.Trends.Value);
    }

    [Fact]
    public void ExportWritesEachPeriodsStartAndHalfStepFailsOnADirectoryThatCannotBeMadeAndCancelsClean()
    {
        var screen = new Screen();
        var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // Progress reports are ignored; both the period-start and the half-step files are
        // requested.
        Types.Cancellable<FSharpValueOption<ExportError>> Export(string path, CancellationToken token = default) =>
            export(token, FSharpFunc<int, Unit>.FromConverter(_ => null), screen.database, screen.datasetId, screen.partitioned, screen.cache, true, true, path);

        // A completed export with no error gives ValueNone.
        Assert.True(((Types.Cancellable<FSharpValueOption<ExportError>>.Complete)Export(directory)).Item.IsNone);
        // Each of the two periods yields two files, named after the period and its data date.
        Assert.Equal(new[] { "Period 1 Half-Step (DD = Jan-15-24).xer", "Period 1 Start (DD = Jan-08-24).xer", "Period 2 Half-Step (DD = Jan-22-24).xer", "Period 2 Start (DD = Jan-15-24).xer" },
            Directory.GetFiles(directory).Select(Path.GetFileName).Order());
        // period 1 at 01-15 08:00 before the second snapshot's revisions: Design done 01-10 16:00, Build 64 h left
        var halfStep = XerScheduleReader.readSchedules(Path.Combine(directory, "Period 1 Half-Step (DD = Jan-15-24).xer"), screen.partitioned.dataset.baseDate).ResultValue[0];
        var acts = halfStep.Activities.rawArrayUnsafe;
        Assert.Equal(new DateTime(2024, 1, 15, 8, 0, 0), halfStep.Project.DataDate.Value);
        Assert.Equal(new DateTime(2024, 1, 10, 16, 0, 0), acts[1].ActualFinish.Value);
        // 3840 minutes are Build's 64 hours (64 × 60).
        Assert.Equal((new DateTime(2024, 1, 11, 8, 0, 0), 3840), (acts[2].ActualStart.Value, acts[2].RemainingDuration));

        // the export's choices come back when the dataset is opened again
        var exportVM = new Screen(screen.database, screen.datasetId).state.exportVM;
        // The directory and both choices are stored per dataset, so a new Screen on the same
        // database reads them back.
        Assert.Equal((directory, true, true), (exportVM.ExportDirectory, exportVM.ExportStartOfPeriod, exportVM.ExportHalfStep));

        var file = Path.Combine(directory, "Period 1 Start (DD = Jan-08-24).xer");
        // A path under an existing file cannot be created as a directory.
        Assert.Equal(ExportError.CouldNotCreateDirectory, ((Types.Cancellable<FSharpValueOption<ExportError>>.Complete)Export(Path.Combine(file, "out"))).Item.Value);

        // a cancelled export leaves none of its files
        var cancelled = new CancellationTokenSource();
        // The token is cancelled before the export even starts.
        cancelled.Cancel();
        Assert.True(Export(directory, cancelled.Token).IsCanceled);
        // The directory, which held the first export's four files under the same names, is left
        // empty.
        Assert.Empty(Directory.GetFiles(directory));
    }
}
