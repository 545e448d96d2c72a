/*
 * XER export tests on hand-written files under data/export: project.xer (project PRJ, external
 * project EXT, unrelated project OTH) is read, two of its activities are progressed in the
 * ScheduleInputs and exported; the output must equal project.expected.xer byte for byte and read
 * back with the new values. Then the error cases: missing input, bad ERMHDR line, a TASK table
 * lacking a needed column, an output path that can't be created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Drarotro;
using Drarotro.Scheduling;
using UtilFs.Collections;
using Xunit;
using static Drarotro.XerOutput;

namespace Drarotro.Tests;

public class XerExportTests
{
    static readonly DateTime Base = new DateTime(2024, 1, 1);
    const int Day = 1440;

    static string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, "data", "export", name);

    /// <summary>
    /// Only the first schedule read from the file is used, which in project.xer is PRJ.
    /// </summary>
    static Schedule ReadProject(string file) => XerScheduleReader.readSchedules(file, Base).ResultValue[0];

    /// <summary>
    /// Only calendar index 0 is passed here, unlike the engine tests that pass two.
    /// </summary>
    static ScheduleInputs<int> Build(Schedule schedule) =>
        CalculationScheduleModule.create(schedule, Base, new TypedIndexArray<int>(new[] { 0 }), ForwardPassMode.P6, false, false).ResultValue;

    /// <summary>
    /// The empty id-to-index map means no activity rows are rewritten. This helper serves only the
    /// error tests, where the input or output file fails before any row matters.
    /// </summary>
    static Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.Unit, ExportScheduleError> Export(ProjectInfo project, ScheduleInputs<int> inputs, string exportPath) =>
        exportModifiedSchedule(CancellationToken.None, project, new[] { 2 }, new Dictionary<int, int>(), Base, inputs, exportPath);

    [Fact]
    public void ExportsProgressedActivitiesAndDataDate()
    {
        var schedule = ReadProject(DataFile("project.xer"));
        var inputs = Build(schedule);
        // Ix turns a schedule activity id into its index in the ScheduleInputs arrays, which the
        // export map needs.
        int Ix(int id) => Array.IndexOf(inputs.activityNames.rawArrayUnsafe, id);
        // A (task 1001) finishes Tuesday 00:00, B (task 1002) starts then with 10 h left; data date Wednesday 00:00.
        var a = inputs.activities.rawArrayUnsafe[Ix(0)];
        // These fields are set in place on the inputs' activity entries, so the exporter sees them
        // without rebuilding. 8 * 1440 = 11520 minutes after Monday 2024-01-01 is Tuesday
        // 2024-01-09 00:00.
        a.actualFinish = 8 * Day;
        a.remainingDuration = 0;
        var b = inputs.activities.rawArrayUnsafe[Ix(1)];
        b.actualStart = 8 * Day;
        b.remainingDuration = 600;
        inputs.dataDate = 9 * Day;
        // A GUID file name in the temp directory keeps runs apart, and the finally block deletes
        // the file whether or not the asserts pass.
        var output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xer");
        try
        {
            var result = exportModifiedSchedule(CancellationToken.None, schedule.Project, new[] { 2 },
                new Dictionary<int, int> { [1001] = Ix(0), [1002] = Ix(1) }, Base, inputs, output);

            Assert.True(result.IsOk, result.IsError ? result.ErrorValue.ToString() : "");
            // The check is byte for byte, so any change to field formatting, column order or line
            // endings in the exporter has to be matched in project.expected.xer.
            Assert.Equal(File.ReadAllBytes(DataFile("project.expected.xer")), File.ReadAllBytes(output));
            // Reading the exported file back shows that the progressed values survive the XER
            // round trip, not just that the bytes match.
            var exported = ReadProject(output);
            Assert.Equal(Base.AddMinutes(9 * Day), exported.Project.DataDate.Value);
            var (exportedA, exportedB) = (exported.Activities.rawArrayUnsafe[0], exported.Activities.rawArrayUnsafe[1]);
            Assert.Equal((Base.AddMinutes(8 * Day), 0), (exportedA.ActualFinish.Value, exportedA.RemainingDuration));
            Assert.Equal((Base.AddMinutes(8 * Day), false, 600), (exportedB.ActualStart.Value, exportedB.ActualFinish.IsValueSome, exportedB.RemainingDuration));
        }
        finally
        {
            File.Delete(output);
        }
    }

    [Fact]
    public void MissingInputFileIsInputFileNotFound()
    {
        var schedule = ReadProject(DataFile("project.xer"));
        var output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xer");
        // Only the source path is swapped through the record copy. The export must fail before it
        // creates the output file, as the next assert checks.
        var result = Export(schedule.Project with { SourceFilePath = DataFile("absent.xer") }, Build(schedule), output);
        Assert.True(result.IsError && result.ErrorValue.IsInputFileNotFound);
        Assert.False(File.Exists(output));
    }

    [Theory]
    [InlineData("bad-header.xer")]
    [InlineData("missing-column.xer")]
    public void BadHeaderOrFieldsLineIsInvalidHeaderLine(string file)
    {
        var schedule = ReadProject(DataFile("project.xer"));
        var output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xer");
        try
        {
            // A TASK table lacking a needed column is reported as InvalidHeaderLine as well, not
            // as a separate error case.
            var result = Export(schedule.Project with { SourceFilePath = DataFile(file) }, Build(schedule), output);
            Assert.True(result.IsError && result.ErrorValue.IsInvalidHeaderLine);
        }
        finally
        {
            File.Delete(output);
        }
    }

    [Fact]
    public void OutputInMissingDirectoryIsOutputFileCreateUnknown()
    {
        var schedule = ReadProject(DataFile("project.xer"));
        // The GUID subdirectory is never created, so opening the output file fails and has to map
        // to OutputFileCreateUnknown.
        var output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "out.xer");
        var result = Export(schedule.Project, Build(schedule), output);
        Assert.True(result.IsError && result.ErrorValue.IsOutputFileCreateUnknown);
    }
}
