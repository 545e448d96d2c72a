/*
 * Engine tests: small schedules built here, turned into ScheduleInputs by
 * CalculationScheduleModule.create and run through Engine.schedule / scheduleWithImpulse, checked
 * against dates worked out by hand. Times are minutes from Monday 2024-01-01 00:00.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarotro;
using Drarotro.Scheduling;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
using Xunit;

namespace Drarotro.Tests;

public class EngineTests
{
    static readonly DateTime Base = new DateTime(2024, 1, 1);
    static DateTime At(int minutes) => Base.AddMinutes(minutes);
    const int Day = 1440;

    // Calendar 0: 24 hours a day, 7 days. Calendar 1: Monday to Friday, 08:00-12:00 and 13:00-17:00.
    static readonly TypedIndexArray<Calendars.ProcessedCalendar> Cals = new(new[]
    {
        new Calendars.ProcessedCalendar(Base, Enumerable.Range(0, 7).Select(_ => new[] { (0, 1440) }).ToArray(), new Dictionary<DateTime, (int, int)[]>()),
        new Calendars.ProcessedCalendar(Base, Enumerable.Range(0, 7).Select(d => d is 0 or 6 ? Array.Empty<(int, int)>() : new[] { (480, 720), (780, 1020) }).ToArray(), new Dictionary<DateTime, (int, int)[]>()),
    });

    static FSharpValueOption<DateTime> None => FSharpValueOption<DateTime>.ValueNone;
    static FSharpValueOption<DateTime> Some(int minutes) => FSharpValueOption<DateTime>.NewValueSome(At(minutes));

    static Activity Act(int id, int duration, int calendar = 0, ActivityType type = ActivityType.TaskDependent,
        FSharpValueOption<DateTime> actualStart = default, FSharpValueOption<DateTime> actualFinish = default, ActivityConstraint constraint = null) =>
        new(id, 100 + id, "A" + id, "Activity " + id, type, calendar, duration, actualStart, actualFinish,
            constraint ?? ActivityConstraint.AsSoonAsPossible, (None, None), FSharpValueOption<int>.ValueNone);

    static Relationship Rel(int id, int pred, int succ, RelationshipType type = RelationshipType.FinishToStart, int lag = 0) => new(id, pred, succ, type, lag);

    static Schedule MakeSchedule(int dataDate, Activity[] acts, Relationship[] rels, bool withDataDate = true) =>
        new(new ProjectInfo(1, "P", withDataDate ? Some(dataDate) : None, "p.xer"),
            new TypedIndexArray<Activity>(acts), new TypedIndexArray<Relationship>(rels), TypedIndexArray<WbsNode>.Empty,
            Array.Empty<ExternalRelationship>(), FSharpValueOption<TypedIndexArray<Calendars.ProcessedCalendar>>.NewValueSome(Cals));

    static ScheduleInputs<int> Build(Schedule schedule, ForwardPassMode mode, bool progressOverride)
    {
        var result = CalculationScheduleModule.create(schedule, Base, new TypedIndexArray<int>(new[] { 0, 1 }), mode, progressOverride, false);
        Assert.True(result.IsOk, result.IsError ? result.ErrorValue.ToString() : "");
        return result.ResultValue;
    }

    sealed record Run(ScheduleInputs<int> Inputs, ForwardPassOutput Fwd, BackwardPassOutput Bwd)
    {
        int Ix(int scheduleId) => Array.IndexOf(Inputs.activityNames.rawArrayUnsafe, scheduleId);
        public (int, int) Early(int id) => (Fwd.actRemEarlyStarts[Ix(id)], Fwd.actRemEarlyFinishes[Ix(id)]);
        public int FinishFloat(int id) => Bwd.actFinishTotalFloats[Ix(id)];
        public ActivityStatus Status(int id) => Fwd.actStatuses[Ix(id)];
    }

    static Run Schedule(Schedule schedule, ForwardPassMode mode, bool progressOverride, Engine.BackwardPassTarget target = null)
    {
        var inputs = Build(schedule, mode, progressOverride);
        int acts = inputs.activities.rawArrayUnsafe.Length, rels = inputs.lags.rawArrayUnsafe.Length;
        var run = new Run(inputs, new ForwardPassOutput(acts, rels), new BackwardPassOutput(acts, rels));
        Engine.schedule(target ?? Engine.BackwardPassTarget.ProjectFinish, inputs, new ScheduleCalculationBuffers(acts), run.Fwd, run.Bwd);
        return run;
    }

    public static TheoryData<bool, bool> Modes => new() { { false, false }, { false, true }, { true, false }, { true, true } };

    static ForwardPassMode Mode(bool sda) => sda ? ForwardPassMode.SDA : ForwardPassMode.P6;

    // A(600) -> B(1200) -> D(300) and the shorter branch A -> C(300) -> D, 24-hour calendar,
    // data date Monday 08:00 (480).
    static Schedule Chain() => MakeSchedule(480,
        new[] { Act(0, 600), Act(1, 1200), Act(2, 300), Act(3, 300) },
        new[] { Rel(0, 0, 1), Rel(1, 1, 3), Rel(2, 0, 2), Rel(3, 2, 3) });

    [Theory]
    [MemberData(nameof(Modes))]
    public void FsChainGivesDatesFloatAndDrivingLinks(bool sda, bool progressOverride)
    {
        var run = Schedule(Chain(), Mode(sda), progressOverride);

        Assert.Equal((480, 1080), run.Early(0));
        Assert.Equal((1080, 2280), run.Early(1));
        Assert.Equal((1080, 1380), run.Early(2));
        Assert.Equal((2280, 2580), run.Early(3));
        Assert.Equal(2580, run.Fwd.projectFinish);
        Assert.Equal(new[] { 0, 0, 900, 0 }, new[] { 0, 1, 2, 3 }.Select(run.FinishFloat));
        Assert.Equal(new[] { true, true, true, false }, run.Bwd.relIsDriving.rawArrayUnsafe);
        Assert.Equal(new[] { 0, 0, 900, 900 }, run.Bwd.relTotalFloat.rawArrayUnsafe);
        // Only D's float is limited by the project finish.
        Assert.Equal(new[] { false, false, false, true }, run.Bwd.actTotalFloatDrivenByProjectFinish.rawArrayUnsafe);
    }

    [Theory]
    [MemberData(nameof(Modes))]
    public void BackwardPassToAnActivityTarget(bool sda, bool progressOverride)
    {
        // Target C: the path A -> C has no float; B and D do not lead to C, so they get no late dates.
        var run = Schedule(Chain(), Mode(sda), progressOverride, Engine.BackwardPassTarget.NewActivity(2));

        Assert.Equal(new[] { 0, int.MaxValue, 0, int.MaxValue }, new[] { 0, 1, 2, 3 }.Select(run.FinishFloat));
        Assert.DoesNotContain(true, run.Bwd.actTotalFloatDrivenByProjectFinish.rawArrayUnsafe);
    }

    [Theory]
    [MemberData(nameof(Modes))]
    public void AsLateAsPossibleActivityMovesUpToItsSuccessor(bool sda, bool progressOverride)
    {
        // C as late as possible: its 900 minutes of float are used up, so it ends when D starts.
        var chain = Chain();
        var schedule = chain with { Activities = new TypedIndexArray<Activity>(chain.Activities.rawArrayUnsafe.Select(act => act.Id == 2 ? act with { ActivityConstraint = ActivityConstraint.AsLateAsPossible } : act).ToArray()) };
        var run = Schedule(schedule, Mode(sda), progressOverride);

        Assert.Equal((1980, 2280), run.Early(2));
        Assert.Equal(new[] { run.Inputs.activityNames.rawArrayUnsafe.ToList().IndexOf(2) }, run.Inputs.topoSortedAlapActivityIds);
    }

    [Fact]
    public void StartToStartLagAndFinishToFinishLagAcrossCalendars()
    {
        // A (8-hour weekdays, 960): Monday 08:00 to Tuesday 17:00. SS+240 on A's calendar gives
        // Monday 12:00 for B (24 hours, 600): 720 to 1320. FF+120 gives Wednesday 10:00 for the
        // finish of C (8-hour weekdays, 480), which then starts Tuesday 10:00.
        var schedule = MakeSchedule(480,
            new[] { Act(0, 960, 1), Act(1, 600, 0), Act(2, 480, 1) },
            new[] { Rel(0, 0, 1, RelationshipType.StartToStart, 240), Rel(1, 0, 2, RelationshipType.FinishToFinish, 120) });
        var run = Schedule(schedule, ForwardPassMode.P6, false);

        Assert.Equal((480, Day + 1020), run.Early(0));
        Assert.Equal((720, 1320), run.Early(1));
        Assert.Equal((Day + 600, 2 * Day + 600), run.Early(2));
        Assert.Equal(new[] { 0, 3480 - 1320, 0 }, new[] { 0, 1, 2 }.Select(run.FinishFloat));
        Assert.Equal(new[] { true, true }, run.Bwd.relIsDriving.rawArrayUnsafe);
    }

    [Theory]
    [MemberData(nameof(Modes))]
    public void FinishedActivityFinishMilestoneAndStartOnConstraint(bool sda, bool progressOverride)
    {
        // Data date Wednesday 08:00. X finished Tuesday 17:00, so Y (600) starts at the data date
        // and the finish milestone M follows it. S has no predecessors but must start on or after
        // Thursday 08:00.
        int dataDate = 2 * Day + 480, thursday = 3 * Day + 480;
        var schedule = MakeSchedule(dataDate,
            new[]
            {
                Act(0, 0, actualStart: Some(480), actualFinish: Some(Day + 1020)),
                Act(1, 600),
                Act(2, 0, type: ActivityType.FinishMilestone),
                Act(3, 300, constraint: ActivityConstraint.NewStartOn(At(thursday))),
            },
            new[] { Rel(0, 0, 1), Rel(1, 1, 2) });
        var run = Schedule(schedule, Mode(sda), progressOverride);

        Assert.Equal(ActivityStatus.Completed, run.Status(0));
        Assert.Equal(ActivityStatus.NotStarted, run.Status(1));
        Assert.Equal((dataDate, dataDate + 600), run.Early(1));
        Assert.Equal((dataDate + 600, dataDate + 600), run.Early(2));
        Assert.Equal((thursday, thursday + 300), run.Early(3));
        Assert.Equal(thursday + 300, run.Fwd.projectFinish);
        Assert.Equal(thursday + 300 - (dataDate + 600), run.FinishFloat(2));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ForwardImpulseMarksActivitiesThatShiftWithTheDataDate(bool progressOverride)
    {
        // The chain starts at the data date, so every activity of it shifts when time moves on;
        // E, after A, waits for its constraint date (Tuesday 00:00), 360 minutes after A's finish.
        var schedule = MakeSchedule(480,
            Chain().Activities.rawArrayUnsafe.Append(Act(4, 60, constraint: ActivityConstraint.NewStartOn(At(Day)))).ToArray(),
            Chain().Relationships.rawArrayUnsafe.Append(Rel(4, 0, 4)).ToArray());
        var inputs = Build(schedule, ForwardPassMode.SDA, progressOverride);
        int acts = inputs.activities.rawArrayUnsafe.Length, rels = inputs.lags.rawArrayUnsafe.Length;
        var impulseData = new Engine.ImpulseData(int.MaxValue, int.MaxValue, int.MaxValue, new Dictionary<int, int>(),
            new TypedIndexArray<bool>(new bool[acts]), new TypedIndexArray<bool>(new bool[acts]),
            new TypedIndexArray<Engine.ActShiftingStatus>(new Engine.ActShiftingStatus[acts]), new HashSet<int>());
        var fwd = new ForwardPassOutput(acts, rels);
        Engine.scheduleWithImpulse(Engine.Impulse.Forward, impulseData, Engine.BackwardPassTarget.ProjectFinish, inputs,
            new ScheduleCalculationBuffers(acts), fwd, new BackwardPassOutput(acts, rels));

        var shifting = inputs.activityNames.rawArrayUnsafe.Select(id => (id, impulseData.actIsShiftingOutput[Array.IndexOf(inputs.activityNames.rawArrayUnsafe, id)].IsStartOrFinishShifting)).OrderBy(p => p.id).Select(p => p.Item2);
        Assert.Equal(new[] { true, true, true, true, false }, shifting);
        Assert.Equal(2580, fwd.projectFinish);
        // 24-hour work never stops; E is the next to shift, 360 minutes on.
        Assert.Equal(int.MaxValue, impulseData.minUntilNextStartJump);
        Assert.Equal(360, impulseData.minUntilNextPotentialIsShiftingChange);
    }

    [Fact]
    public void RemainingFinishToFinishLagCountsFromThePredecessorsFinishUntilTheSuccessorFinishes()
    {
        // Data date Monday 16:00. The predecessor finished at 12:00; the successor started but has
        // not finished, so 240 of the 480-minute lag remain.
        var schedule = MakeSchedule(960,
            new[] { Act(0, 0, actualStart: Some(480), actualFinish: Some(720)), Act(1, 300, actualStart: Some(600)) },
            new[] { Rel(0, 0, 1, RelationshipType.FinishToFinish, 480) });
        Assert.Equal(240, Build(schedule, ForwardPassMode.P6, false).remLags[0]);
    }

    [Fact]
    public void FinishSideDriverKeepsStartSuccessorsOfAFinishedActivityInactive()
    {
        // X finished out of sequence while its FF predecessor P is still to do; the SS successor
        // Y follows X's actual start, which nothing active drives.
        var schedule = MakeSchedule(960,
            new[] { Act(0, 600), Act(1, 240, actualStart: Some(480), actualFinish: Some(720)), Act(2, 300) },
            new[] { Rel(0, 0, 1, RelationshipType.FinishToFinish), Rel(1, 1, 2, RelationshipType.StartToStart) });
        Assert.Equal(new[] { true, false }, Schedule(schedule, ForwardPassMode.P6, false).Fwd.relDrivingDateIsActive.rawArrayUnsafe);
    }

    [Fact]
    public void CycleIsReportedWithTheActivitiesOnIt()
    {
        // 0 -> 1 -> 2 -> 1, and 2 -> 3 after the cycle.
        var schedule = MakeSchedule(480, new[] { Act(0, 60), Act(1, 60), Act(2, 60), Act(3, 60) },
            new[] { Rel(0, 0, 1), Rel(1, 1, 2), Rel(2, 2, 1), Rel(3, 2, 3) });
        var result = CalculationScheduleModule.create(schedule, Base, new TypedIndexArray<int>(new[] { 0, 1 }), ForwardPassMode.P6, false, false);

        var cycle = Assert.IsType<CalculationScheduleModule.CreationError.CycleDetected>(result.ErrorValue);
        Assert.Equal(new[] { 1, 2 }, cycle.Item.Select(act => act.Id));
    }

    [Fact]
    public void ErrorValuesPrintTheirCaseNameAndPayload()
    {
        var creation = CalculationScheduleModule.CreationError.NewCycleDetected(new[] { Act(7, 60) }).ToString();
        var export = XerOutput.ExportScheduleError.NewInputFileNotFound(new System.IO.FileNotFoundException("absent.xer")).ToString();

        Assert.True(creation.Contains("CycleDetected") && creation.Contains("Activity 7"), creation);
        Assert.True(export.Contains("InputFileNotFound") && export.Contains("absent.xer"), export);
    }

    [Fact]
    public void ScheduleWithoutDataDateIsRefused()
    {
        var result = CalculationScheduleModule.create(MakeSchedule(0, new[] { Act(0, 60) }, Array.Empty<Relationship>(), withDataDate: false),
            Base, new TypedIndexArray<int>(new[] { 0, 1 }), ForwardPassMode.P6, false, false);

        Assert.True(result.ErrorValue.IsNoDataDate);
    }
}
