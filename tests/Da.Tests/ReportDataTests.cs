/*
 * The Report's data over the analysed demo dataset (three snapshots, two periods): the periods
 * and their activity rows, the validation of a period whose XER finish disagrees, the driving
 * paths, their trimming, section changes keeping each section's zoom, and the sheets written.
 */
using ClosedXML.Excel;
using Controls;
using Da.Shared;
using Drarotro.Scheduling;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
using Xunit;
using static Da.DelayCalculation;
using static Da.Report;

namespace Da.Tests;

/// <summary>
/// Builds report data from analysed snapshot datasets and checks what it contains. Analyse and
/// AnalyseBridge load XER snapshots, partition and simulate them, and return the partitioned
/// dataset and cache, which createReportData turns into periods, driving paths, validation and
/// export defaults. Some tests change period simulations through nested record copies before
/// building the report, to produce a wrong XER finish or a chosen driving path sequence. Other
/// tests call the trimming, section and sheet functions directly on built or hand-made data.
/// </summary>
public class ReportDataTests
{
    /// <summary>
    /// Snapshot files are resolved under the test assembly's output folder.
    /// </summary>
    static string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, "data", name);

    /// <summary>
    /// The field is static, so every test in the class shares one database file. The export test
    /// uses a fresh dataset Guid to keep its stored settings apart.
    /// </summary>
    static readonly Types.DatabaseMetadata database = new(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));

    /// <summary>The demo dataset analysed for its finish, its resource-dependent and unaligned activities left as loaded.</summary>
    static (PartitionedDataset, ScheduleInputsOutputsCache) Analyse()
    {
        var loaded = loadDataset(new[] { 1, 2, 3 }.Select(i => new SnapshotToLoad(DataFile($"snapshots/demo-{i}.xer"), 1)).ToArray(), true, "Demo").ResultValue;
        // No handler is attached to the Progress instance, so progress reports go nowhere.
        // CancellationToken.None means the run is never cancelled.
        var result = partitionLoadedDataset(CancellationToken.None, new Progress<CalculationProgress>(), loaded, Engine.BackwardPassTarget.ProjectFinish, 3600, new SchedulingOptions(false, false));
        // The cast assumes the Complete case. Any other result fails here with an
        // InvalidCastException.
        var (partitioned, cache) = ((Types.Cancellable<Tuple<PartitionedDataset, ScheduleInputsOutputsCache>>.Complete)result).Item;
        return (partitioned, cache);
    }

    /// <summary>
    /// Bridge (data/bridge, one 7-day 08:00-16:00 calendar): A1000 A1010 A1020 A1040 M1050 with a branch A1000 A1030 A1040.
    /// bridge-3 is exported unrescheduled (finish and A1040 still 03-17 16:00, computed 03-19 16:00); bridge-4 adds A1045
    /// between A1040 and M1050 and keeps A1040 - M1050.
    /// </summary>
    static (PartitionedDataset, ScheduleInputsOutputsCache) AnalyseBridge(Engine.BackwardPassTarget target)
    {
        // Bridge snapshots 2, 3 and 4 are loaded, giving two periods. The caller chooses the
        // backward pass target.
        var loaded = loadDataset(new[] { 2, 3, 4 }.Select(i => new SnapshotToLoad(DataFile($"bridge/bridge-{i}.xer"), 100)).ToArray(), true, "Bridge").ResultValue;
        var result = partitionLoadedDataset(CancellationToken.None, new Progress<CalculationProgress>(), loaded, target, 0, new SchedulingOptions(false, false));
        var (partitioned, cache) = ((Types.Cancellable<Tuple<PartitionedDataset, ScheduleInputsOutputsCache>>.Complete)result).Item;
        return (partitioned, cache);
    }

    static ReportData Report()
    {
        var (partitioned, cache) = Analyse();
        // Guid.Empty serves as the dataset id for these report builds.
        return createReportData(database, Guid.Empty, partitioned, cache, "Demo");
    }

    [Fact]
    public void TheReportHasAPeriodPerPairOfSnapshotsWithTheirActivities()
    {
        var report = Report();
        var periods = report.periods.rawArrayUnsafe;

        // Three snapshots give two periods, which start at 08:00 on January 8 and January 15,
        // 2024.
        Assert.Equal(new[] { 1, 2 }, periods.Select(p => p.periodNumber));
        Assert.Equal(new[] { new DateTime(2024, 1, 8, 8, 0, 0), new DateTime(2024, 1, 15, 8, 0, 0) }, periods.Select(p => p.periodStart));
        // The first two range fragments of period 1 join to "Jan 8 '24".
        Assert.Equal("Jan 8 'yy".Replace("yy", "24"), string.Concat(periods[0].rangeFragments.Take(2).Select(f => f.text)));
        Assert.Equal(new[] { "A1010", "A1020", "A1030", "A1040", "A1050" }, periods[0].activitySummaries.Select(a => a.code));
        // A1010 (Design) is not among period 2's activities, since it is complete at the end of
        // period 1.
        Assert.Equal(new[] { "A1020", "A1030", "A1040", "A1050" }, periods[1].activitySummaries.Select(a => a.code));
        var design = periods[0].activitySummaries[0];
        // Design has 2 remaining work days at the period start and 0 at its finish, and is
        // complete.
        Assert.Equal((2.0, 0.0, true), (design.remDurationStartWorkDays, design.remDurationFinishWorkDays, design.isComplete));
        Assert.Equal(5.0, design.totalAvailableWorkDays);
        Assert.Equal(new[] { LoadedReportSection.ProjectOverview, LoadedReportSection.NewPeriod(0), LoadedReportSection.NewPeriod(1) }, report.sections.rawArrayUnsafe);
        // Analyse leaves resource-dependent and unaligned activities as loaded, so the overview
        // counts them: 3 resource-dependent over 3 snapshots and 4 unaligned over 3 snapshots.
        Assert.Equal((3, 3, 4, 3), (report.overview.totalNumResourceDependentActivities, report.overview.totalNumSnapshotsWithResourceDependentActivities,
            report.overview.totalNumUnalignedActivities, report.overview.totalNumSnapshotsWithUnalignedActivities));
        // Every period validates cleanly, which validationErrorLines shows as no lines.
        Assert.All(report.overview.periodValidationErrors.rawArrayUnsafe, e => Assert.Empty(validationErrorLines(e)));
    }

    [Fact]
    public void APeriodWhoseXerFinishDisagreesFailsValidation()
    {
        var (partitioned, cache) = Analyse();
        var sims = partitioned.simulation.periodSimulations.rawArrayUnsafe;
        // Period 2's XER finish is made one day (1440 minutes) later than its computed finish.
        var wrongFinish = sims[1].afterFinish + 1440;
        var after = sims[1].diff.after with { projectFinish = FSharpValueOption<int>.NewValueSome(wrongFinish) };
        var changed = new[] { sims[0], sims[1] with { diff = sims[1].diff with { after = after } } };
        // The nested with-copies replace only the period simulations and leave the rest of the
        // analysis as it was.
        partitioned = partitioned with { simulation = partitioned.simulation with { periodSimulations = new TypedIndexArray<Simulation.DiffSimulation>(changed) } };

        var report = createReportData(database, Guid.Empty, partitioned, cache, "Demo");
        var errors = report.overview.periodValidationErrors.rawArrayUnsafe;

        Assert.Empty(validationErrorLines(errors[0]));
        // Only diff.after changed, so period 2's start date still agrees.
        Assert.True(errors[1].startDateXerError.IsNone);
        // Dates are minute offsets from baseDate, so the error pairs the computed finish with the
        // altered XER finish.
        Assert.Equal((baseDate.AddMinutes(sims[1].afterFinish), baseDate.AddMinutes(wrongFinish)), (errors[1].finishDateXerError.Value.actualDate, errors[1].finishDateXerError.Value.xerDate));
        var messages = validationMessages(partitioned, report);
        // Period 1's message is empty. Period 2's message names its after snapshot, demo-3.xer.
        Assert.Equal("", messages[0]);
        Assert.Contains("Calculated project finish date at period finish is", messages[1]);
        Assert.Contains("demo-3.xer", messages[1]);
    }

    [Fact]
    public void APeriodWhoseDrivingPathChangesHasAPathPerDrivingChainMarkingTheActivitiesThatChange()
    {
        var (partitioned, cache) = Analyse();
        var codes = partitioned.dataset.schedule.data.network.activityCodes.rawArrayUnsafe;
        // ids turns codes into activity indices, sorted ascending.
        int[] ids(params string[] wanted) => wanted.Select(code => Array.IndexOf(codes, code)).OrderBy(id => id).ToArray();
        var sims = partitioned.simulation.periodSimulations.rawArrayUnsafe;
        var sim = sims[0];
        // mid splits period 1 in two. Driving path set 0 runs from start to mid, set 1 from mid to
        // finish. For example, start 0 and finish 10080 give mid 5040.
        int start = sim.diff.before.dataDate, finish = sim.diff.after.dataDate, mid = (start + finish) / 2;
        var none = FSharpValueOption<int>.ValueNone;
        sim = sim with
        {
            drivingPaths = new TypedIndexArray<int[]>(new[] { ids("A1010", "A1020", "A1040", "A1050"), ids("A1030", "A1040", "A1050") }),
            drivingPathsSequence = new[] { new Simulation.PostprocessedDrivingPathsInterval(0, none, none, start, mid, false), new Simulation.PostprocessedDrivingPathsInterval(1, none, none, mid, finish, true) }
        };
        partitioned = partitioned with { simulation = partitioned.simulation with { periodSimulations = new TypedIndexArray<Simulation.DiffSimulation>(new[] { sim, sims[1] }) } };

        var period = createReportData(database, Guid.Empty, partitioned, cache, "Demo").periods.rawArrayUnsafe[0];

        // Procure's link to Test does not drive at the period start: the second set is two chains
        Assert.Equal(new[] { "1", "2.1", "2.2" }, period.drivingPaths.Select(p => p.id));
        // A1010 and A1020 are marked willBeRemoved because they are missing from the next set,
        // while A1040 and A1050 stay.
        Assert.Equal(new[] { ("A1010", false, true), ("A1020", false, true), ("A1040", false, false), ("A1050", false, false) },
            period.drivingPaths[0].acts.Select(a => (codes[a.act], a.wasAdded, a.willBeRemoved)));
        // A1030 first appears in the second set, so it is marked wasAdded.
        Assert.Equal(new[] { ("A1030", true, false) }, period.drivingPaths[1].acts.Select(a => (codes[a.act], a.wasAdded, a.willBeRemoved)));
        Assert.Equal(new[] { ("A1040", false, false), ("A1050", false, false) }, period.drivingPaths[2].acts.Select(a => (codes[a.act], a.wasAdded, a.willBeRemoved)));
        // Chain 2.1 starts at mid, and only the first path uses the before names.
        Assert.Equal((baseDate.AddMinutes(mid), true, false), (period.drivingPaths[1].start, period.drivingPaths[0].useBeforeNames, period.drivingPaths[1].useBeforeNames));
        var summary = period.summaryDrivingPaths;
        // The period-start summary is path 1 as a single fragment chain.
        Assert.Equal(new[] { "A1010", "A1020", "A1040", "A1050" }, summary.start.pathFragments.Single().Select(f => f.actId));
        Assert.Equal(("A1010", "Design"), (summary.halfStep.pathFragments[0][0].actId, summary.halfStep.pathFragments[0][0].actName));
    }

    [Fact]
    public void TheXerFinishesOfTheProjectAndOfATargetActivityAreValidated()
    {
        // This first analysis only looks up A1040's activity index.
        var (partitioned, _) = AnalyseBridge(Engine.BackwardPassTarget.ProjectFinish);
        var inspect = Array.IndexOf(partitioned.dataset.schedule.data.network.activityCodes.rawArrayUnsafe, "A1040");
        var (calculated, xer) = (new DateTime(2024, 3, 19, 16, 0, 0), new DateTime(2024, 3, 17, 16, 0, 0));

        // bridge-3, unrescheduled, ends period 1 and starts period 2: one error each, on the project's and on A1040's finish alike
        foreach (var target in new[] { Engine.BackwardPassTarget.ProjectFinish, Engine.BackwardPassTarget.NewActivity(inspect) })
        {
            var (analysed, cache) = AnalyseBridge(target);
            var errors = createReportData(database, Guid.Empty, analysed, cache, "Bridge").overview.periodValidationErrors.rawArrayUnsafe;
            // Each period has exactly one error line: period 1's finish and period 2's start both
            // meet the unrescheduled bridge-3.
            Assert.Equal(new[] { 1, 1 }, errors.Select(e => validationErrorLines(e).Length));
            Assert.Equal((calculated, xer), (errors[0].finishDateXerError.Value.actualDate, errors[0].finishDateXerError.Value.xerDate));
            // Both errors pair the computed 03-19 16:00 with the XER's 03-17 16:00.
            Assert.Equal((calculated, xer), (errors[1].startDateXerError.Value.actualDate, errors[1].startDateXerError.Value.xerDate));
        }
    }

    [Fact]
    public void DrivingPathsFollowOnlyTheRelationshipsThatDrive()
    {
        var (partitioned, cache) = AnalyseBridge(Engine.BackwardPassTarget.ProjectFinish);
        var codes = partitioned.dataset.schedule.data.network.activityCodes.rawArrayUnsafe;

        // Periods index 1 is the period from bridge-3 to bridge-4.
        var period = createReportData(database, Guid.Empty, partitioned, cache, "Bridge").periods.rawArrayUnsafe[1];

        // after the revision M1050 is driven through A1045 (03-20 16:00), not by its link from A1040 (03-19 16:00)
        Assert.Equal(new[] { "1: A1020 A1040 M1050", "2: A1020 A1040 A1045+ M1050" },
            period.drivingPaths.Select(p => p.id + ": " + string.Join(" ", p.acts.Select(a => codes[a.act] + (a.wasAdded ? "+" : "")))));
    }

    /// <summary>
    /// The id is parsed to set two numbers: id × 10 and id × 10 + 5. For example, "3" gives 30 and
    /// 35, and the trim summary later reads these as the path's start and finish. No activity is
    /// marked as added or removed.
    /// </summary>
    static DrivingPathInfo DrivingPath(string id, params int[] acts) =>
        new(id, DateTime.MinValue, DateTime.MinValue, FSharpValueOption<int>.ValueNone, FSharpValueOption<int>.ValueNone, int.Parse(id) * 10, int.Parse(id) * 10 + 5, true,
            acts.Select(a => new DrivingPathActInfo(a, false, false)).ToArray(), false);

    [Fact]
    public void TooManyDrivingPathsAreTrimmedInTheMiddle()
    {
        var paths = new[] { DrivingPath("1", 1, 2), DrivingPath("2", 1, 3), DrivingPath("3", 4), DrivingPath("4", 5), DrivingPath("5", 3, 6), DrivingPath("6", 6) };
        var period = new PeriodData(0, 1, 1, DateTime.MinValue, DateTime.MinValue, Array.Empty<TextFragment>(), FSharpValueOption<string>.ValueNone, FSharpValueOption<string>.ValueNone,
            0, 0.0, Array.Empty<ActivitySummary>(), null, paths, null, null);

        // With a limit of 4 out of 6 paths, the first two and last two are kept and "3" and "4"
        // are dropped from the middle. trimmedAt 2 is the position where the dropped paths sat.
        var (kept, trimmedAt, summary) = computeCrashedPathTrimExtents(4, period, null);

        Assert.Equal(new[] { "1", "2", "5", "6" }, kept.Select(p => p.id));
        Assert.Equal(2, trimmedAt.Value);
        // The summary reports "3"'s start 30 (3 × 10) and "4"'s finish 45 (4 × 10 + 5).
        Assert.Equal(("4", 45, 2, "3", 30), (summary.Value.lastTrimmedPathName, summary.Value.lastTrimmedPathFinish, summary.Value.numTrimmedPaths, summary.Value.firstTrimmedPathName, summary.Value.firstTrimmedPathStart));
        // The flags are recomputed against the kept neighbours. Path "2" (1, 3) is followed by "5"
        // (3, 6), so 1 is willBeRemoved. Path "5" gains 6 over "2", so 6 is wasAdded.
        Assert.Equal(new[] { true, false }, kept[1].acts.Select(a => a.willBeRemoved));
        Assert.Equal(new[] { false, true }, kept[2].acts.Select(a => a.wasAdded));
    }

    [Fact]
    public void TheExportStartsFromTheDatasetsLastSuccessfulExport()
    {
        var (partitioned, cache) = Analyse();
        var datasetId = Guid.NewGuid();
        var defaults = createReportData(database, datasetId, partitioned, cache, "Demo").exportVM;
        // Before any export is remembered, consolidated mode is on and the paths are the ones
        // computed from the dataset name and data.
        Assert.Equal((true, getExportFilePath("Demo", partitioned, null), getExportFolderPath("Demo", partitioned, null)),
            (defaults.IsInConsolidatedMode, defaults.ConsolidatedPath, defaults.SeparatedDirectory));

        // This stores separated mode and its folder for the dataset id in the shared database.
        rememberExport(database, datasetId, false, "/exports/demo");
        var reopened = createReportData(database, datasetId, partitioned, cache, "Demo").exportVM;

        // The reopened export starts from the stored choice, and the consolidated path keeps its
        // default.
        Assert.Equal((false, defaults.ConsolidatedPath, "/exports/demo"), (reopened.IsInConsolidatedMode, reopened.ConsolidatedPath, reopened.SeparatedDirectory));
    }

    [Fact]
    public void ChangingSectionKeepsEachSectionsZoom()
    {
        var report = Report();
        var controller = new SuperListBoxController();
        var zoom = new ActivityTimelineTransform(0.25, 0.5, 0.0, 1.0);

        // Section 1 is period index 0, so the view model takes that period's start and finish.
        report = goToSection(controller, report, 1);
        Assert.Equal((report.periods.rawArrayUnsafe[0].periodStart, report.periods.rawArrayUnsafe[0].periodFinish), (report.vm.PeriodStart, report.vm.PeriodFinish));
        report.vm.CurrentTransform = zoom;
        var zoomedRange = report.vm.currentRange;
        report = goToSection(controller, report, 2);
        // Section 2 has no stored adjustment, so it opens at the full transform (0, 1, 0, 1).
        Assert.Equal(new ActivityTimelineTransform(0.0, 1.0, 0.0, 1.0), report.vm.currentTransform);
        report = goToSection(controller, report, 1);

        Assert.Equal(1, report.loadedSection);
        // Coming back to section 1 restores both its zoom and the range it produced.
        Assert.Equal((zoom, zoomedRange), (report.vm.currentTransform, report.vm.currentRange));
        // Section 2 was never zoomed, so nothing is stored for it.
        Assert.False(report.storedTimelineAdjustments.ContainsKey(2));
    }

    [Fact]
    public void TheSheetsCarryTheOverviewAndThePeriodTable()
    {
        var report = Report();
        // The sheets are written to an in-memory workbook. Nothing is saved to disk.
        using var workbook = new XLWorkbook();
        var overview = workbook.AddWorksheet("Overview");
        var sheet = workbook.AddWorksheet("Period 1");

        writeOverviewSheet(overview, report, new[] { "", "" }, 3, null);
        // Period 1's sheet is written with up to MaxPeriodSheetPaths driving paths.
        writePeriodSheet(sheet, report.periods.rawArrayUnsafe[0], MaxPeriodSheetPaths, true, null, null, null, null);

        Assert.Equal("Demo", overview.Cell(1, OverviewTableStartCol).GetString());
        Assert.Equal(2.0, overview.Cell(OverviewFirstContentRow + 1, OverviewTableStartCol).GetDouble());
        Assert.Equal("OK", overview.Cell(OverviewFirstContentRow, OverviewTableStartCol + 8).GetString());
        // The first content row of the period table holds A1010 (Design).
        Assert.Equal("A1010", sheet.Cell(PeriodFirstContentRow, PeriodTableStartCol).GetString());
        Assert.Equal("Design", sheet.Cell(PeriodFirstContentRow, PeriodTableStartCol + 1).GetString());
        Assert.Equal("2.5 days", sheet.Cell(PeriodFirstContentRow, PeriodTableStartCol + 7).GetString());
        // The paths table sits 8 columns past the period table's start, offset further by
        // PathsTableStartCol.
        var pathsCol = PeriodTableStartCol + 8 + PathsTableStartCol;
        // Starting two rows below the paths table's major header, four rows list period 1's
        // driving path as "[code] name".
        Assert.Equal(new[] { "[A1010] Design", "[A1020] Build", "[A1040] Test", "[A1050] Finish" },
            Enumerable.Range(PathsTableMajorHeaderRow + 2, 4).Select(row => sheet.Cell(row, pathsCol).GetString()));
    }
}
