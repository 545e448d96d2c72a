/*
 * The dataset dialog's Elmish child: init and update over the model and messages of
 * DatasetManagement.Model.cs and DatasetManagement.Msg.*.cs. Files are scanned, datasets loaded,
 * saved, read back and removed in the background (Cmd.OfTask); the file and folder pickers are
 * WPF's and run only in their commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Controls;
using Da.Shared;
using Drarotro;
using Elmish;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Types;
using static Da.DelayCalculation;

namespace Da
{
    using Cmds = FSharpList<FSharpFunc<FSharpFunc<DatasetManagement.Msg, Unit>, Unit>>;
    using Update = Tuple<DatasetManagement.OpenProjectModel, FSharpList<FSharpFunc<FSharpFunc<DatasetManagement.Msg, Unit>, Unit>>>;
    using SavedDataset = Tuple<DatasetManagement.StoredDataset, string, DelayCalculation.LoadedDataset, Dictionary<int, int[]>>;

    public static partial class DatasetManagement
    {
        /// <summary>Writes one at a time, each after a quiet delay; a newer write drops one still waiting, and a failed one does not stop the next.</summary>
        public sealed class Debouncer(TimeSpan delay)
        {
            /// <summary>
            /// Runs the dataset dialog's state machine: update takes a message and the current
            /// model, and returns a new model plus commands. It never changes the model it was
            /// given, because every change goes through With on a shallow copy. Slow steps mark the
            /// model busy and run on the thread pool: scanning XER files, and opening, loading,
            /// saving and removing datasets. Each one comes back as a completion message whose
            /// model or result replaces the current one. Node trees are walked by recursive helpers
            /// that carry each node's active state down from its ancestors. Renames of stored
            /// datasets reach the database through a shared debouncer, and the list box rows are
            /// rebuilt whenever an update leaves a new stored-dataset array.
            /// </summary>
            Task processing = Task.CompletedTask;
            /// <summary>
            /// Replaced on every Post; cancelling it stops only the write still waiting out its
            /// delay.
            /// </summary>
            CancellationTokenSource waiting = new CancellationTokenSource();

            /// <summary>Completes when no write waits or runs.</summary>
            public Task Processing { get { lock (this) return processing; } }

            /// <summary>
            /// Chains each write after the previous task, so writes never overlap and run in the
            /// order posted. Example with a 300 ms delay: Post(A) at 0 ms and Post(B) at 100 ms
            /// cancels A's token, so A wakes early and skips. B waits for A's task and for its own
            /// delay, then writes at about 400 ms.
            /// </summary>
            public void Post(Action write)
            {
                // Keeps the cancel, the token swap and the chaining in one step, so two callers
                // cannot both chain onto the same previous task.
                lock (this)
                {
                    waiting.Cancel();
                    var token = (waiting = new CancellationTokenSource()).Token;
                    var previous = processing;
                    processing = Task.Run(async () =>
                    {
                        // ContinueWith turns the previous write's failure, and the delay's
                        // cancellation, into plain completion, so neither throws here and a failed
                        // write does not block later ones.
                        await Task.WhenAll(previous.ContinueWith(_ => { }), Task.Delay(delay, token).ContinueWith(_ => { }));
                        // Drops a write whose delay was cancelled; a write that has already passed
                        // this check still runs, even if a newer Post arrives.
                        if (!token.IsCancellationRequested) write();
                    });
                }
            }
        }

        /// <summary>Renames of stored datasets wait here; a save waits for them first.</summary>
        public static readonly Debouncer saveDatasetDebouncer = new Debouncer(TimeSpan.FromMilliseconds(300));

        public sealed partial class OpenProjectModel
        {
            /// <summary>
            /// MemberwiseClone copies field references only, so arrays, maps and the list box
            /// controller stay shared with the original. A change must assign new values to fields
            /// and never mutate shared ones, or the original model changes too.
            /// </summary>
            internal OpenProjectModel With(Action<OpenProjectModel> change)
            {
                var copy = (OpenProjectModel)MemberwiseClone();
                change(copy);
                return copy;
            }
        }

        /// <summary>
        /// Starts with no stored datasets and nothing selected; the stored datasets are read when
        /// the LoadDialog message arrives.
        /// </summary>
        public static Update init(Unit unitVar) =>
            Tuple.Create(newDatasetModel(Array.Empty<StoredDataset>(), new SuperListBoxController()), Cmds.Empty);

        /// <summary>Shows the model's stored datasets in its list box.</summary>
        static void showStoredDatasets(OpenProjectModel model)
        {
            // Every model copy shares this controller, so its rows are edited in place rather than
            // replaced.
            var rows = model.storedDatasetsListBoxController.Rows;
            rows.Clear();
            rows.AddRange(model.storedDatasets.Select(dataset => new SuperListBoxItem(dataset.listBoxId, dataset, -1, 0, isSelectable: true)));
        }

        /// <summary>
        /// Keeps only the stored datasets and the list box controller from the caller; every other
        /// field starts empty, false or zero, and withStoredDatasets then adds the search provider.
        /// </summary>
        static OpenProjectModel newDatasetModel(StoredDataset[] storedDatasets, SuperListBoxController controller) =>
            withStoredDatasets(new OpenProjectModel(Array.Empty<IOpenedDatasetNode>(), SetModule.Empty<int>(), 0, false,
                MapModule.Empty<int, Tuple<string, string>>(), MapModule.Empty<int, Tuple<string, string>>(), false, "", false, false,
                FSharpOption<string>.None, new NodeStats(0, 0, 0), storedDatasets, FSharpOption<int>.None, controller,
                null, FSharpValueOption<Tuple<StoredDataset, string, LoadedDataset>>.ValueNone,
                FSharpValueOption<SuperListBoxItem[]>.ValueNone, FSharpValueOption<SuperListBoxItem[]>.ValueNone,
                FSharpValueOption<XerCatalog.ExportXerCatalogVM>.ValueNone), storedDatasets);

        /// <summary>The model with storedDatasets and their search, the open one kept selected.</summary>
        static OpenProjectModel withStoredDatasets(OpenProjectModel model, StoredDataset[] storedDatasets)
        {
            // Tracks the selection by dataset id, not by index, because the new array may order or
            // drop datasets differently; the old index must be valid for the old array.
            var selectedId = model.selectedStoredDatasetIdx == null ? FSharpOption<Guid>.None : model.storedDatasets[model.selectedStoredDatasetIdx.Value].id;
            // Example: dataset X is selected at index 2. If the dataset at index 0 is removed, X
            // moves to index 1 and the selection follows it there. If X itself is gone, FindIndex
            // gives -1 and nothing stays selected.
            var selected = Array.FindIndex(storedDatasets, dataset => selectedId != null && dataset.id == selectedId.Value);
            return model.With(m =>
            {
                m._storedDatasets = storedDatasets;
                m._storedDatasetsSearchProvider = new StoredDatasetsSearchProvider(storedDatasets);
                m._selectedStoredDatasetIdx = selected < 0 ? FSharpOption<int>.None : selected;
            });
        }

        /// <summary>
        /// Each list box id is the row's position in the read order: 0, 1, 2 and so on. Ids are not
        /// renumbered when a dataset is removed later, so they stay unique within one read.
        /// </summary>
        internal static StoredDataset[] readStoredDatasets(DatabaseMetadata database) =>
            Database.readDatasets(database).Select((row, index) => new StoredDataset(row.id, index, row.path, row.name, row.firstLoad, row.lastLoad)).ToArray();

        static OpenProjectModel busy(OpenProjectModel model, string message) =>
            model.With(m => { m._isBusy = true; m._processingMessage = message; });

        static OpenProjectModel idle(OpenProjectModel model) =>
            model.With(m => { m._isBusy = false; m._processingMessage = FSharpOption<string>.None; });

        /// <summary>
        /// Clears busy, the loaded dataset and the item lists of both follow-up dialogs, which
        /// closes whichever dialog was shown after a load.
        /// </summary>
        static OpenProjectModel withoutDialogs(OpenProjectModel model) => idle(model).With(m =>
        {
            m._loadedDataset = FSharpValueOption<Tuple<StoredDataset, string, LoadedDataset>>.ValueNone;
            m._unalignedActivityItems = FSharpValueOption<SuperListBoxItem[]>.ValueNone;
            m._rdaConversionItems = FSharpValueOption<SuperListBoxItem[]>.ValueNone;
        });

        /// <summary>
        /// Wraps a failure of background or picker work as an external message; updateModel only
        /// clears the busy state for it.
        /// </summary>
        static Msg errorOccurred(Exception error) => Msg.NewExternal(ExternalMsg.NewErrorOccurred(error));

        /// <summary>Runs work on the thread pool and dispatches its result, or ErrorOccurred when it throws.</summary>
        static Cmds background<T>(Func<Task<T>> work, Func<T, Msg> ofResult) =>
            Cmd.OfTask.either(FSharpFunc<Unit, Task<T>>.FromConverter(_ => Task.Run(work)), null,
                FSharpFunc<T, Msg>.FromConverter(result => ofResult(result)), FSharpFunc<Exception, Msg>.FromConverter(errorOccurred));

        /// <summary>Runs a picker on the dispatching (UI) thread and dispatches what was picked.</summary>
        static Cmds pick<T>(Func<FSharpOption<T>> picker, Func<FSharpOption<T>, Msg> ofPicked) =>
            Cmd.OfFunc.either(FSharpFunc<Unit, FSharpOption<T>>.FromConverter(_ => picker()), null,
                FSharpFunc<FSharpOption<T>, Msg>.FromConverter(picked => ofPicked(picked)), FSharpFunc<Exception, Msg>.FromConverter(errorOccurred));

        /// <summary>
        /// A cancelled or closed dialog gives None, which the BrowseForFilesCompleted case ignores;
        /// several files can be picked at once.
        /// </summary>
        static FSharpOption<string[]> pickFiles()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true, Filter = "XER files (*.xer)|*.xer|All files (*.*)|*.*" };
            return dialog.ShowDialog() == true ? dialog.FileNames : FSharpOption<string[]>.None;
        }

        /// <summary>
        /// Works the same way with a single folder; addPaths later reads only the folder's own .xer
        /// files, not those in its subfolders.
        /// </summary>
        static FSharpOption<string> pickFolder()
        {
            var dialog = new Microsoft.Win32.OpenFolderDialog();
            return dialog.ShowDialog() == true ? dialog.FolderName : FSharpOption<string>.None;
        }

        /// <summary>The snapshots under nodes, each active when neither it nor a node above it is inactive.</summary>
        internal static IEnumerable<(OpenedSnapshotNode snapshot, bool isActive)> snapshotsOf(IEnumerable<IOpenedDatasetNode> nodes, FSharpSet<int> inactiveNodes, bool isActive = true)
        {
            // Walks depth first, each node before its children, and each node inherits inactivity
            // from its ancestors. Example: with folder 1 in the inactive set, snapshot 3 inside
            // file 2 inside that folder comes out inactive, although only 1 is in the set.
            foreach (var node in nodes)
            {
                var nodeIsActive = isActive && !inactiveNodes.Contains(node.id);
                if (node is OpenedSnapshotNode snapshot)
                    yield return (snapshot, nodeIsActive);
                // Children of snapshot nodes are walked too, so any snapshot nested under another
                // snapshot also appears.
                foreach (var below in snapshotsOf(node.children, inactiveNodes, nodeIsActive))
                    yield return below;
            }
        }

        /// <summary>
        /// Pre-order: the node itself comes first, then each child's subtree in order.
        /// </summary>
        static IEnumerable<IOpenedDatasetNode> selfAndBelow(IOpenedDatasetNode node) =>
            node.children.SelectMany(selfAndBelow).Prepend(node);

        /// <summary>The nodes from a root down to the node id; empty when there is none.</summary>
        static IOpenedDatasetNode[] pathTo(IEnumerable<IOpenedDatasetNode> nodes, int id)
        {
            // Returns at the first match in depth-first order. Example: for folder 1 holding file
            // 2 holding snapshot 3, id 3 gives [1, 2, 3] and id 1 gives [1].
            foreach (var node in nodes)
            {
                var below = node.id == id ? Array.Empty<IOpenedDatasetNode>() : pathTo(node.children, id);
                if (node.id == id || below.Length > 0)
                    return below.Prepend(node).ToArray();
            }
            return Array.Empty<IOpenedDatasetNode>();
        }

        /// <summary>
        /// Drops the node with this id, at any depth, together with its whole subtree, rebuilding
        /// only folders and files on the way down. Other nodes keep their children untouched, and
        /// an unknown id leaves the tree's content as it was.
        /// </summary>
        static IOpenedDatasetNode[] without(IEnumerable<IOpenedDatasetNode> nodes, int id) =>
            nodes.Where(node => node.id != id).Select(node => node switch
            {
                OpenedFolderNode folder => folder with { children = without(folder.children, id) },
                OpenedFileNode file => file with { children = without(file.children, id) },
                _ => node,
            }).ToArray();

        /// <summary>The model with these nodes: their stats, and the dataset named after the first unless the user named it.</summary>
        static OpenProjectModel withNodes(OpenProjectModel model, IOpenedDatasetNode[] rootNodes, FSharpSet<int> inactiveNodes) => model.With(m =>
        {
            // Counts file nodes at every depth, all snapshots and the active snapshots; for
            // example, a folder with two files holding three snapshots, one of them inactive,
            // gives (2, 3, 2).
            m._rootNodes = rootNodes;
            m._inactiveNodes = inactiveNodes;
            var snapshots = snapshotsOf(rootNodes, inactiveNodes).ToArray();
            m._nodeStats = new NodeStats(rootNodes.SelectMany(selfAndBelow).Count(node => node is OpenedFileNode), snapshots.Length, snapshots.Count(s => s.isActive));
            // Once the name has been edited, or a stored dataset was opened, it stops following
            // the first root. A first root named Tower.xer gives Tower, and no roots give an empty
            // name.
            if (!m._hasNameBeenEdited)
                m._analysisSetName = rootNodes.Length == 0 ? "" : Path.GetFileNameWithoutExtension(rootNodes[0].name);
        });

        /// <summary>Adds the XER files and folders of XER files at paths, each file scanned for its projects.</summary>
        internal static OpenProjectModel addPaths(OpenProjectModel model, IEnumerable<string> paths)
        {
            // Copies the counter and the error maps to locals because scanFile updates them while
            // nodes are built; they are written back to the model at the end.
            var nextNodeId = model.nextNodeId;
            var storageErrors = model.storageErrors;
            var dataErrors = model.dataErrors;
            IOpenedDatasetNode scanFile(string path)
            {
                // Each file takes the next id, and its snapshots take the ids right after it.
                var id = nextNodeId++;
                // Parsing runs synchronously on the calling thread, and both callers reach
                // addPaths from inside background work.
                var catalog = XerCatalogParser.ParseFileCatalog(CancellationToken.None, new Drarotro.Cs.ActivityIdSet(), new Drarotro.Cs.ActivityStringsSet(), path);
                if (catalog.IsError)
                {
                    var error = Tuple.Create(Path.GetFileName(path), describe(catalog.ErrorValue));
                    // Missing or unopenable files become storage errors, and any other failure
                    // becomes a data error. The file is still added, as a node with no snapshots.
                    if (catalog.ErrorValue.IsFileNotFound || catalog.ErrorValue.IsFileOpenUnknown)
                        storageErrors = storageErrors.Add(id, error);
                    else
                        dataErrors = dataErrors.Add(id, error);
                    return new OpenedFileNode(id, path, Array.Empty<IOpenedDatasetNode>());
                }
                // Leaves out external stub projects; a project without a name gets an empty one.
                return new OpenedFileNode(id, path, catalog.ResultValue.projects.Where(project => !project.IsExternalStub)
                    .Select(project => (IOpenedDatasetNode)new OpenedSnapshotNode(nextNodeId++, path, project.XerId, project.ProjectId,
                        project.ProjectName.IsSome ? project.ProjectName.Value : "", project.DataDate.dateTime)).ToArray());
            }
            // Scans any path that is not a directory as a file, whether it exists or not. A folder
            // takes its id before its files, which are its own .xer files in sorted order. Example
            // with nextNodeId 5 and a folder holding a.xer (two projects) and b.xer (one): folder
            // 5, a 6, a's snapshots 7 and 8, b 9, b's snapshot 10, and nextNodeId ends at 11.
            var added = paths.Select(path => Directory.Exists(path)
                ? new OpenedFolderNode(nextNodeId++, path, Directory.GetFiles(path, "*.xer").Order().Select(scanFile).ToArray())
                : scanFile(path)).ToArray();
            // Appends the new roots after the existing ones and keeps the inactive set unchanged.
            return withNodes(model, model.rootNodes.Concat(added).ToArray(), model.inactiveNodes).With(m =>
            {
                m._nextNodeId = nextNodeId;
                m._storageErrors = storageErrors;
                m._dataErrors = dataErrors;
            });
        }

        /// <summary>
        /// Shows the busy model at once, while the work starts from the model as it was. The work's
        /// result is made idle and, when it arrives, replaces the whole model through completed.
        /// </summary>
        static Update addPathsInBackground(OpenProjectModel model, string[] paths) =>
            Tuple.Create(busy(model, "Reading the files"),
                background(() => Task.FromResult(idle(addPaths(model, paths))), added => Msg.NewOperationCompletedOrCanceled(added)));

        static Update setIsActive(OpenProjectModel model, int id, bool isActive)
        {
            // An id found in no tree changes nothing.
            var path = pathTo(model.rootNodes, id);
            if (path.Length == 0)
                return Tuple.Create(model, Cmds.Empty);
            var below = selfAndBelow(path[^1]).Select(node => node.id);
            // Turning a node on removes it, its subtree and every ancestor from the inactive set,
            // which opens the whole path down to it. Example: with file 2 inactive over snapshots
            // 3 and 4, turning 3 on removes 2, so 4 becomes active as well. Turning a node off
            // adds it and its subtree.
            var inactive = isActive ? model.inactiveNodes.Except(below.Concat(path.Select(node => node.id))) : model.inactiveNodes.Union(below);
            return Tuple.Create(withNodes(model, model.rootNodes, new FSharpSet<int>(inactive)), Cmds.Empty);
        }

        /// <summary>The stored dataset at index, its snapshots back as nodes (the ones it left out inactive).</summary>
        internal static OpenProjectModel openStoredDataset(ApplicationContext appCtx, OpenProjectModel model, int index)
        {
            // The index must be valid for the model's stored datasets.
            var stored = model.storedDatasets[index];
            var snapshots = Database.readDatasetSnapshots(appCtx.database, stored.id);
            var emptied = model.With(m =>
            {
                m._rootNodes = Array.Empty<IOpenedDatasetNode>();
                // Clears the roots and errors but keeps nextNodeId, so the reopened nodes get ids
                // that have never been used before.
                m._storageErrors = m._dataErrors = MapModule.Empty<int, Tuple<string, string>>();
            });
            // Scans each file named by the stored snapshots once, however many of its snapshots
            // were stored.
            var opened = addPaths(emptied, snapshots.Select(s => s.filePath).Distinct());
            // Keeps a snapshot active only when it was stored as active for that path and XER id.
            // Snapshots stored as inactive, and projects that were never stored, become inactive.
            var inactive = snapshotsOf(opened.rootNodes, opened.inactiveNodes)
                .Where(s => !snapshots.Contains((s.snapshot.path, s.snapshot.xerId, true))).Select(s => s.snapshot.id);
            // Sets the stored name after withNodes and marks it as edited, so later file additions
            // do not replace it with the first root's name.
            return withNodes(opened, opened.rootNodes, new FSharpSet<int>(inactive)).With(m =>
            {
                m._analysisSetName = stored.name;
                m._hasNameBeenEdited = true;
                m._selectedStoredDatasetIdx = index;
                m._isBusy = false;
                m._processingMessage = FSharpOption<string>.None;
            });
        }

        static Update openStoredDatasetInBackground(ApplicationContext appCtx, OpenProjectModel model, int listBoxId)
        {
            // Finds the stored dataset by list box id; an id with no dataset leaves the model
            // unchanged.
            var index = Array.FindIndex(model.storedDatasets, dataset => dataset.listBoxId == listBoxId);
            if (index < 0)
                return Tuple.Create(model, Cmds.Empty);
            return Tuple.Create(busy(model, "Opening " + model.storedDatasets[index].name),
                background(() => Task.FromResult(openStoredDataset(appCtx, model, index)), Msg.NewOperationCompleted));
        }

        /// <summary>The finished work's model; the dataset loads next when a quick load was asked for meanwhile.</summary>
        static Update completed(OpenProjectModel model, OpenProjectModel result) =>
            Tuple.Create(result, model.isQuickLoadRequested ? Cmd.OfFunc.result(Msg.LoadDataset) : Cmds.Empty);

        static Update rename(ApplicationContext appCtx, OpenProjectModel model, string name)
        {
            // The name counts as edited from now on, so adding files no longer renames the
            // dataset.
            var renamed = model.With(m => { m._analysisSetName = name; m._hasNameBeenEdited = true; });
            if (model.selectedStoredDatasetIdx == null)
                return Tuple.Create(renamed, Cmds.Empty);
            // Clones the array rather than changing it in place, because earlier model copies
            // share it; the new array reference also makes update rebuild the list box rows.
            var storedDatasets = (StoredDataset[])model.storedDatasets.Clone();
            var stored = storedDatasets[model.selectedStoredDatasetIdx.Value];
            storedDatasets[model.selectedStoredDatasetIdx.Value] = new StoredDataset(stored.id, stored.listBoxId, stored.path, name, stored.firstLoad, stored.lastLoad);
            // Debounces the database write: names A, Ab and Abc typed within 300 ms of each other
            // end up as a single write of Abc.
            saveDatasetDebouncer.Post(() => Database.renameDataset(appCtx.database, stored.id, name));
            return Tuple.Create(withStoredDatasets(renamed, storedDatasets), Cmds.Empty);
        }

        static Update loadDataset(OpenProjectModel model)
        {
            // Passes only active snapshots to the load, each identified by its file path and XER
            // id.
            var snapshots = snapshotsOf(model.rootNodes, model.inactiveNodes).Where(s => s.isActive)
                .Select(s => new SnapshotToLoad(s.snapshot.path, s.snapshot.xerId)).ToArray();
            // Reads the settings into locals before the task starts, so the load uses the model as
            // it stood at this message.
            var align = model.alignActivities;
            var name = model.analysisSetName;
            // Clears the quick-load flag so that a request is acted on once. A result that is not
            // Ok becomes LoadDatasetFailed, and a thrown exception becomes ErrorOccurred.
            return Tuple.Create(busy(model, "Loading the dataset").With(m => m._isQuickLoadRequested = false),
                background(() => Task.FromResult(DelayCalculation.loadDataset(snapshots, align, name)),
                    loaded => loaded.IsOk ? Msg.NewLoadDatasetSucceeded(loaded.ResultValue) : Msg.NewLoadDatasetFailed(loaded.ErrorValue)));
        }

        /// <summary>The failure in the errors of the file it names (of every node of that file).</summary>
        static OpenProjectModel loadFailed(OpenProjectModel model, LoadFailureInfo failure)
        {
            // Gives the error to every file node with the failed path, for example when the same
            // file was added twice; Map.Add replaces any earlier error under the same node id.
            var dataErrors = model.rootNodes.SelectMany(selfAndBelow).OfType<OpenedFileNode>().Where(file => file.path == failure.filePath)
                .Aggregate(model.dataErrors, (errors, file) => errors.Add(file.id, Tuple.Create(file.name, failure.reason)));
            return idle(model).With(m => m._dataErrors = dataErrors);
        }

        /// <summary>
        /// The indices of the loaded snapshots that the stored dataset datasetId already held
        /// (their unaligned activities were shown when it was loaded before).
        /// </summary>
        internal static Task<HashSet<int>> readExistingDatasetSnapshots(LoadedDataset loadedDataset, string databasePath, Guid datasetId) => Task.Run(() =>
        {
            // Counts a loaded snapshot as already stored when some stored row has the same file
            // path and project id; the result holds indices into loadedDataset.snapshots.
            var stored = Database.readDatasetSnapshots(new DatabaseMetadata(databasePath), datasetId);
            var snapshots = loadedDataset.snapshots.rawArrayUnsafe;
            return Enumerable.Range(0, snapshots.Length)
                .Where(i => stored.Any(s => s.filePath == snapshots[i].filePath && s.projectId == snapshots[i].projectId)).ToHashSet();
        });

        /// <summary>
        /// Stores the dataset (the open stored one, or a new one) with the model's snapshots, and
        /// gives the unaligned activities of each snapshot it did not hold before.
        /// </summary>
        internal static Task<SavedDataset> saveDatasetAfterDebounce(ApplicationContext appCtx, OpenProjectModel model, LoadedDataset loadedDataset, HashSet<int> storedSnapshots, Unit unitVar) => Task.Run(() =>
        {
            // The open stored dataset keeps its id, so the write updates that dataset; with none
            // open, a new id creates a new stored dataset.
            var id = model.selectedStoredDatasetIdx == null ? Guid.NewGuid() : model.storedDatasets[model.selectedStoredDatasetIdx.Value].id;
            // Stores the first root's path, or an empty path when there are no roots.
            var path = model.rootNodes.Length == 0 ? "" : model.rootNodes[0].path;
            var loadTime = DateTime.Now;
            // Writes every snapshot with its active flag, inactive ones included;
            // openStoredDataset reads these flags back to rebuild the active set. The returned
            // time becomes the dataset's first load.
            var firstLoad = Database.writeDataset(appCtx.database, id, model.analysisSetName, path, loadTime,
                snapshotsOf(model.rootNodes, model.inactiveNodes).Select(s => (s.snapshot.path, s.snapshot.xerId, s.isActive)));
            var unaligned = new Dictionary<int, int[]>();
            // Skips snapshots in storedSnapshots; every other snapshot in unalignedCounts gets an
            // entry, even when none of its activities is unaligned. Example: with counts for
            // snapshots 0 and 1 and snapshot 0 already stored, only snapshot 1 is examined.
            foreach (var (snapshot, _) in loadedDataset.unalignedCounts.Where(count => !storedSnapshots.Contains(count.Item1)))
            {
                var activities = loadedDataset.schedules.rawArrayUnsafe[snapshot].Activities.rawArrayUnsafe;
                // The stored values are activity indices within that snapshot's schedule.
                unaligned.Add(snapshot, Enumerable.Range(0, activities.Length).Where(i => isUnaligned(activities[i])).ToArray());
            }
            return Tuple.Create(new StoredDataset(id, 0, path, model.analysisSetName, firstLoad, loadTime), model.analysisSetName, loadedDataset, unaligned);
        });

        static Update showExportXerCatalogDialog(OpenProjectModel model)
        {
            // Keeps the view model in the model so the view can show it. The subscription wires
            // its CloseRequested event to CloseExportXerCatalogDialog and returns null, which
            // stands for F#'s unit.
            var catalog = new XerCatalog.ExportXerCatalogVM();
            return Tuple.Create(model.With(m => m._xerCatalogModel = catalog),
                Cmd.ofSub(FSharpFunc<FSharpFunc<Msg, Unit>, Unit>.FromConverter(dispatch =>
                {
                    catalog.CloseRequested += _ => dispatch.Invoke(Msg.CloseExportXerCatalogDialog);
                    return null;
                })));
        }

        /// <summary>The dialog's update; the list box shows the stored datasets that the update leaves.</summary>
        public static Update update(ApplicationContext appCtx, Msg msg, OpenProjectModel model)
        {
            // Wraps updateModel so that every message gets the same list box refresh.
            var updated = updateModel(appCtx, msg, model);
            // A reference comparison: only a new stored-dataset array triggers the rebuild, so
            // changes made to an array in place would not show.
            if (updated.Item1.storedDatasets != model.storedDatasets)
                showStoredDatasets(updated.Item1);
            return updated;
        }

        static Update updateModel(ApplicationContext appCtx, Msg msg, OpenProjectModel model)
        {
            // The first switch handles the cases with payloads by type pattern; cases without a
            // payload fall through to the tag switch below.
            switch (msg)
            {
                // None means the read produced no model, so only the busy state is cleared.
                case Msg.LoadDialogCompletedOrCanceled { Item: var opened }:
                    return Tuple.Create(opened == null ? idle(model) : opened.Value, Cmds.Empty);
                case Msg.BrowseForFilesCompleted { Item: var files }:
                    // A cancelled picker dispatches None, which changes nothing.
                    return files == null ? Tuple.Create(model, Cmds.Empty) : addPathsInBackground(model, files.Value);
                case Msg.BrowseForFolderCompleted { Item: var folder }:
                    return folder == null ? Tuple.Create(model, Cmds.Empty) : addPathsInBackground(model, new[] { folder.Value });
                case Msg.DropFiles { Item: var paths }:
                    return addPathsInBackground(model, paths);
                case Msg.RemoveNode { Item: var id }:
                    // Collects the ids of the node and its subtree; an unknown id gives none, and
                    // without then leaves the tree as it was.
                    var removed = pathTo(model.rootNodes, id).TakeLast(1).SelectMany(selfAndBelow).Select(node => node.id).ToArray();
                    // Drops the removed nodes' inactive flags and errors too, so no stale entry
                    // outlives its node.
                    return Tuple.Create(withNodes(model, without(model.rootNodes, id), new FSharpSet<int>(model.inactiveNodes.Except(removed))).With(m =>
                    {
                        m._storageErrors = removed.Aggregate(m._storageErrors, (errors, node) => errors.Remove(node));
                        m._dataErrors = removed.Aggregate(m._dataErrors, (errors, node) => errors.Remove(node));
                    }), Cmds.Empty);
                case Msg.SetNodeIsActive { Item1: var id, Item2: var isActive }:
                    return setIsActive(model, id, isActive);
                case Msg.SetSnapshotIsActive { Item1: var id, Item2: var isActive }:
                    return setIsActive(model, id, isActive);
                case Msg.OpenStoredDataset { id: var listBoxId }:
                    return openStoredDatasetInBackground(appCtx, model, listBoxId);
                case Msg.RemoveStoredDataset { Item: var listBoxId }:
                    // Single throws unless exactly one stored dataset has this list box id.
                    var toRemove = model.storedDatasets.Single(dataset => dataset.listBoxId == listBoxId);
                    return Tuple.Create(busy(model, "Removing " + toRemove.name),
                        background(() => Task.Run(() => { Database.removeDataset(appCtx.database, toRemove.id); return listBoxId; }), Msg.NewRemoveStoredDatasetCompleted));
                case Msg.RemoveStoredDatasetCompleted { Item: var listBoxId }:
                    // Removes the dataset from the list only after the database delete has
                    // finished; withStoredDatasets clears the selection if the removed dataset was
                    // the selected one.
                    return Tuple.Create(idle(withStoredDatasets(model, model.storedDatasets.Where(dataset => dataset.listBoxId != listBoxId).ToArray())), Cmds.Empty);
                case Msg.UpdateAnalysisSetName { Item: var name }:
                    return rename(appCtx, model, name);
                case Msg.LoadDatasetSucceeded { Item: var dataset }:
                    // Keeps the model busy while the loaded dataset is saved; the save's result
                    // leads to the unaligned-activities step.
                    return Tuple.Create(busy(model, "Saving the dataset"),
                        background(() => saveLoadedDataset(appCtx, model, dataset, null),
                            saved => Msg.NewShowUnalignedActivitiesDialog(saved.Item1, saved.Item2, saved.Item3, saved.Item4)));
                case Msg.LoadDatasetFailed { Item: var failure }:
                    return Tuple.Create(loadFailed(model, failure), Cmds.Empty);
                // This guarded case must stay above the plain one. With no unaligned activities,
                // the dialog is skipped and the flow continues as if it had been submitted.
                case Msg.ShowUnalignedActivitiesDialog shown when shown.unalignedActivities.Count == 0:
                    return continueAfterUnalignedActivitiesDialog(model.With(m => m._loadedDataset = Tuple.Create(shown.storedDataset, shown.datasetName, shown.dataset)), null);
                case Msg.ShowUnalignedActivitiesDialog:
                    return showUnalignedActivitiesDialog(msg, model, null);
                case Msg.SetShouldAlignActivities { shouldAlign: var shouldAlign }:
                    return Tuple.Create(model.With(m => m._alignActivities = shouldAlign), Cmds.Empty);
                case Msg.ShowRdaConversionDialog:
                    return showRdaConversionDialog(msg, model, null);
                case Msg.OperationCompleted { Item: var result }:
                    return completed(model, result);
                case Msg.OperationCompletedOrCanceled { Item: var result }:
                    // None, meaning the operation was cancelled, only clears the busy state.
                    return result == null ? Tuple.Create(idle(model), Cmds.Empty) : completed(model, result.Value);
                // Other external messages fall to the default case and leave the model unchanged.
                case Msg.External { Item: ExternalMsg.ErrorOccurred }:
                    return Tuple.Create(idle(model), Cmds.Empty);
            }
            switch (msg.Tag)
            {
                case 0: // LoadDialog
                    // Reads the stored datasets in the background; the idle model comes back
                    // through LoadDialogCompletedOrCanceled.
                    return Tuple.Create(busy(model, "Reading the stored datasets"),
                        background(() => Task.FromResult(FSharpOption<OpenProjectModel>.Some(idle(withStoredDatasets(model, readStoredDatasets(appCtx.database))))),
                            Msg.NewLoadDialogCompletedOrCanceled));
                case 2: // CancelDialog
                    // Does not close the dialog itself: it dispatches an external CloseDialog and
                    // leaves the model unchanged.
                    return Tuple.Create(model, Cmd.OfFunc.result(Msg.NewExternal(ExternalMsg.CloseDialog)));
                case 3: // BrowseForFiles
                    return Tuple.Create(model, pick<string[]>(pickFiles, Msg.NewBrowseForFilesCompleted));
                case 4: // BrowseForFolder
                    return Tuple.Create(model, pick<string>(pickFolder, Msg.NewBrowseForFolderCompleted));
                case 11: // OpenNewDataset
                    // Starts a blank dataset but keeps the same stored array and controller, so
                    // update does not rebuild the list box.
                    return Tuple.Create(newDatasetModel(model.storedDatasets, model.storedDatasetsListBoxController), Cmds.Empty);
                case 13: // RequestQuickLoad: open the stored dataset selected in the list and load it
                    // Takes the selection from the list box, not from the model's selected index.
                    var selected = model.storedDatasetsListBoxController.Rows.SelectedId;
                    if (selected == null)
                        return Tuple.Create(model, Cmds.Empty);
                    var opening = openStoredDatasetInBackground(appCtx, model, selected.Value);
                    // Sets the flag on the busy model, not on the model the background work
                    // started from, so the finished result arrives without it. completed therefore
                    // checks the current model's flag and dispatches LoadDataset.
                    return Tuple.Create(opening.Item1.With(m => m._isQuickLoadRequested = true), opening.Item2);
                case 17: // LoadDataset
                    return loadDataset(model);
                case 22: // CancelUnalignedActivities
                case 25: // CancelRdaConversion
                    return Tuple.Create(withoutDialogs(model), Cmds.Empty);
                case 23: // SubmitUnalignedActivities
                    var toAlign = model.loadedDataset;
                    // Aligns only when alignment is on and a dataset is loaded; otherwise the
                    // dataset goes on as it was.
                    return continueAfterUnalignedActivitiesDialog(!model.alignActivities || toAlign.IsNone ? model
                        : model.With(m => m._loadedDataset = Tuple.Create(toAlign.Value.Item1, toAlign.Value.Item2, alignUnalignedActivities(toAlign.Value.Item3) with { alignActivities = true })), null);
                case 26: // SubmitRdaConversion
                    // Requires a loaded dataset, because Value on ValueNone throws.
                    var (storedDataset, datasetName, dataset) = model.loadedDataset.Value;
                    // Clears the dialog state and hands the converted dataset to the program as
                    // DatasetLoaded.
                    return Tuple.Create(withoutDialogs(model),
                        Cmd.OfFunc.result(Msg.NewExternal(ExternalMsg.NewDatasetLoaded(storedDataset, datasetName, convertResourceDependentActivities(dataset)))));
                case 27: // ShowExportXerCatalogDialog
                    return showExportXerCatalogDialog(model);
                case 28: // CloseExportXerCatalogDialog
                    return Tuple.Create(model.With(m => m._xerCatalogModel = FSharpValueOption<XerCatalog.ExportXerCatalogVM>.ValueNone), Cmds.Empty);
                default: // External (the program acts on it), NoOp
                    return Tuple.Create(model, Cmds.Empty);
            }
        }
    }
}
