/*
 * The parts of the XER catalog wizard that XerCatalog.cs leaves out: the view-model's
 * constructor, its run of a step (scan for milestones, or create the catalog) on a worker with
 * progress and cancellation, the milestone table's cells, and the wizard's commands. The
 * commands are always executable: the window binds the buttons' enabled state to CanProceed and
 * IsBusy, which the view-model raises.
 */
using System;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using Microsoft.Win32;
using Drarotro;
using Drarotro.Cs;
using Controls;

namespace Da
{
    public static partial class XerCatalog
    {
        public partial class ExportXerCatalogVM
        {
            /// <summary>
            /// Each command gets a back-reference to this view-model. The wizard starts at step 1
            /// with empty paths and texts, no chosen ids and no selected index (-1).
            /// </summary>
            public ExportXerCatalogVM()
            {
                encoding = XerParsingHelpers.xerEncoding;
                browseXerDirCommand = new BrowseXerDirCommand { vm = this };
                browseExportPathCommand = new BrowseExportPathCommand { vm = this };
                proceedCommand = new ProceedCommand { vm = this };
                cancelCommand = new CancelCommand { vm = this };
                enterIdCommand = new EnterIdCommand { vm = this };
                removeIdCommand = new RemoveIdCommand { vm = this };
                removeAllIdsCommand = new RemoveAllIdsCommand { vm = this };
                selectIdFromTableCommand = new SelectIdFromTableCommand { vm = this };
                cancellationManager = new Helpers.CancellationSessionManager();
                currentStep = 1;
                xerDirectory = "";
                exportPath = "";
                enteredActivityId = "";
                selectedActivityIds = new ObservableCollection<string>();
                selectedActivityIdIndex = -1;
                milestoneTableController = new SuperGridBoxController();
                resultMessage = "";
            }

            /// <summary>Step 2 (the workbook path) shows once a folder has been chosen.</summary>
            public bool IsStep2Visible => currentStep >= 2;

            /// <summary>
            /// Step 1/2: scans the folder's milestones into the table and goes to step 3. Step 3:
            /// writes the catalog of the chosen ids and opens it when AutoOpen is on.
            /// </summary>
            internal async Task proceed()
            {
                // The session's token cancels both the worker's start and its work, and `using`
                // ends the session whatever way proceed exits.
                using var session = cancellationManager.StartSession();
                // Progress<int> captures the synchronization context it is created on, so reports
                // from the worker reach updatePercentComplete on the calling thread.
                var progress = new Progress<int>(updatePercentComplete);
                updateIsBusy(true);
                updateSuccessMessage("");
                updatePercentComplete(0);
                try
                {
                    // Steps 1 and 2 both scan: proceeding from step 2 fills the table, then moves
                    // to step 3. Only step 3 writes the catalog.
                    if (currentStep < 3)
                    {
                        var (sortedList, numProjects) = await Task.Run(() => scanMilestones(session.token, progress), session.token);
                        updateStep2MilestonesTable(numProjects, sortedList);
                        updateStep(3);
                    }
                    else
                    {
                        // The fields are read here, before Task.Run. ToArray copies the chosen
                        // ids, so the worker never touches the observable collection.
                        var (path, ids, dir, subDirs) = (exportPath, selectedActivityIds.ToArray(), xerDirectory, includeSubDirectories);
                        var (sortedList, numProjects) = await Task.Run(() => writeCatalog(session.token, progress, subDirs, path, ids, dir, dir), session.token);
                        updateStep2MilestonesTable(numProjects, sortedList);
                        // N0 groups digits, so 1234 projects appear as "1,234" in an English
                        // culture.
                        updateSuccessMessage($"Catalog of {numProjects:N0} projects written to {path}");
                        if (autoOpen)
                        {
                            // UseShellExecute opens the workbook in whatever application the shell
                            // associates with it.
                            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                        }
                    }
                    // 100 is reported only on success; on failure the bar keeps its last value.
                    updatePercentComplete(100);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation, an ErrorMessageException's own text and any other failure each
                    // become an error message, so proceed itself never throws.
                    updateErrorMessage("Export cancelled.");
                }
                catch (ErrorMessageException e)
                {
                    updateErrorMessage(e.ErrorMessage);
                }
                catch (Exception e)
                {
                    updateErrorMessage($"Export failed: {e.Message}");
                }
                // Busy is cleared after every outcome, since every exception is caught above.
                updateIsBusy(false);
                // A close asked for during the run is carried out only here, once the work has
                // stopped, and the handler is told whether it was an overall close.
                if (overallCloseRequested || exitRequested)
                {
                    CloseRequested?.Invoke(overallCloseRequested);
                }
            }

            /// <summary>Adds count files to those processed and reports the scan's share (0 to 80%).</summary>
            internal static void reportProgress(IProgress<int> progress, string[] files, double totalFiles, FSharpRef<int> filesProcessed, int count)
            {
                int processed;
                // The lock keeps the add and the read together when several threads report at
                // once.
                lock (filesProcessed)
                {
                    filesProcessed.Value += count;
                    processed = filesProcessed.Value;
                }
                // The scan is given 80% of the bar: 50 of 200 files report 20.
                progress.Report((int)(80.0 * processed / totalFiles));
            }
        }

        /// <summary>The milestone table's cells: id, name and number of projects of a sorted-list index.</summary>
        internal sealed class MilestoneTableDataSource : ISuperGridBoxDataSource
        {
            private readonly ActivityStringsSortedList sortedStringsList;

            public MilestoneTableDataSource(ActivityStringsSortedList sortedStringsList)
            {
                this.sortedStringsList = sortedStringsList;
            }

            /// <summary>
            /// Column 0 is the id and column 1 the name; any other column id shows the count as an
            /// N0 number.
            /// </summary>
            public string GetCellText(int rowId, int columnId) => columnId switch
            {
                0 => sortedStringsList.AllocateActivityId(rowId),
                1 => sortedStringsList.AllocateActivityName(rowId),
                _ => sortedStringsList.GetCount(rowId).ToString("N0"),
            };
        }

        /// <summary>The base of the wizard's commands (see the top): CanExecuteChanged never fires.</summary>
        public abstract class AlwaysExecutableCommand
        {
            /// <summary>
            /// The empty accessors store no handlers, so no button is ever told to query CanExecute
            /// again.
            /// </summary>
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object param) => true;
        }

        public partial class BrowseExportPathCommand : AlwaysExecutableCommand { }

        public partial class BrowseXerDirCommand : AlwaysExecutableCommand
        {
            void ICommand.Execute(object param)
            {
                var dialog = new OpenFolderDialog();
                // The dialog opens at the current folder when one has been set.
                if (!string.IsNullOrEmpty(vm.XerDirectory)) dialog.InitialDirectory = vm.XerDirectory;
                if (dialog.ShowDialog() == true)
                {
                    vm.XerDirectory = dialog.FolderName;
                    // A chosen folder moves the wizard to step 2 only from step 1; it never steps
                    // back from step 3.
                    if (vm.currentStep < 2) vm.updateStep(2);
                }
            }
        }

        public partial class CancelCommand : AlwaysExecutableCommand
        {
            void ICommand.Execute(object param) => vm.Cancel();
        }

        public partial class EnterIdCommand : AlwaysExecutableCommand
        {
            void ICommand.Execute(object param) => vm.EnterId();
        }

        public partial class ProceedCommand : AlwaysExecutableCommand
        {
            void ICommand.Execute(object param)
            {
                // CanExecute is always true, so this check is what stops a second run while one is
                // busy or before the wizard can proceed. The running task is kept in
                // pendingOperation.
                if (vm.CanProceed && !vm.IsBusy)
                {
                    vm.pendingOperation = FSharpValueOption<Task>.NewValueSome(vm.proceed());
                }
            }
        }

        public partial class RemoveAllIdsCommand : AlwaysExecutableCommand
        {
            void ICommand.Execute(object param) => vm.RemoveAllIds();
        }

        public partial class RemoveIdCommand : AlwaysExecutableCommand
        {
            void ICommand.Execute(object param) => vm.RemoveId();
        }

        public partial class SelectIdFromTableCommand : AlwaysExecutableCommand
        {
            void ICommand.Execute(object param) => vm.SelectIdFromTable();
        }
    }
}
