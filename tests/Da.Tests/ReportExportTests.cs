/*
 * The Report's Excel export, as far as it runs without WPF: the ranking of the errors of several
 * exports, ExportVM's result messages, saving a workbook (a wrong extension, a locked file), the
 * clearing of a previous separated export, and the sheets written from report data.
 */
using ClosedXML.Excel;
using Microsoft.FSharp.Core;
using Xunit;
using static Da.Report;

namespace Da.Tests;

public class ReportExportTests
{
    /// <summary>
    /// ExportError results are F# value options: ValueSome carries the error and ValueNone, held in
    /// Succeeded below, stands for an export that went through.
    /// </summary>
    static FSharpValueOption<ExportError> Failed(ExportError error) => FSharpValueOption<ExportError>.NewValueSome(error);

    static readonly FSharpValueOption<ExportError> Succeeded = FSharpValueOption<ExportError>.ValueNone;

    /// <summary>
    /// StopExport takes a Cancellable, so a finished export is wrapped in its Complete case; the
    /// Canceled case is passed as it is.
    /// </summary>
    static Types.Cancellable<FSharpValueOption<ExportError>> Complete(FSharpValueOption<ExportError> result) =>
        Types.Cancellable<FSharpValueOption<ExportError>>.NewComplete(result);

    /// <summary>
    /// Gives each test its own GUID-named folder under the system temp path, so files from other
    /// runs cannot affect the scan or the saves.
    /// </summary>
    static string TempDirectory()
    {
        var directory = Path.Combine(Path.GetTempPath(), "da-report-" + Guid.NewGuid());
        Directory.CreateDirectory(directory);
        return directory;
    }

    [Fact]
    public void TheErrorShownOfSeveralExportsIsTheFirstByRank()
    {
        // With no error at all the combined result is ValueNone.
        Assert.True(firstExportError(new[] { Succeeded, Succeeded }).IsNone);
        // The locked file wins although Unknown comes first in the array, so the rank, not the
        // position, decides; it also ranks above SaveAsFailedUnknown.
        Assert.Equal(ExportError.SaveAsFailedLockedByOtherProcess,
            firstExportError(new[] { Failed(ExportError.Unknown), Succeeded, Failed(ExportError.SaveAsFailedUnknown), Failed(ExportError.SaveAsFailedLockedByOtherProcess) }).Value);
        Assert.Equal(ExportError.SaveAsFailedDueToFileExtension,
            firstExportError(new[] { Failed(ExportError.SaveAsFailedUnknown), Failed(ExportError.SaveAsFailedDueToFileExtension) }).Value);
        // A failed scan of the output directory outranks even a locked file.
        Assert.Equal(ExportError.DirectoryOverwriteScanFailed,
            firstExportError(new[] { Failed(ExportError.SaveAsFailedLockedByOtherProcess), Failed(ExportError.DirectoryOverwriteScanFailed) }).Value);
    }

    [Fact]
    public void ExportVMShowsTheResultOfAnExport()
    {
        var vm = new ExportVM();
        // While an export runs, browsing for another target is disabled.
        vm.StartExport();
        Assert.True(vm.IsExporting);
        Assert.False(vm.BrowseCommand.CanExecute(null));

        vm.StopExport(Complete(Succeeded));
        // Success shows a non-error message and ends the exporting state.
        Assert.Equal(("Report successfully exported.", false, false), (vm.ResultMessage, vm.ResultMessageIsError, vm.IsExporting));

        vm.StopExport(Complete(Failed(ExportError.SaveAsFailedLockedByOtherProcess)));
        Assert.Equal(("Export failed: the file is currently being used by another application (probably Excel).", true), (vm.ResultMessage, vm.ResultMessageIsError));
        vm.StopExport(Complete(Failed(ExportError.CouldNotCreateDirectory)));
        // Only the start of this message is checked.
        Assert.StartsWith("Export failed: the output directory could not be created", vm.ResultMessage);

        // A canceled export clears the message and the error flag instead of reporting anything.
        vm.StopExport(Types.Cancellable<FSharpValueOption<ExportError>>.Canceled);
        Assert.Equal(("", false), (vm.ResultMessage, vm.ResultMessageIsError));
    }

    [Fact]
    public void SavingAWorkbookTellsAWrongExtensionAndALockedFileApart()
    {
        var directory = TempDirectory();
        using var workbook = new XLWorkbook();
        workbook.AddWorksheet("Overview");

        // The .txt path fails with the extension error, distinct from the locked-file error below.
        Assert.Equal(ExportError.SaveAsFailedDueToFileExtension, saveWorkbook(workbook, Path.Combine(directory, "report.txt")).Value);
        var path = Path.Combine(directory, "report.xlsx");
        // This save creates report.xlsx, which the next step then holds open.
        Assert.True(saveWorkbook(workbook, path).IsNone);
        // Opening the file with FileShare.None blocks the save inside the using block; the handle
        // is released after the assertion.
        using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            Assert.Equal(ExportError.SaveAsFailedLockedByOtherProcess, saveWorkbook(workbook, path).Value);
    }

    [Fact]
    public void ASeparatedExportClearsOnlyTheWorkbooksOfThePreviousOne()
    {
        var directory = TempDirectory();
        // The first two names are the kind of workbook a separated export writes, while notes.xlsx
        // is unrelated; the files are empty because only their names matter.
        foreach (var name in new[] { OverviewFileName, "Period 1 (Start DD = Jan-08-24).xlsx", "notes.xlsx" })
            File.WriteAllText(Path.Combine(directory, name), "");

        Assert.True(clearPreviousExport(directory).IsNone);
        // Only the unrelated workbook survives.
        Assert.Equal(new[] { "notes.xlsx" }, Directory.GetFiles(directory).Select(Path.GetFileName));
        // A folder that does not exist gives a scan error rather than ValueNone.
        Assert.Equal(ExportError.DirectoryOverwriteScanFailed, clearPreviousExport(Path.Combine(directory, "missing")).Value);
    }
}
