/*
 * The analysis of the demo dataset (data/snapshots, see its README), worked by hand: period 1
 * (01-08 to 01-15) Design finishes 01-10 16:00, a day after its forecast, so the finish moves from
 * 01-30 16:00 to 01-31 16:00 by progress; period 2 (01-15 to 01-22) Test is raised from 40 to 64
 * hours in the third snapshot, a revision of 5 days (02-05 16:00). Procure's float is 56 working
 * hours (3360 minutes) once Design is late.
 */
using Da;
using Drarotro.Scheduling;
using Xunit;
using static Da.DelayCalculation;

namespace Da.Tests;

public class AnalysisTests
{
    static string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, "data", name);

    static int Min(int month, int day, int hour) => Calendars.dateTimeToMin(baseDate, new DateTime(2024, month, day, hour, 0, 0));

    static readonly SchedulingOptions options = new SchedulingOptions(false, false);

    /// <summary>The snapshots named (data/snapshots, the demo's three by default) loaded and analysed.</summary>
    internal static (PartitionedDataset, ScheduleInputsOutputsCache) Analyse(int nearCriticalMinutes = 0, params string[] snapshots)
    {
        var files = snapshots.Length > 0 ? snapshots : new[] { "demo-1", "demo-2", "demo-3" };
        var loaded = loadDataset(files.Select(name => new SnapshotToLoad(DataFile($"snapshots/{name}.xer"), 1)).ToArray(), true, "Demo").ResultValue;
        var result = partitionLoadedDataset(CancellationToken.None, new Progress<CalculationProgress>(), convertResourceDependentActivities(alignUnalignedActivities(loaded)),
            Engine.BackwardPassTarget.ProjectFinish, nearCriticalMinutes, options);
        var complete = ((Types.Cancellable<Tuple<PartitionedDataset, ScheduleInputsOutputsCache>>.Complete)result).Item;
        return (complete.Item1, complete.Item2);
    }

    static PartitionedDataset Reanalyse(PartitionedDataset partitioned, Engine.BackwardPassTarget target, int nearCriticalMinutes) =>
        ((Types.Cancellable<PartitionedDataset>.Complete)resimulationPipeline(CancellationToken.None, new Progress<CalculationProgress>(), null,
            new ScheduleInputsOutputsCache(), target, nearCriticalMinutes, options, (object)null, partitioned.dataset)).Item;

    static (int, int, int) Finishes(Simulation.DiffSimulation sim) => (sim.finishAtStart, sim.finishAtMid, sim.finishAtEnd);

    static TargetFinishStats Stats(PartitionedDataset partitioned, int period) =>
        ((TimelineNodeType.TimelinePeriod)partitioned.timeline.periodRoots.rawArrayUnsafe[period].ty).item.targetFinishStats;

    [Fact]
    public void SimulatesEachPeriodBetweenConsecutiveSnapshots()
    {
        var (partitioned, cache) = Analyse();
        var periods = partitioned.simulation.periodSimulations.rawArrayUnsafe;
        var network = partitioned.dataset.schedule.data.network;

        Assert.Equal(new[] { "A1000", "A1010", "A1020", "A1030", "A1040", "A1050" }, network.activityCodes.rawArrayUnsafe);
        Assert.Equal(2, periods.Length);
        Assert.Equal((Min(1, 8, 8), Min(1, 15, 8)), (periods[0].diff.before.dataDate, periods[0].diff.after.dataDate));
        Assert.Equal((Min(1, 30, 16), Min(1, 31, 16), Min(1, 31, 16)), Finishes(periods[0]));
        Assert.Equal((Min(1, 31, 16), Min(1, 31, 16), Min(2, 5, 16)), Finishes(periods[1]));
        Assert.Equal(new TargetFinishStats(1440, 0, 0, 0, 1440), Stats(partitioned, 0));
        Assert.Equal(new TargetFinishStats(0, 0, 7200, 0, 7200), Stats(partitioned, 1));

        // the driving path of period 1, Design - Build - Test - Finish, holds through it
        var paths = periods[0].drivingPathsSequence;
        Assert.Equal(new[] { "A1010", "A1020", "A1040", "A1050" }, periods[0].drivingPaths.rawArrayUnsafe[Assert.Single(paths).pathsIdx].Select(id => network.activityCodes.rawArrayUnsafe[id]));
        Assert.Equal((Min(1, 8, 8), Min(1, 15, 8), true), (paths[0].start, paths[0].finish, paths[0].isLastInterval));

        // the timeline: the revisions on top of each period's events, pointing at the period's end
        var top = partitioned.timeline.timelineEventNodesByPeriod.rawArrayUnsafe[1].eventNodes[0];
        var revised = Assert.IsType<TimelineNodeType.ScheduleRevisedEvent>(top.ty).item;
        Assert.Equal(Min(1, 22, 8), revised.schedule.finishInstant);
        var ptr = TimelineModule.convertToSimPtr(partitioned.timeline, TimelineModule.convertToEventPtr(new TimelineNodePtr(top, Min(1, 22, 8))));
        Assert.Equal(new Simulation.SimulationPtr(1, periods[1].events.rawArrayUnsafe.Length - 1), ptr);
        Assert.True(cache.tryGet(ptr).IsSome);
        // replayed from an empty cache (as after a cancelled reanalysis), the revision holds Test's 64 hours
        Assert.Equal(Min(2, 5, 16), scheduleAt(new ScheduleInputsOutputsCache(), partitioned, ptr).forwardPassOutput.projectFinish);
        // on a period node, the state after the last event finished by the instant: at 01-10 12:00 Design's finish jump at 08:00 (event 5), not its stalling to 16:00 (event 6)
        Assert.Equal(new Simulation.SimulationPtr(0, 5), TimelineModule.convertToSimPtr(partitioned.timeline, new TimelineEventPtr(partitioned.timeline.periodRoots.rawArrayUnsafe[0].idx, Min(1, 10, 12))));
    }

    [Fact]
    public void ReanalysisWithAnActivityTargetFollowsThatActivitysFinish()
    {
        var (partitioned, _) = Analyse();
        var build = Reanalyse(partitioned, Engine.BackwardPassTarget.NewActivity(2), 0);
        var periods = build.simulation.periodSimulations.rawArrayUnsafe;

        // Build finishes 01-23 16:00, a day later after Design's slip; Test's revision does not move it
        Assert.Equal((Min(1, 23, 16), Min(1, 24, 16), Min(1, 24, 16)), Finishes(periods[0]));
        Assert.Equal((Min(1, 24, 16), Min(1, 24, 16), Min(1, 24, 16)), Finishes(periods[1]));
        Assert.Equal(new TargetFinishStats(0, 0, 0, 0, 0), Stats(build, 1));
        Assert.Equal(new[] { 1, 2 }, periods[0].drivingPaths.rawArrayUnsafe[periods[0].drivingPathsSequence[0].pathsIdx]);
    }

    [Fact]
    public void AnActivityStartingAtThePeriodStartOnTimeGivesNeitherDelayNorRecovery()
    {
        // Procure (24 h once aligned) starts exactly at period 2's start, 01-15 08:00, and finishes
        // 01-17 16:00 as forecast: its finish holds, no +960 (16:00 read as the next day's 08:00) and -960 pair
        var procure = Reanalyse(Analyse().Item1, Engine.BackwardPassTarget.NewActivity(3), 0);

        Assert.Equal((Min(1, 17, 16), Min(1, 17, 16), Min(1, 17, 16)), Finishes(procure.simulation.periodSimulations.rawArrayUnsafe[1]));
        Assert.Equal(new TargetFinishStats(0, 0, 0, 0, 0), Stats(procure, 1));
    }

    [Fact]
    public void ANearCriticalThresholdAtProcuresFloatMakesItNearCritical()
    {
        var (partitioned, _) = Analyse();
        Simulation.Criticality ProcureWhilePostponed(int nearCriticalMinutes) =>
            Reanalyse(partitioned, Engine.BackwardPassTarget.ProjectFinish, nearCriticalMinutes).simulation.periodSimulations.rawArrayUnsafe[0].events.rawArrayUnsafe
                .Select(ev => ev.detail).OfType<Simulation.SimulationEventDetail.Interval>().SelectMany(interval => interval.item)
                .First(interval => interval.activityId == 3 && interval.status == Simulation.IntervalStatus.PostponingStart).criticality;

        Assert.Equal(Simulation.Criticality.NonCritical, ProcureWhilePostponed(3359));
        Assert.Equal(Simulation.Criticality.NearCritical, ProcureWhilePostponed(3360));
        Assert.Equal(3360, Reanalyse(partitioned, Engine.BackwardPassTarget.ProjectFinish, 3360).simulation.parameters.nearCriticalMinutes);
    }

    sealed class CancelOnProgress(CancellationTokenSource cts) : IProgress<CalculationProgress>
    {
        public void Report(CalculationProgress progress)
        {
            if (progress.percent > 0)
                cts.Cancel();
        }
    }

    [Fact]
    public void CancellingMidPeriodGivesCanceledAndEmptiesTheCache()
    {
        var (partitioned, _) = Analyse();
        var cts = new CancellationTokenSource();
        var cache = new ScheduleInputsOutputsCache();
        var result = resimulationPipeline(cts.Token, new CancelOnProgress(cts), null, cache, Engine.BackwardPassTarget.ProjectFinish, 0, options, (object)null, partitioned.dataset);

        Assert.True(result.IsCanceled);
        Assert.True(cache.tryGet(new Simulation.SimulationPtr(0, -1)).IsNone);
    }
}
