/*
 * Tests of XerCatalogParser.ParseFileCatalog and ParseMilestoneStrings on the hand-written XER
 * files under data/catalog/.
 */
using System.Text;
using Drarotro.Cs;
using Xunit;
using static Drarotro.XerCatalogParser;

namespace Drarotro.Tests;

public class XerCatalogTests
{
    /// <summary>
    /// Paths resolve under the test output directory, so the catalog XER files must be copied next
    /// to the test assembly for any test here to find them.
    /// </summary>
    static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "data", "catalog", name);

    static DateTime D(string text) => DateTime.Parse(text);

    /// <summary>
    /// Each selected id goes into the ActivityIdSet as ASCII bytes, and the tests read
    /// SelectedActivityDates by the position of the id as passed here. The strings set is a fresh
    /// one that is thrown away, and a failed parse fails the test with the error's text.
    /// </summary>
    static FileCatalog Catalog(string file, params string[] selectedIds)
    {
        var ids = new ActivityIdSet();
        foreach (var id in selectedIds)
        {
            ids.Add(Encoding.ASCII.GetBytes(id));
        }
        var result = ParseFileCatalog(CancellationToken.None, ids, new ActivityStringsSet(), Data(file));
        Assert.True(result.IsOk, result.IsError ? result.ErrorValue.ToString() : "");
        return result.ResultValue;
    }

    [Fact]
    public void Catalog_reads_both_projects_with_last_activities_selected_dates_and_externals()
    {
        // A1040, A1020 and A1000 belong to BRIDGE, U100 only to the UTILITY stub, and ZZZ to
        // neither, so each project gets five date slots and some of them are empty.
        var catalog = Catalog("catalog.xer", "A1040", "A1020", "A1000", "U100", "ZZZ");

        Assert.Equal(0, catalog.numFailedProjects);
        Assert.Equal(2, catalog.projects.Length);
        // The test expects the full project first and the external stub second.
        var (bridge, utility) = (catalog.projects[0], catalog.projects[1]);

        Assert.Equal((101, "BRIDGE", "Bridge Replacement", false, 8), (bridge.XerId, bridge.ProjectId, bridge.ProjectName.Value, bridge.IsExternalStub, bridge.NumActivities));
        Assert.Equal(Data("catalog.xer"), bridge.ContainingFile);
        Assert.Equal(D("2024-03-01 08:00"), bridge.DataDate.dateTime);
        Assert.Equal(D("2024-09-27 17:00"), bridge.CurrentFinish.dateTime);
        Assert.Equal(D("2024-10-31 17:00"), bridge.MustFinishBy.dateTime);
        // Milestones that lead on to another milestone drop out, also through plain tasks
        // (A1040 -> A1050 -> A1070); the open-ended A1060 stays.
        var last = bridge.LastActivities.ResultValue.OrderBy(a => a.actId).ToArray();
        Assert.Equal(new[] { "A1060", "A1070" }, last.Select(a => a.actId));
        Assert.Equal("Final Completion", last[1].actName);
        // Every last activity here carries the project's data date rather than its own early or
        // late date.
        Assert.All(last, a => Assert.Equal(D("2024-03-01 08:00"), a.Date));
        // Early finish when not finished, the actual finish over the early one, a start
        // milestone's start, nothing for ids the project lacks.
        Assert.Equal(
            new[] { D("2024-09-20 17:00"), D("2024-02-20 17:00"), D("2024-01-08 08:00") },
            bridge.SelectedActivityDates[..3].Select(d => d.dateTime));
        // Slots 3 and 4 are U100 and ZZZ, and BRIDGE has neither of them.
        Assert.True(bridge.SelectedActivityDates[3].IsNone && bridge.SelectedActivityDates[4].IsNone);
        Assert.Equal(new[] { new ExternalProjectInfo("UTILITY", true, 2) }, bridge.Externals);

        // The stub has no data date: the planned start stands for it; no WBS root gives no name.
        Assert.True(utility.IsExternalStub);
        Assert.True(utility.RawDataDate.IsNone && utility.ProjectName.IsNone);
        // RawDataDate is none, so DataDate falls back to the stub's planned start of 2024-01-01
        // 08:00.
        Assert.Equal(D("2024-01-01 08:00"), utility.DataDate.dateTime);
        Assert.Equal("U100", Assert.Single(utility.LastActivities.ResultValue).actId);
        // The same slot 3 that is empty for BRIDGE holds U100's date in the stub, so one id list
        // serves every project in the file.
        Assert.Equal(D("2024-06-28 17:00"), utility.SelectedActivityDates[3].dateTime);
        Assert.Empty(utility.Externals);
    }

    [Fact]
    public void Logic_loop_after_a_milestone_gives_CycleDetected()
    {
        // No ids are selected. The file still has to hold exactly one project, and its loop only
        // shows up in the last-activities walk.
        var project = Assert.Single(Catalog("cycle.xer").projects);

        Assert.True(project.LastActivities.IsError);
        // The cycle comes back as an error value on LastActivities while the catalog parse as a
        // whole still succeeds.
        Assert.Equal(LastActivitiesError.CycleDetected, project.LastActivities.ErrorValue);
    }

    [Fact]
    public void Milestone_strings_of_two_files_merge_into_one_sorted_list()
    {
        var set = new ActivityStringsSet();
        var other = new ActivityStringsSet();

        // The two files are parsed into separate sets so that AddRange can be checked to sum the
        // counts of a string found in both.
        Assert.Equal(2, ParseMilestoneStrings(CancellationToken.None, set, Data("catalog.xer")).ResultValue);
        Assert.Equal(1, ParseMilestoneStrings(CancellationToken.None, other, Data("milestones2.xer")).ResultValue);
        set.AddRange(other);
        var list = set.BuildSortedList(CancellationToken.None, XerParsingHelpers.xerEncoding, true);

        var entries = list.OrderedIndices
            .Select(i => (list.AllocateActivityId(i), list.AllocateActivityName(i), list.GetCount(i)))
            .ToArray();
        // A1070 ("Final Completion") is in both files, so its count of 2 puts it first. The rest,
        // each seen once, are compared after sorting by id because their order among equal counts
        // is not pinned down.
        Assert.Equal(("A1070", "Final Completion", 2), entries[0]);
        Assert.Equal(
            new[] { "A1000", "A1020", "A1040", "A1060", "B100", "U100" },
            entries.Skip(1).Select(e => e.Item1).OrderBy(id => id));
        Assert.All(entries.Skip(1), e => Assert.Equal(1, e.Item3));
    }

    [Fact]
    public void A_file_that_fails_adds_no_milestone_strings()
    {
        var milestones = new ActivityStringsSet();
        var catalog = new ActivityStringsSet();

        Assert.True(ParseMilestoneStrings(CancellationToken.None, milestones, Data("milestones2.xer")).IsOk);
        // This parse fails on the second file, yet the milestones already added from
        // milestones2.xer stay in the set, and nothing from the bad file joins them.
        Assert.True(ParseMilestoneStrings(CancellationToken.None, milestones, Data("no_project_table.xer")).IsError);
        // ParseFileCatalog fills its strings set as a side effect, and for the same files it has
        // to leave the same contents as ParseMilestoneStrings.
        Assert.True(ParseFileCatalog(CancellationToken.None, new ActivityIdSet(), catalog, Data("milestones2.xer")).IsOk);
        Assert.True(ParseFileCatalog(CancellationToken.None, new ActivityIdSet(), catalog, Data("no_project_table.xer")).IsError);

        foreach (var set in new[] { milestones, catalog })
        {
            var list = set.BuildSortedList(CancellationToken.None, XerParsingHelpers.xerEncoding, true);
            Assert.Equal(new[] { "A1070", "B100" }, list.OrderedIndices.Select(i => list.AllocateActivityId(i)).OrderBy(id => id));
        }
    }

    /// <summary>
    /// The tag selects the expected error case, and table is null only for the header case, which
    /// carries no table name.
    /// </summary>
    [Theory]
    [InlineData("no_project_table.xer", 2, "PROJECT")]
    [InlineData("no_fields_line.xer", 3, "PROJECT")]
    [InlineData("missing_column.xer", 4, "TASK")]
    [InlineData("no_header.xer", 1, null)]
    public void Ill_formed_file_gives_its_error(string file, int tag, string table)
    {
        var result = ParseFileCatalog(CancellationToken.None, new ActivityIdSet(), new ActivityStringsSet(), Data(file));

        Assert.True(result.IsError);
        var expected = tag switch
        {
            2 => ParseFileCatalogError.NewMissingTable(table),
            3 => ParseFileCatalogError.NewTableMissingFieldsLine(table),
            4 => ParseFileCatalogError.NewTableIsMissingFields(table),
            _ => ParseFileCatalogError.InvalidHeaderLine,
        };
        Assert.Equal(expected, result.ErrorValue);
    }

    [Fact]
    public void Missing_file_gives_FileNotFound()
    {
        var result = ParseMilestoneStrings(CancellationToken.None, new ActivityStringsSet(), Data("absent.xer"));

        // A missing path is reported as a FileNotFound error value, not as a thrown exception.
        Assert.True(result.IsError && result.ErrorValue.IsFileNotFound);
    }
}
