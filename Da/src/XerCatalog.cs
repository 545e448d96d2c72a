/*
 * The XER catalog wizard's view-model (ExportXerCatalogVM): its state and bound properties, the
 * scan of a folder's XER files for the milestones to pick from (scanMilestones) and the scan that
 * writes the catalog of the picked ones (writeCatalog); the milestone table's search provider, the
 * export path's browse command, and each command's link to the view-model.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using Microsoft.Win32;
using Drarotro;
using Drarotro.Cs;
using Controls;
using Da.Views;

namespace Da
{
    public static partial class XerCatalog
    {
        /// <summary>
        /// Carries a message written for the user, apart from Message: the scans throw it with
        /// texts such as a missing folder or a locked file, and Message only wraps that text in
        /// quotes after the type name.
        /// </summary>
        internal class ErrorMessageException : Exception
        {
            internal ErrorMessageException(string errorMessage)
            {
                ErrorMessage = errorMessage;
            }

            internal string ErrorMessage { get; }

            /// <summary>
            /// For an ErrorMessage of `Export failed` this yields `ErrorMessageException "Export
            /// failed"`, so logs show the type and the user text together.
            /// </summary>
            public override string Message => $"ErrorMessageException \"{ErrorMessage}\"";
        }

        public partial class BrowseExportPathCommand : ICommand
        {
            /// <summary>
            /// The view-model whose ExportPath the dialog reads as a starting folder and writes
            /// back on confirmation; Execute dereferences it without a check, so it must be set
            /// before the command can run.
            /// </summary>
            internal ExportXerCatalogVM vm;

            void ICommand.Execute(object param)
            {
                string initialDirectory;
                // Any exception while deriving the folder of the current export path just leaves
                // the dialog at its default folder instead of failing the command.
                try
                {
                    // An empty path is skipped, and a path whose folder no longer exists is
                    // skipped too. For example, ExportPath `C:\out\cat.xlsx` opens the dialog in
                    // `C:\out` only if that folder exists.
                    if (!string.Equals(vm.ExportPath, "") && Directory.Exists(Path.GetDirectoryName(vm.ExportPath)))
                    {
                        initialDirectory = Path.GetDirectoryName(vm.ExportPath);
                    }
                    else
                    {
                        initialDirectory = null;
                    }
                }
                catch (Exception)
                {
                    initialDirectory = null;
                }

                var dialog = new SaveFileDialog();
                dialog.DefaultExt = ".xlsx";
                dialog.Filter = "Excel Workbook|*.xlsx";
                // With the prompt off, picking an existing workbook does not ask for confirmation
                // here.
                dialog.OverwritePrompt = false;

                if (initialDirectory != null)
                {
                    dialog.InitialDirectory = initialDirectory;
                }

                // ShowDialog returns a nullable bool. Only a confirmed choice that yields at least
                // one file name replaces ExportPath, so Cancel keeps the old path. Assigning
                // through the property raises ExportPath and CanProceed.
                var result = dialog.ShowDialog();
                if (result.HasValue && result.Value && dialog.FileNames.Length > 0)
                {
                    vm.ExportPath = dialog.FileNames[0];
                }
            }
        }

        public partial class ExportXerCatalogVM : INotifyPropertyChanged
        {
            /// <summary>
            /// Turns the selected ID strings into bytes for the per-worker ActivityIdSet in
            /// writeCatalog, and is handed to BuildSortedList in both scans.
            /// </summary>
            internal Encoding encoding;
            /// <summary>
            /// Backing delegate for the explicitly implemented PropertyChanged event; every update
            /// helper raises through it and tolerates it being null.
            /// </summary>
            private PropertyChangedEventHandler propChanged;

            internal BrowseXerDirCommand browseXerDirCommand;
            internal BrowseExportPathCommand browseExportPathCommand;
            internal ProceedCommand proceedCommand;
            internal CancelCommand cancelCommand;
            internal EnterIdCommand enterIdCommand;
            internal RemoveIdCommand removeIdCommand;
            internal RemoveAllIdsCommand removeAllIdsCommand;
            internal SelectIdFromTableCommand selectIdFromTableCommand;
            /// <summary>
            /// Cancel, TryClose and TryExit all route cancellation of the running operation through
            /// this manager.
            /// </summary>
            internal Helpers.CancellationSessionManager cancellationManager;
            /// <summary>
            /// Drives ProceedButtonText, CanProceed and IsStep3Visible. Step 3 is the one that
            /// creates the catalog, and onXerDirectoryChanged drops any later step back to 2.
            /// </summary>
            internal int currentStep;
            internal string xerDirectory;
            internal bool includeSubDirectories;
            internal string exportPath;
            internal bool autoOpen;
            internal string enteredActivityId;
            /// <summary>
            /// EnterId and SelectIdFromTable add to this list only non-blank IDs not already
            /// present, compared by exact, case-sensitive string equality.
            /// </summary>
            internal ObservableCollection<string> selectedActivityIds;
            /// <summary>
            /// Holds -1 when nothing is selected, which RemoveId treats as nothing to remove.
            /// </summary>
            internal int selectedActivityIdIndex;
            internal SuperGridBoxController milestoneTableController;
            internal int percentComplete;
            internal string resultMessage;
            internal bool resultMessageIsError;
            internal bool isBusy;
            /// <summary>
            /// Set by TryClose while busy, so the close request is not lost while the operation is
            /// being cancelled.
            /// </summary>
            internal bool overallCloseRequested;
            /// <summary>
            /// Set by TryExit while busy, the same way as overallCloseRequested.
            /// </summary>
            internal bool exitRequested;
            internal FSharpValueOption<Task> pendingOperation;
            /// <summary>
            /// Stays empty until updateStep2MilestonesTable stores a scanned list;
            /// SelectIdFromTable does nothing while it is empty.
            /// </summary>
            internal FSharpValueOption<ActivityStringsSortedList> sortedActivityStringsList;
            /// <summary>
            /// Exposed through MilestonesTableSearchProvider, which turns an empty value into null.
            /// </summary>
            internal FSharpValueOption<ISuperSearchBoxProvider> milestonesTableSearchProvider;

            public ProceedCommand ProceedCommand => proceedCommand;
            public CancelCommand CancelCommand => cancelCommand;
            public EnterIdCommand EnterIdCommand => enterIdCommand;
            public RemoveIdCommand RemoveIdCommand => removeIdCommand;
            public RemoveAllIdsCommand RemoveAllIdsCommand => removeAllIdsCommand;
            public SelectIdFromTableCommand SelectIdFromTableCommand => selectIdFromTableCommand;

            /// <summary>
            /// Asks the manager to cancel the current session; the running scan sees this through
            /// its CancellationToken.
            /// </summary>
            public void Cancel()
            {
                cancellationManager.TryCancelCurrentSession();
            }

            /// <summary>
            /// While an operation runs, this records the request, cancels, and returns false so the
            /// caller keeps the window open. When idle it returns true and changes nothing.
            /// </summary>
            public bool TryClose()
            {
                if (isBusy)
                {
                    overallCloseRequested = true;
                    Cancel();
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Same pattern as TryClose, but records an exit request instead of a close request.
            /// </summary>
            public bool TryExit()
            {
                if (isBusy)
                {
                    exitRequested = true;
                    Cancel();
                    return false;
                }
                return true;
            }

            /// <summary>
            /// The typed ID is added only if it is not blank and not already listed. The text box
            /// is cleared afterwards in every case, even when the ID was rejected as a duplicate.
            /// </summary>
            public void EnterId()
            {
                if (!string.IsNullOrWhiteSpace(enteredActivityId)
                    && !selectedActivityIds.Contains(enteredActivityId))
                {
                    selectedActivityIds.Add(enteredActivityId);
                }
                updateEnteredActivityId("");
            }

            /// <summary>
            /// Removes the selected entry and keeps a sensible selection. The guard on a negative
            /// index makes the call harmless when nothing is selected.
            /// </summary>
            public void RemoveId()
            {
                var index = selectedActivityIdIndex;
                if (index >= 0) selectedActivityIds.RemoveAt(index); // empty list -> index = -1 -> no-op
                // If an entry still sits at the old position, the index is re-applied so the view
                // selects it. With [a,b,c] and index 1, b goes and c becomes selected at index 1.
                if (index < selectedActivityIds.Count)
                {
                    updateSelectedActivityIdIndex(index); // removing an item changes the selected index
                }
                else if (selectedActivityIds.Count > 0)
                {
                    updateSelectedActivityIdIndex(index - 1);
                }
            }

            /// <summary>
            /// Clears the list but leaves selectedActivityIdIndex untouched.
            /// </summary>
            public void RemoveAllIds() => selectedActivityIds.Clear();

            /// <summary>
            /// Translates the table's selected row into an ID. Rows are created with their
            /// sorted-list index as the handle, so the handle is passed straight to
            /// AllocateActivityId. Blank results and duplicates are ignored, matching EnterId.
            /// </summary>
            public void SelectIdFromTable()
            {
                if (sortedActivityStringsList.IsSome)
                {
                    var selectedId = milestoneTableController.Rows.SelectedId;
                    if (selectedId.HasValue)
                    {
                        var sortedList = sortedActivityStringsList.Item;
                        var activityId = sortedList.AllocateActivityId(selectedId.Value);
                        if (!string.IsNullOrWhiteSpace(activityId)
                            && !selectedActivityIds.Contains(activityId))
                        {
                            selectedActivityIds.Add(activityId);
                        }
                    }
                }
            }

            // Step num stuff

            public string ProceedButtonText
            {
                // Step 3 offers the final action; every earlier step offers the move to step 3.
                get
                {
                    switch (currentStep)
                    {
                        case 3:
                            return "Create Catalog";
                        default:
                            return "Go to Step 3";
                    }
                }
            }

            public bool CanProceed
            {
                // In step 3 proceeding is always allowed. Before that, both the XER folder and the
                // export path must be non-empty. This is why the XerDirectory and ExportPath
                // setters, and updateStep, raise CanProceed.
                get
                {
                    switch (currentStep)
                    {
                        case 3:
                            return true;
                        default:
                            return !string.IsNullOrEmpty(XerDirectory)
                                && !string.IsNullOrEmpty(ExportPath);
                    }
                }
            }

            // Step 1

            event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
            {
                // An explicit implementation, so handlers reach this only through
                // INotifyPropertyChanged; they are stored in propChanged.
                add => propChanged += value;
                remove => propChanged -= value;
            }

            /// <summary>The directory of .xers to scan for milestones</summary>
            public string XerDirectory
            {
                get => xerDirectory;
                // Acts only on a real change. After both notifications it calls
                // onXerDirectoryChanged, which may reset the step and the export path.
                set
                {
                    if (!string.Equals(value, xerDirectory))
                    {
                        xerDirectory = value;
                        propChanged?.Invoke(this, new PropertyChangedEventArgs("XerDirectory"));
                        propChanged?.Invoke(this, new PropertyChangedEventArgs("CanProceed"));
                        onXerDirectoryChanged();
                    }
                }
            }

            /// <summary>Whether to scan subdirectories in the .xers folder</summary>
            public bool IncludeSubDirectories
            {
                get => includeSubDirectories;
                set
                {
                    if (value != includeSubDirectories)
                    {
                        includeSubDirectories = value;
                        propChanged?.Invoke(this, new PropertyChangedEventArgs("IncludeSubDirectories"));
                    }
                }
            }

            public BrowseXerDirCommand BrowseXerDirectoryCommand => browseXerDirCommand;

            // Step 2

            /// <summary>The full path of the XLSX to export to</summary>
            public string ExportPath
            {
                get => exportPath;
                // The setter filters out unchanged values, but updateExportPath itself does not.
                // Internal callers such as onXerDirectoryChanged therefore always raise ExportPath
                // and CanProceed.
                set
                {
                    if (!string.Equals(value, exportPath))
                    {
                        updateExportPath(value);
                    }
                }
            }

            /// <summary>Whether to open the result after exporting</summary>
            public bool AutoOpen
            {
                get => autoOpen;
                // Unlike the string setters, this one does not compare first, so assigning the
                // same value still raises AutoOpen.
                set => updateAutoOpen(value);
            }

            public BrowseExportPathCommand BrowseExportPathCommand => browseExportPathCommand;

            // Step 3

            public bool IsStep3Visible => currentStep >= 3;

            public string EnteredActivityId
            {
                get => enteredActivityId;
                set
                {
                    if (!string.Equals(value, enteredActivityId))
                    {
                        updateEnteredActivityId(value);
                    }
                }
            }

            public int SelectedActivityIdIndex
            {
                get => selectedActivityIdIndex;
                set
                {
                    if (value != selectedActivityIdIndex)
                    {
                        updateSelectedActivityIdIndex(value);
                    }
                }
            }

            public ObservableCollection<string> SelectedActivityIds => selectedActivityIds;

            public ISuperSearchBoxProvider MilestonesTableSearchProvider
            {
                get
                {
                    // Gives the bound search box null until a scan has built the milestone table,
                    // and the provider after that.
                    return UtilFs.ValueOption.getOrElse<ISuperSearchBoxProvider>(null, milestonesTableSearchProvider);
                }
            }

            public SuperGridBoxController MilestoneTableController => milestoneTableController;

            // Start

            public int PercentComplete
            {
                get => percentComplete;
                set => updatePercentComplete(value);
            }

            public bool IsBusy
            {
                get => isBusy;
                set => updateIsBusy(value);
            }

            public string ResultMessage
            {
                get => resultMessage;
                set => updateResultMessage(value);
            }

            public bool ResultMessageIsError
            {
                get => resultMessageIsError;
                set => updateResultMessageIsError(value);
            }

            public event Action<bool> CloseRequested;

            // Some private helpers for the VM to update its public props

            internal void updateStep(int newStep)
            {
                currentStep = newStep;
                propChanged?.Invoke(this, new PropertyChangedEventArgs("ProceedButtonText"));
                propChanged?.Invoke(this, new PropertyChangedEventArgs("CanProceed"));
                propChanged?.Invoke(this, new PropertyChangedEventArgs("IsStep2Visible"));
                propChanged?.Invoke(this, new PropertyChangedEventArgs("IsStep3Visible"));
            }

            internal void updateIsBusy(bool newIsBusy)
            {
                isBusy = newIsBusy;
                propChanged?.Invoke(this, new PropertyChangedEventArgs("IsBusy"));
            }

            internal void updateEnteredActivityId(string newEnteredActivityId)
            {
                enteredActivityId = newEnteredActivityId;
                propChanged?.Invoke(this, new PropertyChangedEventArgs("EnteredActivityId"));
            }

            internal void updateSelectedActivityIdIndex(int newSelectedActivityIdIndex)
            {
                selectedActivityIdIndex = newSelectedActivityIdIndex;
                propChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedActivityIdIndex"));
            }

            internal void updateMilestonesTableSearchProvider(FSharpValueOption<ISuperSearchBoxProvider> newMilestonesTableSearchProvider)
            {
                milestonesTableSearchProvider = newMilestonesTableSearchProvider;
                propChanged?.Invoke(this, new PropertyChangedEventArgs("MilestonesTableSearchProvider"));
            }

            internal void updatePercentComplete(int newPercentComplete)
            {
                percentComplete = newPercentComplete;
                propChanged?.Invoke(this, new PropertyChangedEventArgs("PercentComplete"));
            }

            internal void updateResultMessage(string newResultMessage)
            {
                resultMessage = newResultMessage;
                propChanged?.Invoke(this, new PropertyChangedEventArgs("ResultMessage"));
            }

            internal void updateResultMessageIsError(bool newResultMessageIsError)
            {
                resultMessageIsError = newResultMessageIsError;
                propChanged?.Invoke(this, new PropertyChangedEventArgs("ResultMessageIsError"));
            }

            internal void updateExportPath(string newExportPath)
            {
                exportPath = newExportPath;
                propChanged?.Invoke(this, new PropertyChangedEventArgs("ExportPath"));
                propChanged?.Invoke(this, new PropertyChangedEventArgs("CanProceed"));
            }

            internal void updateAutoOpen(bool newAutoOpen)
            {
                autoOpen = newAutoOpen;
                propChanged?.Invoke(this, new PropertyChangedEventArgs("AutoOpen"));
            }

            /// <summary>
            /// The error flag is set before the message, so when the ResultMessage change is raised
            /// the flag already matches it. updateSuccessMessage uses the same order.
            /// </summary>
            internal void updateErrorMessage(string msg)
            {
                updateResultMessageIsError(true);
                updateResultMessage(msg);
            }

            internal void updateSuccessMessage(string msg)
            {
                updateResultMessageIsError(false);
                updateResultMessage(msg);
            }

            /// <summary>
            /// Appends the sorted list's matches for searchText to output. MilestoneSearchProvider
            /// clears output before each call, so only the latest matches remain.
            /// </summary>
            internal void searchMilestonesTable(ActivityStringsSortedList sortedList, List<int> output, string searchText)
            {
                sortedList.Search(searchText, output);
            }

            /// <summary>
            /// Installs a fresh scan result in the milestone table. It stores the list for
            /// SelectIdFromTable, creates a search provider over it with one reused handle buffer,
            /// resets columns and rows, attaches the new data source, and adds one row per entry of
            /// OrderedIndices.
            /// </summary>
            internal void updateStep2MilestonesTable(int numProjects, ActivityStringsSortedList sortedStringsList)
            {
                sortedActivityStringsList = FSharpValueOption<ActivityStringsSortedList>.NewValueSome(sortedStringsList);

                var idBuffer = new List<int>();
                updateMilestonesTableSearchProvider(
                    FSharpValueOption<ISuperSearchBoxProvider>.NewValueSome(
                        new MilestoneSearchProvider(this, sortedStringsList, idBuffer)));

                // Columns and rows left from an earlier scan are dropped before the new data
                // source is attached.
                milestoneTableController.ClearColumns();
                milestoneTableController.Rows.Clear();

                milestoneTableController.DataSource = new MilestoneTableDataSource(sortedStringsList);

                // The third header embeds the scanned project total. For numProjects 1234 it reads
                // `# Projects`, a line break, then `(of 1,234)` (grouping depends on the current
                // culture). The no-break space keeps `of` and the number on one line.
                milestoneTableController.AddColumns(new[]
                {
                    new SuperGridBoxColumn(0, "ID", 0, 150d),
                    new SuperGridBoxColumn(1, "Name", 0, 478d),
                    new SuperGridBoxColumn(2, $"# Projects{Environment.NewLine}(of\u00A0{numProjects:N0})", 1, 92d),
                });
                // Each row's handle is its index in the sorted list. Search results and
                // SelectIdFromTable use the same handles.
                milestoneTableController.Rows.AddRange(
                    sortedStringsList.OrderedIndices
                        .Select(idx => new SuperListBoxItem(idx, "", -1, 0, true, false, false, false, false)));
            }

            /// <summary>
            /// Once past step 2, choosing another XER folder returns to step 2, clears the result
            /// message and empties the export path. CanProceed then stays false until a new export
            /// path is chosen.
            /// </summary>
            internal void onXerDirectoryChanged()
            {
                if (currentStep > 2)
                {
                    updateStep(2);
                    updateSuccessMessage("");
                    updateExportPath("");
                }
            }

            /// <summary>
            /// Lists the .xer files, parses them in parallel into per-worker string sets, merges
            /// those sets and sorts them. Returns the sorted list with the total projects found in
            /// the files that parsed. It reads xerDirectory, includeSubDirectories and encoding
            /// directly from the fields.
            /// </summary>
            private (ActivityStringsSortedList, int) scanMilestones(CancellationToken token, IProgress<int> progress)
            {
                string[] files;
                try
                {
                    // Each listing failure is turned into an ErrorMessageException with a user
                    // text. Catch order matters: DirectoryNotFoundException is itself an
                    // IOException, so it must come before the IOException clauses, and the
                    // filtered clause must come before the plain one.
                    files = Directory.GetFiles(xerDirectory, "*.xer",
                        includeSubDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                }
                catch (DirectoryNotFoundException)
                {
                    throw new ErrorMessageException("Export failed: could not find the specified .xers folder.");
                }
                catch (UnauthorizedAccessException)
                {
                    throw new ErrorMessageException("Export failed: insufficient permission to scan the specified folder for .xers.");
                }
                catch (IOException e) when ((e.HResult & 0xFFFF) == 0x20) // ERROR_SHARING_VIOLATION
                {
                    throw new ErrorMessageException("Export failed: one or more of the .xers is currently locked by another application.");
                }
                catch (IOException)
                {
                    throw new ErrorMessageException("Export failed: the .xer folder could not be scanned for an unknown reason; please contact Belrovel.");
                }
                catch (Exception)
                {
                    throw new ErrorMessageException("Export failed: the .xer folder could not be scanned for an unknown reason; please contact Belrovel.");
                }

                // The count is kept as a double for percentage arithmetic. filesProcessed is one
                // shared counter that every worker passes to reportProgress.
                var totalFiles = (double)files.Length;
                var filesProcessed = new FSharpRef<int>(0);

                // Results are indexed by file position, so each worker writes only the slots of
                // its own range and no lock is needed.
                var results = new (string, FSharpResult<int, XerCatalogParser.ParseFileCatalogError>)[files.Length];
                // A pool of string sets. A partition starts with a set left by a finished
                // partition when one is available, and returns its set when it ends. Later
                // partitions thus continue existing sets instead of adding new ones to merge.
                var stringsSets = new ConcurrentStack<ActivityStringsSet>();

                // Leaves one processor free but never drops below one worker: 8 processors give 7
                // workers, 1 processor gives 1.
                var options = new ParallelOptions
                {
                    CancellationToken = token,
                    MaxDegreeOfParallelism = Math.Max(1, Environment.ProcessorCount - 1),
                };
                // Partitioner.Create throws when the upper bound is not above the lower one, so an
                // empty folder skips the loop entirely.
                if (files.Length > 0)
                {
                    var rangePartitioner = Partitioner.Create(0, files.Length);
                    // Each partition's range is a tuple where Item1 is inclusive and Item2
                    // exclusive.
                    Parallel.ForEach<Tuple<int, int>, ActivityStringsSet>(rangePartitioner, options,
                        () => stringsSets.TryPop(out var popped) ? popped : new ActivityStringsSet(),
                        (range, _, _, set) =>
                        {
                            // Progress is batched in groups of 16 files, and the remainder is
                            // reported when the range ends. A 40-file range reports 16, 16, then
                            // 8.
                            var filesCountBeforeProgressReport = 0;
                            for (var i = range.Item1; i < range.Item2; i++)
                            {
                                var file = files[i];
                                var result = XerCatalogParser.ParseMilestoneStrings(token, set, file);
                                results[i] = (file, result);
                                filesCountBeforeProgressReport++;
                                if (filesCountBeforeProgressReport % 16 == 0)
                                {
                                    reportProgress(progress, files, totalFiles, filesProcessed, filesCountBeforeProgressReport);
                                    filesCountBeforeProgressReport = 0;
                                }
                            }
                            if (filesCountBeforeProgressReport > 0)
                            {
                                reportProgress(progress, files, totalFiles, filesProcessed, filesCountBeforeProgressReport);
                            }
                            return set;
                        },
                        stringsSets.Push);
                }
                // Also covers an empty folder, where no parallel loop ran to observe the
                // cancellation.
                token.ThrowIfCancellationRequested();

                ActivityStringsSet collectedStringsSet;
                // With no files, no set was ever pushed, so an empty set stands in. Otherwise the
                // first pooled set absorbs the rest.
                if (stringsSets.Count == 0)
                {
                    collectedStringsSet = new ActivityStringsSet();
                }
                else
                {
                    var partialStringsSets = stringsSets.ToArray();
                    var combinedSet = partialStringsSets[0];
                    for (var i = 1; i < partialStringsSets.Length; i++)
                    {
                        combinedSet.AddRange(partialStringsSets[i]);
                        partialStringsSets[i] = null; // Free memory sooner
                    }
                    collectedStringsSet = combinedSet;
                }

                // Files that failed to parse count as zero projects; only successful results add
                // their count.
                var numProjects = results.Sum(r => r.Item2.IsOk ? r.Item2.ResultValue : 0);

                token.ThrowIfCancellationRequested();
                // The file phase reports progress through reportProgress. The sort is bracketed by
                // 90 and 99, leaving any final value to the caller.
                progress.Report(90);
                var sortedList = collectedStringsSet.BuildSortedList(token, encoding, true);
                progress.Report(99);
                return (sortedList, numProjects);
            }

            /// <summary>
            /// Runs the same folder scan as scanMilestones, but also has the parser gather the
            /// catalog rows for the selected IDs, then exports the workbook. It takes the folder,
            /// options and IDs as parameters instead of reading the fields, though it still reads
            /// encoding. It returns the sorted list and the project total.
            /// </summary>
            private (ActivityStringsSortedList, int) writeCatalog(
                CancellationToken token, IProgress<int> progress, bool includeSubDirectories, string exportPath,
                string[] selectedActivityIds, string xerDirectory, string baseDirectory)
            {
                string[] files;
                try
                {
                    files = Directory.GetFiles(xerDirectory, "*.xer",
                        includeSubDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                }
                catch (DirectoryNotFoundException)
                {
                    throw new ErrorMessageException("Export failed: could not find the specified .xers folder.");
                }
                catch (UnauthorizedAccessException)
                {
                    throw new ErrorMessageException("Export failed: insufficient permission to scan the specified folder for .xers.");
                }
                catch (IOException e) when ((e.HResult & 0xFFFF) == 0x20) // ERROR_SHARING_VIOLATION
                {
                    throw new ErrorMessageException("Export failed: one or more of the .xers is currently locked by another application.");
                }
                catch (IOException)
                {
                    throw new ErrorMessageException("Export failed: the .xer folder could not be scanned for an unknown reason; please contact Belrovel.");
                }
                catch (Exception)
                {
                    throw new ErrorMessageException("Export failed: the .xer folder could not be scanned for an unknown reason; please contact Belrovel.");
                }

                var totalFiles = (double)files.Length;
                var filesProcessed = new FSharpRef<int>(0);

                var results = new (string, FSharpResult<XerCatalogParser.FileCatalog, XerCatalogParser.ParseFileCatalogError>)[files.Length];
                var stringsSets = new ConcurrentStack<ActivityStringsSet>();

                var options = new ParallelOptions
                {
                    CancellationToken = token,
                    MaxDegreeOfParallelism = Math.Max(1, Environment.ProcessorCount - 1),
                };
                if (files.Length > 0)
                {
                    var rangePartitioner = Partitioner.Create(0, files.Length);
                    Parallel.ForEach<Tuple<int, int>, (ActivityIdSet, ActivityStringsSet)>(rangePartitioner, options,
                        () =>
                        {
                            // Each partition builds its own ActivityIdSet from the selected IDs,
                            // encoded with the view-model's encoding, so no worker shares it with
                            // another. Unlike the string sets, these are not pooled: localFinally
                            // pushes back only the string set.
                            var allocatedIds = new ActivityIdSet();

                            // Allocate the ids
                            for (var i = 0; i < selectedActivityIds.Length; i++)
                            {
                                var idStr = selectedActivityIds[i];
                                allocatedIds.Add(encoding.GetBytes(idStr).AsSpan());
                            }

                            var set = stringsSets.TryPop(out var popped) ? popped : new ActivityStringsSet();

                            return (allocatedIds, set);
                        },
                        (range, _, _, local) =>
                        {
                            var (allocatedIds, set) = local;
                            var filesCountBeforeProgressReport = 0;
                            for (var i = range.Item1; i < range.Item2; i++)
                            {
                                var file = files[i];
                                var result = XerCatalogParser.ParseFileCatalog(token, allocatedIds, set, file);
                                results[i] = (file, result);
                                filesCountBeforeProgressReport++;
                                if (filesCountBeforeProgressReport % 16 == 0)
                                {
                                    reportProgress(progress, files, totalFiles, filesProcessed, filesCountBeforeProgressReport);
                                    filesCountBeforeProgressReport = 0;
                                }
                            }
                            if (filesCountBeforeProgressReport > 0)
                            {
                                reportProgress(progress, files, totalFiles, filesProcessed, filesCountBeforeProgressReport);
                            }
                            return (allocatedIds, set);
                        },
                        local => stringsSets.Push(local.Item2));
                }
                token.ThrowIfCancellationRequested();

                ActivityStringsSet collectedStringsSet;
                if (stringsSets.Count == 0)
                {
                    collectedStringsSet = new ActivityStringsSet();
                }
                else
                {
                    var partialStringsSets = stringsSets.ToArray();
                    var combinedSet = partialStringsSets[0];
                    for (var i = 1; i < partialStringsSets.Length; i++)
                    {
                        combinedSet.AddRange(partialStringsSets[i]);
                        partialStringsSets[i] = null; // Free memory sooner
                    }
                    collectedStringsSet = combinedSet;
                }

                // Here a successful result is a FileCatalog, and its projects array's length is
                // what counts toward the total.
                var numProjects = results.Sum(r => r.Item2.IsOk ? r.Item2.ResultValue.projects.Length : 0);
                token.ThrowIfCancellationRequested();
                // Progress stops at 80 and 90 around the sort, leaving the last stretch for the
                // workbook export before 99.
                progress.Report(80);
                var sortedList = collectedStringsSet.BuildSortedList(token, encoding, true);
                progress.Report(90);

                // Decides whether any file sits below the chosen folder. Removing the name, `.xer`
                // and one separator from the path should leave the folder itself. With folder
                // `C:\x`, `C:\x\a.xer` leaves length 4 (not deeper), while `C:\x\sub\a.xer` leaves
                // 8, which is more than 4.
                var hasSubfolderFiles = false;
                var fileNames = new string[results.Length];
                for (var j = 0; j < fileNames.Length; j++)
                {
                    var xerPath = results[j].Item1;
                    string name;
                    try
                    {
                        var fileName = Path.GetFileNameWithoutExtension(xerPath);
                        hasSubfolderFiles = hasSubfolderFiles
                            || xerPath.Length - fileName.Length - ".xer".Length - 1 > xerDirectory.Length;
                        name = fileName;
                    }
                    catch (Exception)
                    {
                        hasSubfolderFiles = true;
                        name = xerPath;
                    }
                    fileNames[j] = name;
                }

                // fileNames is built in the same order as results, so entry j names the file of
                // results[j].
                exportWorkbook<XerCatalogParser.ParseFileCatalogError>(token, hasSubfolderFiles, fileNames, baseDirectory, results, exportPath);
                progress.Report(99);

                return (sortedList, numProjects);
            }
        }

        /// <summary>
        /// Serves the milestone table's search box synchronously. Each query clears and refills the
        /// one buffer shared with updateStep2MilestonesTable and returns that buffer itself.
        /// Returned handles therefore stay valid only until the next query refills it.
        /// </summary>
        internal sealed class MilestoneSearchProvider : ISuperSearchBoxProvider
        {
            private readonly ExportXerCatalogVM vm;
            private readonly ActivityStringsSortedList sortedStringsList;
            private readonly List<int> idBuffer;

            public MilestoneSearchProvider(ExportXerCatalogVM vm, ActivityStringsSortedList sortedStringsList, List<int> idBuffer)
            {
                this.vm = vm;
                this.sortedStringsList = sortedStringsList;
                this.idBuffer = idBuffer;
            }

            /// <summary>
            /// Completes at once with the matching handles, their count and the Milestones handle
            /// type. It echoes searchText and operationId so the caller can pair the reply with its
            /// request.
            /// </summary>
            ValueTask<(IEnumerable<int>, int, SuperSearchProvidedHandleTypes, string, TOperationId)> ISuperSearchBoxProvider.GetFilteredInHandles<TOperationId>(string searchText, TOperationId operationId)
            {
                idBuffer.Clear();
                vm.searchMilestonesTable(sortedStringsList, idBuffer, searchText);
                return ValueTask.FromResult<(IEnumerable<int>, int, SuperSearchProvidedHandleTypes, string, TOperationId)>(
                    (idBuffer, idBuffer.Count, SuperSearchProvidedHandleTypes.Milestones, searchText, operationId));
            }
        }

        public partial class BrowseXerDirCommand : ICommand
        {
            /// <summary>
            /// The view-model this command acts on.
            /// </summary>
            internal ExportXerCatalogVM vm;
        }

        public partial class CancelCommand : ICommand
        {
            /// <summary>
            /// The view-model this command acts on.
            /// </summary>
            internal ExportXerCatalogVM vm;
        }

        public partial class EnterIdCommand : ICommand
        {
            /// <summary>
            /// The view-model this command acts on.
            /// </summary>
            internal ExportXerCatalogVM vm;
        }

        public partial class ProceedCommand : ICommand
        {
            /// <summary>
            /// The view-model this command acts on.
            /// </summary>
            internal ExportXerCatalogVM vm;
        }

        public partial class RemoveAllIdsCommand : ICommand
        {
            /// <summary>
            /// The view-model this command acts on.
            /// </summary>
            internal ExportXerCatalogVM vm;
        }

        public partial class RemoveIdCommand : ICommand
        {
            /// <summary>
            /// The view-model this command acts on.
            /// </summary>
            internal ExportXerCatalogVM vm;
        }

        public partial class SelectIdFromTableCommand : ICommand
        {
            /// <summary>
            /// The view-model this command acts on.
            /// </summary>
            internal ExportXerCatalogVM vm;
        }
    }
}
