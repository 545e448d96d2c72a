/*
 * Loading a dataset (DelayCalculation.loadDataset) from the hand-written snapshots under
 * data/snapshots: project DEMO at three data dates, given out of order. demo-1.xer also holds the
 * external stub EXT; Design started at 08:30; Procure is resource-dependent, with 23.5 hours left
 * in demo-2.xer.
 */
using System.Collections;
using Drarotro;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
using Xunit;
using static Da.DelayCalculation;

namespace Da.Tests;

/// <summary>
/// Each test loads the demo snapshots afresh, so no test can see another's changes.
/// </summary>
public class DatasetLoadingTests
{
    /// <summary>
    /// The data files are read from beside the test assembly.
    /// </summary>
    static string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, "data", name);

    /// <summary>
    /// Every demo snapshot is read with project id 1.
    /// </summary>
    static SnapshotToLoad Snapshot(int index) => new SnapshotToLoad(DataFile($"snapshots/demo-{index}.xer"), 1);

    static LoadedDataset Load()
    {
        // Given in the order 3, 1, 2, so that the sorting by data date is actually exercised;
        // alignment is requested.
        var loaded = loadDataset(new[] { Snapshot(3), Snapshot(1), Snapshot(2) }, true, "Demo");
        // On failure, the assertion message carries the load's reason.
        Assert.True(loaded.IsOk, loaded.IsError ? loaded.ErrorValue.reason : "");
        return loaded.ResultValue;
    }

    /// <summary>
    /// Throws unless exactly one activity in that snapshot has the code.
    /// </summary>
    static Activity Find(LoadedDataset dataset, int snapshot, string code) =>
        dataset.schedules.rawArrayUnsafe[snapshot].Activities.rawArrayUnsafe.Single(activity => activity.Code == code);

    [Fact]
    public void LoadsTheSnapshotsInDataDateOrder()
    {
        var dataset = Load();

        // The snapshots come back sorted by data date, whatever order they were given in.
        Assert.Equal(new[] { Snapshot(1), Snapshot(2), Snapshot(3) }, dataset.snapshots.rawArrayUnsafe);
        Assert.Equal(new[] { "demo-1.xer, data date 2024-01-08 08:00", "demo-2.xer, data date 2024-01-15 08:00", "demo-3.xer, data date 2024-01-22 08:00" },
            dataset.snapshotInfos.rawArrayUnsafe.Select(info => info.description));
        Assert.All(dataset.snapshotInfos.rawArrayUnsafe, info => Assert.Equal("DEMO", info.name));
        Assert.Equal(new[] { 6, 6, 6 }, dataset.schedules.rawArrayUnsafe.Select(schedule => schedule.Activities.rawArrayUnsafe.Length));
        Assert.Single(dataset.schedules.rawArrayUnsafe[0].ExternalRelationships);
        Assert.Equal(3, dataset.snapshotIds.rawArrayUnsafe.Distinct().Count());
        // Pairs of snapshot index and count: one resource-dependent activity in each snapshot, and
        // demo-2 has two unaligned activities.
        Assert.Equal(new[] { (0, 1), (1, 1), (2, 1) }, dataset.resourceDependentCounts);
        Assert.Equal(new[] { (0, 1), (1, 2), (2, 1) }, dataset.unalignedCounts);
        Assert.Equal((true, baseDate, "Demo"), (dataset.alignActivities, dataset.baseDate, dataset.name));
        // Loading the same files again gives the same snapshot ids.
        Assert.Equal(dataset.snapshotIds.rawArrayUnsafe, Load().snapshotIds.rawArrayUnsafe);
    }

    [Fact]
    public void AlignsTheUnalignedActivitiesToWholeHours()
    {
        var dataset = Load();
        var aligned = alignUnalignedActivities(dataset);

        Assert.Empty(aligned.unalignedCounts);
        // Design's 08:30 start becomes 09:00 in all three snapshots.
        Assert.All(new[] { 0, 1, 2 }, snapshot => Assert.Equal(new DateTime(2024, 1, 1, 9, 0, 0), Find(aligned, snapshot, "A1010").ActualStart.Value));
        // Procure's 23.5 hours left (1410 minutes) are rounded to 24 hours (1440 minutes).
        Assert.Equal(24 * 60, Find(aligned, 1, "A1030").RemainingDuration);
        Assert.Equal(new DateTime(2024, 1, 10, 16, 0, 0), Find(aligned, 1, "A1010").ActualFinish.Value);
        // The dataset passed in keeps its unrounded value; alignment returns a new dataset.
        Assert.Equal(23 * 60 + 30, Find(dataset, 1, "A1030").RemainingDuration);
    }

    [Fact]
    public void ConvertsResourceDependentActivitiesToTaskDependent()
    {
        var converted = convertResourceDependentActivities(Load());

        Assert.Empty(converted.resourceDependentCounts);
        Assert.All(new[] { 0, 1, 2 }, snapshot => Assert.Equal(ActivityType.TaskDependent, Find(converted, snapshot, "A1030").ActivityType));
        // Activities that are not resource-dependent keep their type: Start stays a start
        // milestone.
        Assert.Equal(ActivityType.StartMilestone, Find(converted, 0, "A1000").ActivityType);
    }

    [Fact]
    public void FailuresNameTheFileAndWhy()
    {
        // The first snapshot is valid, so any failure comes from the second one.
        LoadFailureInfo Fail(SnapshotToLoad snapshot) => loadDataset(new[] { Snapshot(1), snapshot }, false, "Demo").ErrorValue;

        var missing = DataFile("snapshots/none.xer");
        // A missing file reports its full path along with the reason.
        Assert.Equal(new LoadFailureInfo(missing, "the file was not found"), Fail(new SnapshotToLoad(missing, 1)));
        Assert.Equal("the file has no TASK table", Fail(new SnapshotToLoad(DataFile("no-task-table.xer"), 1)).reason);
        // The file exists but has no project with that id.
        Assert.Equal("the file holds no project with id 9", Fail(new SnapshotToLoad(DataFile("snapshots/demo-2.xer"), 9)).reason);
    }

    [Fact]
    public void EqualityWithAComparerComparesTheSnapshots()
    {
        var dataset = Load();
        // The same dataset, with only the snapshot order reversed.
        var other = dataset with { snapshots = new TypedIndexArray<SnapshotToLoad>(dataset.snapshots.rawArrayUnsafe.Reverse().ToArray()) };

        // Structural equality with a comparer sees the different order; an unchanged copy compares
        // equal.
        Assert.False(((IStructuralEquatable)dataset).Equals(other, LanguagePrimitives.GenericEqualityComparer));
        Assert.True(((IStructuralEquatable)dataset).Equals(dataset with { }, LanguagePrimitives.GenericEqualityComparer));
    }
}
