/*
 * XER schedule reader tests on hand-written files under data/schedule: project.xer is read, built
 * into ScheduleInputs and scheduled, and the dates are checked against ones worked out by hand;
 * the others have unreadable calendars, lack the TASK table or lack a TASK column. Times are minutes from Monday
 * 2024-01-01 00:00.
 */
using System;
using System.IO;
using System.Linq;
using Drarotro;
using Drarotro.Scheduling;
using UtilFs.Collections;
using Xunit;

namespace Drarotro.Tests;

public class XerScheduleReaderTests
{
    static readonly DateTime Base = new DateTime(2024, 1, 1);
    const int Day = 1440;

    static string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, "data", "schedule", name);

    [Fact]
    public void ReadsAndSchedulesTheProject()
    {
        // Calendar 10: weekdays 08:00-12:00, 13:00-17:00, Wednesday 2024-01-10 a holiday; calendar 20:
        // 24 hours. Data date Monday 2024-01-08 08:00. A finished on Friday; B (16 h, cal 10) runs
        // Monday 08:00 to Tuesday 17:00. C (24 h, cal 20) is held by SS+4h from B (Monday 12:00) and
        // its start-on-or-after Monday 14:00, so it ends Tuesday 14:00. FF+48h from C puts D's
        // finish (8 h, cal 10) on Thursday 14:00, so D starts Tuesday 14:00 over the holiday. E
        // (8 h, cal 10) follows the external X, which finishes Friday 10:00, and ends Monday
        // 2024-01-15 10:00; the finish milestone M follows D and E.
        var read = XerScheduleReader.readSchedules(DataFile("project.xer"), Base);
        Assert.True(read.IsOk, read.IsError ? read.ErrorValue.ToString() : "");
        var schedules = read.ResultValue;
        Assert.Equal(new[] { "PRJ", "EXT" }, schedules.Select(s => s.Project.ProjectName));
        var schedule = schedules[0];
        Assert.Equal(new DateTime(2024, 1, 8, 8, 0, 0), schedule.Project.DataDate.Value);
        Assert.Equal(new[] { "A", "B", "C", "D", "E", "M" }, schedule.Activities.rawArrayUnsafe.Select(a => a.Code));
        Assert.Equal(new[] { (-1, "A"), (0, "A.1"), (-1, "B") },
            schedule.WbsNodes.rawArrayUnsafe.Select(n => (n.ParentNodeId.IsSome ? n.ParentNodeId.Value : -1, n.ShortCode)));
        Assert.Equal(new[] { 1, 1, 0, 2, 2, 2 }, schedule.Activities.rawArrayUnsafe.Select(a => a.WbsNodeId.Value));
        var external = Assert.Single(schedule.ExternalRelationships);
        Assert.Equal((4, 2, "X"), (external.SuccActId, external.ExternalProjectId, external.externalActivityId));

        var inputs = CalculationScheduleModule.create(schedule, Base, new TypedIndexArray<int>(new[] { 0, 1 }), ForwardPassMode.P6, false, false).ResultValue;
        int acts = inputs.activities.rawArrayUnsafe.Length, rels = inputs.lags.rawArrayUnsafe.Length;
        var fwd = new ForwardPassOutput(acts, rels);
        var bwd = new BackwardPassOutput(acts, rels);
        Engine.schedule(Engine.BackwardPassTarget.ProjectFinish, inputs, new ScheduleCalculationBuffers(acts), fwd, bwd);
        int Ix(int id) => Array.IndexOf(inputs.activityNames.rawArrayUnsafe, id);
        (int, int) Early(int id) => (fwd.actRemEarlyStarts[Ix(id)], fwd.actRemEarlyFinishes[Ix(id)]);

        Assert.Equal(ActivityStatus.Completed, fwd.actStatuses[Ix(0)]);
        Assert.Equal((7 * Day + 480, 8 * Day + 1020), Early(1));
        Assert.Equal((7 * Day + 840, 8 * Day + 840), Early(2));
        Assert.Equal((8 * Day + 840, 10 * Day + 840), Early(3));
        Assert.Equal((11 * Day + 600, 14 * Day + 600), Early(4));
        Assert.Equal((14 * Day + 600, 14 * Day + 600), Early(5));
        Assert.Equal(14 * Day + 600, fwd.projectFinish);
        // D may slip to Monday 10:00: Thursday 14:00-17:00, Friday and Monday 08:00-10:00.
        Assert.Equal(13 * 60, bwd.actFinishTotalFloats[Ix(3)]);
    }

    [Fact]
    public void UnreadableCalendarLeavesTheScheduleWithoutCalendars()
    {
        // Calendar 10's working period starts at "8am"; calendar 11 has an exception day past DateTime's
        // range; B's remaining duration is past int minutes (read as none).
        var schedule = XerScheduleReader.readSchedules(DataFile("bad-calendar.xer"), Base).ResultValue.Single();
        Assert.Equal(0, schedule.Activities.rawArrayUnsafe[1].RemainingDuration);
        var created = CalculationScheduleModule.create(schedule, Base, new TypedIndexArray<int>(new[] { 0 }), ForwardPassMode.P6, false, false);
        Assert.True(created.ErrorValue.IsScheduleParsedWithoutFullCalendarDataMode);
    }

    [Fact]
    public void MissingTaskTableIsAnError()
    {
        var read = XerScheduleReader.readSchedules(DataFile("no-task-table.xer"), Base);
        Assert.Equal(XerCatalogParser.ParseFileCatalogError.NewMissingTable("TASK"), read.ErrorValue);
    }

    [Fact]
    public void MissingTaskColumnIsAnError()
    {
        var read = XerScheduleReader.readSchedules(DataFile("missing-column.xer"), Base);
        Assert.Equal(XerCatalogParser.ParseFileCatalogError.NewTableIsMissingFields("TASK"), read.ErrorValue);
    }
}
