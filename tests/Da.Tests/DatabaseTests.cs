/*
 * Checks per-dataset settings in a fresh database file: a second write to the same key keeps the
 * later value, and a read under another dataset id finds nothing.
 */
using Da;
using Types;
using Xunit;

namespace Da.Tests;

public class DatabaseTests
{
    [Fact]
    public void DatasetSettingsAreWrittenOverwrittenAndReadPerDataset()
    {
        // A new GUID file name gives each run its own empty database.
        var database = new DatabaseMetadata(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));
        var dataset = Guid.NewGuid();
        Assert.True(Database.tryWriteDatasetSetting(database, dataset, "filter", "true"));
        Assert.True(Database.tryWriteDatasetSetting(database, dataset, "filter", "false"));
        Assert.Equal("false", Database.tryReadDatasetSetting(database, dataset, "filter").Value);
        Assert.True(Database.tryReadDatasetSetting(database, Guid.NewGuid(), "filter").IsNone);
    }
}
