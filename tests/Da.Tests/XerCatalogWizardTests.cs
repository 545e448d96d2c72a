/*
 * Tests of the XER catalog wizard (XerCatalog.ExportXerCatalogVM), driven through its commands
 * as its window drives it, over the hand-written XER files under data/catalog/ (alpha, beta and
 * broken at the top, gamma in sub/; broken.xer has no header line).
 */
using System.ComponentModel;
using System.Windows.Input;
using ClosedXML.Excel;
using Da;
using Xunit;

namespace Da.Tests;

public class XerCatalogWizardTests
{
    /// <summary>
    /// The fixture files are read from the test output folder, so they must be copied next to the
    /// test assembly.
    /// </summary>
    static readonly string CatalogDir = Path.Combine(AppContext.BaseDirectory, "data", "catalog");

    /// <summary>Executes command and waits until the run it starts is no longer busy.</summary>
    static Task Run(XerCatalog.ExportXerCatalogVM vm, ICommand command)
    {
        // The source completes when a change notification for IsBusy arrives with IsBusy false.
        // The handler is attached before Execute so a run that ends quickly is not missed, and
        // TrySetResult tolerates later busy cycles because the handler is never removed. The
        // 30-second WaitAsync throws on timeout, so a run that never ends fails the test instead
        // of hanging it.
        var done = new TaskCompletionSource();
        ((INotifyPropertyChanged)vm).PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == "IsBusy" && !vm.IsBusy) done.TrySetResult();
        };
        command.Execute(null);
        return done.Task.WaitAsync(TimeSpan.FromSeconds(30));
    }

    /// <summary>
    /// Used for commands whose effect is checked right away, without waiting for a busy run.
    /// </summary>
    static void Do(ICommand command) => command.Execute(null);

    /// <summary>
    /// A single Proceed from a fresh wizard lands on step 3, as the tests check afterwards; a
    /// failed scan stops here, with the result message as the assertion text.
    /// </summary>
    static async Task<XerCatalog.ExportXerCatalogVM> AtStep3(bool includeSubDirectories, string exportPath = "catalog.xlsx")
    {
        var vm = new XerCatalog.ExportXerCatalogVM
        {
            XerDirectory = CatalogDir,
            IncludeSubDirectories = includeSubDirectories,
            ExportPath = exportPath,
        };
        await Run(vm, vm.ProceedCommand);
        Assert.False(vm.ResultMessageIsError, vm.ResultMessage);
        return vm;
    }

    /// <summary>The table's rows as (id, name, number of projects), in their order.</summary>
    static List<(string, string, string)> MilestoneRows(XerCatalog.ExportXerCatalogVM vm)
    {
        // CollectOrderedIds fills the list in the order the table shows its rows; columns 0, 1 and
        // 2 hold the ID, the name and the project count.
        var table = vm.MilestoneTableController;
        var ids = new List<int>();
        table.Rows.CollectOrderedIds(ids);
        return ids.Select(id => (table.DataSource.GetCellText(id, 0), table.DataSource.GetCellText(id, 1), table.DataSource.GetCellText(id, 2))).ToList();
    }

    /// <summary>
    /// With subfolders the scan also reads sub/gamma, giving three projects; without them, two.
    /// broken.xer never counts as a project.
    /// </summary>
    [Theory]
    [InlineData(true, 3)]
    [InlineData(false, 2)]
    public async Task Step3ListsTheMilestonesOfTheFolderAndItsSubfoldersWhenAsked(bool includeSubDirectories, int numProjects)
    {
        var vm = await AtStep3(includeSubDirectories);

        Assert.True(vm.IsStep3Visible);
        Assert.Equal("Create Catalog", vm.ProceedButtonText);
        var rows = MilestoneRows(vm);
        // M200, used by two projects, is pinned as the first row; the other rows are compared
        // after sorting by ID because their order is not fixed.
        Assert.Equal(("M200", "Finish", "2"), rows[0]);
        var expected = new[] { ("M100", "Start", "1"), ("M200", "Finish", "2") }.ToList();
        if (includeSubDirectories) expected.Add(("M300", "Handover", "1"));
        Assert.Equal(expected, rows.OrderBy(r => r.Item1));
        // The count column's header ends with the number of scanned projects, joined by a
        // non-breaking space.
        Assert.EndsWith($"(of\u00A0{numProjects})", vm.MilestoneTableController.Columns[2].header);

        // The search for "start" finds only M100, whose name is Start.
        var (found, count, _, _, _) = await vm.MilestonesTableSearchProvider.GetFilteredInHandles("start", 7);
        Assert.Equal(1, count);
        Assert.Equal("M100", vm.MilestoneTableController.DataSource.GetCellText(found.Single(), 0));
    }

    [Fact]
    public async Task CreateCatalogWritesOneRowPerProjectWithTheChosenIdsAndTheFailedFiles()
    {
        var path = Path.Combine(Path.GetTempPath(), $"catalog-{Guid.NewGuid()}.xlsx");
        var vm = await AtStep3(true, path);

        // A blank ID is ignored and the repeated M100 is not added a second time, which the final
        // list below proves: removing index 2 must have taken X1 from M100, M200, X1.
        vm.EnteredActivityId = " ";
        Do(vm.EnterIdCommand);
        vm.EnteredActivityId = "M100";
        Do(vm.EnterIdCommand);
        vm.EnteredActivityId = "M100";
        Do(vm.EnterIdCommand);
        var ids = new List<int>();
        vm.MilestoneTableController.Rows.CollectOrderedIds(ids);
        // The first table row is M200, so selecting it from the table adds M200.
        vm.MilestoneTableController.Rows.SelectedId = ids[0];
        Do(vm.SelectIdFromTableCommand);
        vm.EnteredActivityId = "X1";
        Do(vm.EnterIdCommand);
        vm.SelectedActivityIdIndex = 2;
        Do(vm.RemoveIdCommand);
        Assert.Equal(new[] { "M100", "M200" }, vm.SelectedActivityIds);
        // After the last entry is removed, the selection moves to the new last entry.
        Assert.Equal(1, vm.SelectedActivityIdIndex);

        // At step 3 the same Proceed command writes the catalog instead of scanning.
        await Run(vm, vm.ProceedCommand);

        Assert.False(vm.ResultMessageIsError, vm.ResultMessage);
        using var workbook = new XLWorkbook(path);
        var catalog = workbook.Worksheet("Catalog");
        // Fixed columns come first, then one column for each chosen ID in the order chosen, then
        // External Projects.
        Assert.Equal(new[] { "File", "Project ID", "Project Name", "Data Date", "Planned Start", "Current Finish", "Must Finish By", "External", "# Activities", "Last Activities", "M100", "M200", "External Projects" },
            catalog.Row(1).CellsUsed().Select(c => c.GetString()));
        // The header row is skipped and rows are keyed by the project ID in column 2.
        var rows = catalog.RowsUsed().Skip(1).ToDictionary(r => r.Cell(2).GetString());
        Assert.Equal(new[] { "ALPHA", "BETA", "GAMMA" }, rows.Keys.Order());
        var alpha = rows["ALPHA"];
        // The File column gives the name without its extension, with a relative path for files in
        // subfolders (see GAMMA below).
        Assert.Equal("alpha", alpha.Cell(1).GetString());
        Assert.Equal(new DateTime(2024, 3, 1, 8, 0, 0), alpha.Cell(4).GetDateTime());
        Assert.True(alpha.Cell(7).IsEmpty());
        Assert.Equal(3, alpha.Cell(9).GetValue<int>());
        // Last activities are listed as "ID: name" joined by the platform's newline.
        Assert.Equal($"M100: Start{Environment.NewLine}M200: Finish", alpha.Cell(10).GetString());
        Assert.Equal(new DateTime(2024, 1, 8, 8, 0, 0), alpha.Cell(11).GetDateTime());
        Assert.Equal(new DateTime(2024, 6, 28, 17, 0, 0), alpha.Cell(12).GetDateTime());
        // BETA has no M100 date, so its M100 cell stays empty.
        Assert.True(rows["BETA"].Cell(11).IsEmpty());
        Assert.Equal(Path.Combine("sub", "gamma"), rows["GAMMA"].Cell(1).GetString());

        var failed = workbook.Worksheet("Failed Files");
        // broken.xer is the only failed file, listed with the reason InvalidHeaderLine.
        Assert.Equal("broken", failed.Cell(2, 1).GetString());
        Assert.Equal("InvalidHeaderLine", failed.Cell(2, 2).GetString());
        Assert.True(failed.Cell(3, 1).IsEmpty());
        File.Delete(path);
    }

    [Fact]
    public async Task CancelMidwayStopsTheScanAndClosingWhileBusyClosesOnceStopped()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var lines = File.ReadAllLines(Path.Combine(CatalogDir, "alpha.xer")).ToList();
        // 200,000 more rows of the same tab-separated form are inserted after the first eight
        // lines, so the scan lasts long enough to be canceled midway.
        lines.InsertRange(8, Enumerable.Range(1000, 200_000).Select(i => $"%R\t{i}\t1\tA{i}\tWork\tTT_Task\t\t\t\t"));
        File.WriteAllLines(Path.Combine(dir, "big.xer"), lines);
        var vm = new XerCatalog.ExportXerCatalogVM { XerDirectory = dir, ExportPath = "catalog.xlsx" };
        var closed = new TaskCompletionSource<bool>();
        // closed.SetResult receives the event's bool, which the test expects to be true.
        vm.CloseRequested += closed.SetResult;

        // Proceed starts the scan without being awaited, and Cancel follows at once; while busy,
        // TryClose refuses and the close is raised through CloseRequested only after the run has
        // stopped.
        Do(vm.ProceedCommand);
        Do(vm.CancelCommand);
        Assert.False(vm.TryClose());

        Assert.True(await closed.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        // Cancellation is reported as an error message and the wizard stays before step 3.
        Assert.Equal("Export cancelled.", vm.ResultMessage);
        Assert.True(vm.ResultMessageIsError);
        Assert.Equal("Go to Step 3", vm.ProceedButtonText);
        Assert.False(vm.IsBusy);
        Directory.Delete(dir, true);
    }
}
