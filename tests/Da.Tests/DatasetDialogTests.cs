/*
 * The dataset dialog (DatasetManagement.update) driven as the program drives it: each message's
 * commands run, and what they dispatch is sent back, over copies of the demo snapshots of
 * data/snapshots (Design started at 08:30 in each, Procure resource-dependent) and a temporary
 * database.
 */
using System.Collections.Concurrent;
using Controls;
using Da.Shared;
using Drarotro;
using Microsoft.FSharp.Core;
using Types;
using Xunit;
using static Da.DatasetManagement;

namespace Da.Tests;

public class DatasetDialogTests
{
    /// <summary>
    /// A fresh temporary directory for each test holds both the database file and the copied
    /// snapshots, so tests never share files.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Not readonly: the background-error test replaces it with a context whose database path is
    /// the directory itself.
    /// </summary>
    ApplicationContext appCtx;
    /// <summary>
    /// Starts from the dialog's initial model; Send replaces it with the result of every update.
    /// </summary>
    OpenProjectModel model = init(null).Item1;
    /// <summary>
    /// A thread-safe queue, so that messages dispatched by commands running on other threads can be
    /// waited for in Run.
    /// </summary>
    readonly BlockingCollection<Msg> dispatched = new();
    /// <summary>
    /// Every message sent, in order, so a test can look back at what the dialog received, such as
    /// the last ShowUnalignedActivitiesDialog.
    /// </summary>
    readonly List<Msg> sent = new();

    /// <summary>
    /// Each test gets its own copies of the demo snapshots.
    /// </summary>
    public DatasetDialogTests()
    {
        // The database lives in the test's own directory.
        appCtx = new ApplicationContext(new DatabaseMetadata(Path.Combine(dir, "datasets.db")));
        Directory.CreateDirectory(Path.Combine(dir, "more"));
        // demo-2 is copied both to the root and to "more", so the folder and the files overlap;
        // the root holds demo-1 and demo-2, the folder demo-2 and demo-3.
        foreach (var (demo, to) in new[] { (1, ""), (2, ""), (2, "more"), (3, "more") })
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "snapshots", $"demo-{demo}.xer"), Path.Combine(dir, to, $"demo-{demo}.xer"));
    }

    /// <summary>
    /// Applies one message the way the program does: update gives the new model and its commands,
    /// and the commands are run at once.
    /// </summary>
    void Send(Msg msg)
    {
        // Recorded before the update runs, so the message is in the list even when update throws.
        sent.Add(msg);
        (model, var cmds) = update(appCtx, msg, model);
        // Each command gets a dispatch function that only queues the next message, so Run feeds
        // them back one at a time and in order instead of re-entering update; the F# unit is
        // returned as null.
        foreach (var sub in cmds)
            sub.Invoke(FSharpFunc<Msg, Unit>.FromConverter(next => { dispatched.Add(next); return null; }));
    }

    /// <summary>Sends msg, then what its commands dispatch, up to and with the first message that until accepts.</summary>
    Msg Run(Msg msg, Func<Msg, bool> until)
    {
        // The first message is sent directly; everything after it comes from the queue.
        Send(msg);
        while (true)
        {
            // Waits up to 20 seconds for the next dispatched message; the test fails instead of
            // hanging when nothing more comes.
            Assert.True(dispatched.TryTake(out var next, TimeSpan.FromSeconds(20)), "nothing dispatched");
            // The message is sent before the check, so when Run returns, the model already
            // reflects the accepted message.
            Send(next);
            if (until(next)) return next;
        }
    }

    /// <summary>
    /// Drops the files, given relative to the test directory, and runs until the add operation
    /// finishes or is cancelled.
    /// </summary>
    void Add(params string[] paths) => Run(Msg.NewDropFiles(paths.Select(path => Path.Combine(dir, path)).ToArray()), m => m.IsOperationCompletedOrCanceled);

    /// <summary>
    /// Searches the root nodes and their direct children only, and throws unless exactly one file
    /// node has that full path.
    /// </summary>
    IOpenedDatasetNode FileNode(string path) =>
        model.rootNodes.SelectMany(node => node.children.Prepend(node)).Single(node => node is OpenedFileNode && node.path == Path.Combine(dir, path));

    (int, int, int) Stats => (model.nodeStats.numFiles, model.nodeStats.numSnapshots, model.nodeStats.numActiveSnapshots);

    /// <summary>
    /// Reading Value throws when the list holds no items; otherwise each item's data goes on its
    /// own line.
    /// </summary>
    static string Rows(FSharpValueOption<SuperListBoxItem[]> items) => string.Join("\n", items.Value.Select(item => item.data));

    /// <summary>
    /// The three steps of a load: LoadDataset leads to the unaligned-activities dialog, its submit
    /// leads to the resource-dependent conversion dialog, and that submit ends in an External
    /// DatasetLoaded.
    /// </summary>
    ExternalMsg.DatasetLoaded LoadThroughDialogs()
    {
        Run(Msg.LoadDataset, m => m.IsShowUnalignedActivitiesDialog);
        Run(Msg.SubmitUnalignedActivities, m => m.IsShowRdaConversionDialog);
        return (ExternalMsg.DatasetLoaded)((Msg.External)Run(Msg.SubmitRdaConversion, m => m.IsExternal)).Item;
    }

    [Fact]
    public void LoadsTheActiveSnapshotsOfFilesAndAFolderThroughTheUnalignedAndRdaDialogs()
    {
        // The two root files plus the folder's two files give four files with one snapshot each,
        // all active.
        Add("demo-1.xer", "demo-2.xer");
        Run(Msg.NewBrowseForFolderCompleted(Path.Combine(dir, "more")), m => m.IsOperationCompletedOrCanceled);
        Assert.Equal((4, 4, 4), Stats);
        // The analysis set takes the name "demo-1" once these files are added.
        Assert.Equal("demo-1", model.analysisSetName);

        // Removing the folder's copy of demo-2 and deactivating the root demo-2's snapshot leaves
        // three files, three snapshots and two active ones.
        Send(Msg.NewRemoveNode(FileNode("more/demo-2.xer").id));
        Send(Msg.NewSetSnapshotIsActive(FileNode("demo-2.xer").children[0].id, false));
        Assert.Equal((3, 3, 2), Stats);

        Run(Msg.LoadDataset, m => m.IsShowUnalignedActivitiesDialog);
        // The unaligned dialog lists Design, whose start is not on a whole hour.
        Assert.Contains("Code = A1010, Name = Design, chances = act. start = ", Rows(model.unalignedActivityItems));
        // Alignment is switched on before submitting, so the loaded schedules come back aligned.
        Send(Msg.NewSetShouldAlignActivities(true));
        Run(Msg.SubmitUnalignedActivities, m => m.IsShowRdaConversionDialog);
        Assert.Contains("Code = A1030, Name = Procure", Rows(model.rdaConversionItems));
        var loaded = (ExternalMsg.DatasetLoaded)((Msg.External)Run(Msg.SubmitRdaConversion, m => m.IsExternal)).Item;

        var dataset = loaded.Item3;
        // Only active snapshots are loaded: the deactivated demo-2 is left out.
        Assert.Equal(new[] { "demo-1.xer", "demo-3.xer" }, dataset.snapshots.rawArrayUnsafe.Select(s => Path.GetFileName(s.filePath)));
        Assert.True(dataset.alignActivities);
        // Submitting the conversion dialog leaves no resource-dependent activities, as the next
        // checks show for Procure.
        Assert.Empty(dataset.resourceDependentCounts);
        var activities = dataset.schedules.rawArrayUnsafe.SelectMany(schedule => schedule.Activities.rawArrayUnsafe).ToArray();
        // Design's 08:30 start now falls on minute 0.
        Assert.All(activities.Where(a => a.Code == "A1010"), design => Assert.Equal(0, design.ActualStart.Value.Minute));
        Assert.All(activities.Where(a => a.Code == "A1030"), procure => Assert.Equal(ActivityType.TaskDependent, procure.ActivityType));
        Assert.Equal("demo-1", loaded.datasetName);
        Assert.False(model.isBusy);
    }

    [Fact]
    public void AFileThatFailsToLoadShowsTheFailureInItsNodesErrors()
    {
        Add("demo-1.xer", "demo-2.xer");
        // The file is overwritten after it was added, with nothing but a header line, so loading
        // fails on it.
        File.WriteAllText(Path.Combine(dir, "demo-2.xer"), "ERMHDR\t19.12\n");

        // Either outcome ends the run, so a load that succeeded by mistake still stops and then
        // fails on the cast.
        var failed = (Msg.LoadDatasetFailed)Run(Msg.LoadDataset, m => m.IsLoadDatasetFailed || m.IsShowUnalignedActivitiesDialog);

        Assert.Equal(Path.Combine(dir, "demo-2.xer"), failed.Item.filePath);
        // The failure reason is filed under the file node's id in dataErrors, as the pair's second
        // item.
        Assert.Equal(failed.Item.reason, model.dataErrors[FileNode("demo-2.xer").id].Item2);
        Assert.False(model.isBusy);
    }

    [Fact]
    public async Task StoredDatasetsAreListedSearchedOpenedBackRenamedQuickLoadedAndRemoved()
    {
        // demo-2 is then deactivated, so the stored dataset holds only demo-3 active and takes its
        // name.
        Add("more/demo-3.xer", "demo-2.xer");
        Send(Msg.NewSetNodeIsActive(FileNode("demo-2.xer").id, false));
        LoadThroughDialogs();

        // Opening the load dialog reads the stored datasets from the database.
        Run(Msg.LoadDialog, m => m.IsLoadDialogCompletedOrCanceled);
        var stored = Assert.Single(model.storedDatasets);
        Assert.Equal(("demo-3", Path.Combine(dir, "more", "demo-3.xer")), (stored.name, stored.path));
        Assert.Equal(new[] { stored.listBoxId }, CollectRowIds());
        // The search matches regardless of case: "DEMO-3" finds "demo-3".
        Assert.Equal(new[] { stored.listBoxId }, await Search("DEMO-3"));
        Assert.Empty(await Search("other"));

        // A new dataset clears every node.
        Send(Msg.OpenNewDataset);
        Assert.Equal((0, 0, 0), Stats);
        Run(Msg.NewOpenStoredDataset(stored.listBoxId), m => m.IsOperationCompleted);
        // Opening the stored dataset brings back both files, with demo-2 still inactive.
        Assert.Equal((2, 2, 1), Stats);

        Send(Msg.NewUpdateAnalysisSetName("Renamed"));
        Assert.Equal("Renamed", model.storedDatasets[0].name);
        // The rename reaches the database through a debouncer, so its pending work is awaited
        // before the database is read.
        await saveDatasetDebouncer.Processing;
        Assert.Equal("Renamed", Database.readDatasets(appCtx.database).Single().name);

        // The stored dataset held these snapshots: its unaligned activities are not asked about again.
        Send(Msg.OpenNewDataset);
        // Quick load acts on the row selected in the stored-datasets list.
        model.storedDatasetsListBoxController.Rows.SelectedId = stored.listBoxId;
        Run(Msg.RequestQuickLoad, m => m.IsShowRdaConversionDialog);
        // The unaligned dialog is still passed through, but with no activities listed.
        Assert.Empty(sent.OfType<Msg.ShowUnalignedActivitiesDialog>().Last().unalignedActivities);
        // Quick loading does not store a second copy of the dataset.
        Assert.Single(Database.readDatasets(appCtx.database));

        Run(Msg.NewRemoveStoredDataset(stored.listBoxId), m => m.IsRemoveStoredDatasetCompleted);
        Assert.Empty(model.storedDatasets);
        Assert.Empty(CollectRowIds());
        Assert.Empty(Database.readDatasets(appCtx.database));
        // Cancelling the dialog hands the program a CloseDialog.
        Assert.Equal(ExternalMsg.CloseDialog, ((Msg.External)Run(Msg.CancelDialog, m => m.IsExternal)).Item);
    }

    [Fact]
    public void AnErrorInTheBackgroundReachesTheProgramAndEndsTheWait()
    {
        // The database path names a directory, so the background database work fails; the error
        // must still reach the program as ErrorOccurred and clear the busy flag.
        appCtx = new ApplicationContext(new DatabaseMetadata(dir));

        var error = (Msg.External)Run(Msg.LoadDialog, m => m.IsExternal);

        Assert.True(error.Item is ExternalMsg.ErrorOccurred);
        Assert.False(model.isBusy);
    }

    List<int> CollectRowIds()
    {
        var ids = new List<int>();
        // Fills the list with the row ids in their displayed order.
        model.storedDatasetsListBoxController.Rows.CollectOrderedIds(ids);
        return ids;
    }

    /// <summary>
    /// Only the first item of the search result, the matching row handles, is kept.
    /// </summary>
    async Task<int[]> Search(string text) =>
        (await ((Da.Views.ISuperSearchBoxProvider)model.storedDatasetsSearchProvider).GetFilteredInHandles(text, 0)).Item1.ToArray();
}
