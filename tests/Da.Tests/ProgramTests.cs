/*
 * The program's init and update as its Elmish loop drives them: the licence check, then, with a
 * model holding the demo dataset (data/snapshots) analysed through DatasetInitialized, the jobs of
 * the screens. Commands run with a dispatch that collects the messages they send.
 */
using System.Collections.Concurrent;
using Da.Shared;
using Drarotro.Scheduling;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;
using static Da.DelayCalculation;
using static Da.Program;
using Cmds = Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<Da.Program.Msg, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.Unit>>;

namespace Da.Tests;

/// <summary>
/// Calls Program's init and update directly, as the Elmish loop would, and runs the returned
/// commands against dispatch functions that collect what they send. Messages come back on two
/// channels. Run gives each call's command replies their own collection. The holder's dispatch,
/// which init receives, feeds the dispatched queue, where the Gantt's UpdateGanttStructure messages
/// arrive. WithDataset builds an analysed model through DatasetLoaded, and the UpdateThrough and
/// GanttUpdated helpers apply one follow-up message each. Every wait for background work is capped
/// at 30 seconds, so a missing message fails the test instead of hanging it.
/// </summary>
public class ProgramTests
{
    /// <summary>
    /// Paths are resolved under the test assembly's output folder, so the data folder has to be
    /// present there when the tests run.
    /// </summary>
    static string DataFile(string name) => Path.Combine(AppContext.BaseDirectory, "data", name);

    /// <summary>
    /// The shutdown callback that Init hands to init sets this flag, and
    /// ExitFlushesTheLogsThenShutsDown reads it to see that the shutdown ran.
    /// </summary>
    bool shutDown;
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so each test gets its own holder
    /// and its own dispatched queue.
    /// </summary>
    readonly DispatchHolder holder = new();
    /// <summary>
    /// Collects every message sent through the holder's dispatch. GanttUpdated reads from it.
    /// </summary>
    readonly BlockingCollection<Msg> dispatched = new();

    /// <summary>
    /// The converter returns null because F# unit is represented as null at runtime.
    /// </summary>
    public ProgramTests() => holder.dispatch = FSharpFunc<Msg, Unit>.FromConverter(msg => { dispatched.Add(msg); return null; });

    /// <summary>
    /// Each call uses a new database file in the temp folder, named by a Guid, so settings stored
    /// in one test never reach another. Item1 drops init's commands, so the licence check never
    /// runs here.
    /// </summary>
    Model Init() =>
        init(new Types.ApplicationContext(new Types.DatabaseMetadata(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"))), holder, () => shutDown = true).Item1;

    /// <summary>The messages the commands send, waiting for those sent in the background.</summary>
    static Msg[] Run(Cmds cmds, int expected = 1)
    {
        // A fresh collection for each call keeps these replies apart from the holder's dispatched
        // queue.
        var sent = new BlockingCollection<Msg>();
        foreach (var cmd in cmds)
            cmd.Invoke(FSharpFunc<Msg, Unit>.FromConverter(msg => { sent.Add(msg); return null; }));
        var msgs = new List<Msg>();
        // The loop stops once expected messages have arrived, or when a 30 s wait brings nothing.
        // When a command sends nothing, the default expected of 1 gives an empty array after 30 s.
        while (msgs.Count < expected && sent.TryTake(out var msg, TimeSpan.FromSeconds(30)))
            msgs.Add(msg);
        return msgs.ToArray();
    }

    /// <summary>update, then the single message its command sends back, updated in turn.</summary>
    static Model UpdateThrough(Msg msg, Model model)
    {
        var (next, cmds) = update(msg, model);
        // Run stops at the first message, so Assert.Single fails only when no message arrived
        // within 30 s. Anything sent later is ignored.
        return update(Assert.Single(Run(cmds)), next).Item1;
    }

    /// <summary>update, then the message the Gantt's structure processor dispatches once done (UpdateGanttStructure), updated in turn.</summary>
    Model UpdateGanttThrough(Msg msg, Model model) => GanttUpdated(update(msg, model).Item1);

    /// <summary>model updated with the next UpdateGanttStructure the structure processor dispatches.</summary>
    Model GanttUpdated(Model model)
    {
        Msg updated;
        // Messages from the holder that are not UpdateGanttStructure are taken and dropped. Each
        // take waits up to 30 s, and a timeout fails the test.
        do Assert.True(dispatched.TryTake(out updated, TimeSpan.FromSeconds(30)));
        while (!updated.IsUpdateGanttStructure);
        // Only the UpdateGanttStructure message is applied to the model. The messages skipped
        // before it are lost.
        return update(updated, model).Item1;
    }

    /// <summary>The snapshots named (the demo's three by default) as the dataset dialog hands them on (DatasetLoaded), analysed in the background.</summary>
    Model WithDataset(params string[] snapshots)
    {
        // When no names are given, the three demo snapshots are loaded.
        var files = snapshots.Length > 0 ? snapshots : new[] { "demo-1", "demo-2", "demo-3" };
        var loaded = loadDataset(files.Select(name => new SnapshotToLoad(DataFile($"snapshots/{name}.xer"), 1)).ToArray(), true, "Demo").ResultValue;
        var stored = new DatasetManagement.StoredDataset(Guid.NewGuid(), 0, DataFile("snapshots"), "Demo", DateTime.Now, DateTime.Now);
        // The loaded data passes through alignUnalignedActivities and then
        // convertResourceDependentActivities before it reaches DatasetManagement as an external
        // DatasetLoaded. UpdateThrough then applies the one message the analysis command sends
        // back.
        var model = UpdateThrough(Msg.NewDatasetManagement(DatasetManagement.Msg.NewExternal(DatasetManagement.ExternalMsg.NewDatasetLoaded(stored, "Demo",
            convertResourceDependentActivities(alignUnalignedActivities(loaded))))), Init());
        // With no modal and the title set to Demo, the analysed dataset has been adopted. An
        // ErrorOccurred would have left an Error modal instead.
        Assert.Equal((ModalDisplay.NoModal, "Demo"), (model.Modal, model.Title));
        return model;
    }

    [Fact]
    public void StartChecksTheLicenceWhoseRefusalKeepsTheDatasetDialogClosed()
    {
        // The test calls init itself rather than Init, so it keeps the startup commands and can
        // run them.
        var (model, cmds) = init(new Types.ApplicationContext(new Types.DatabaseMetadata(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"))), new DispatchHolder(), () => { });
        // The only reply the startup commands are expected to send is CheckLicense.
        var check = Assert.Single(Run(cmds));
        Assert.True(check.IsCheckLicense);

        // Applying the check in this test environment leaves the model unlicensed.
        model = update(check, model).Item1;
        Assert.False(model.License.IsLicensed);
        // While unlicensed, OpenDataset shows the License modal instead of the dataset dialog. It
        // builds no dataset management state and returns no command.
        var (opened, openCmds) = update(Msg.OpenDataset, model);
        Assert.Equal(ModalDisplay.License, opened.Modal);
        Assert.Null(opened.DatasetManagement);
        Assert.Empty(openCmds);
    }

    [Fact]
    public void PanesColumnsAndReportingSettingAreReadBackAtStart()
    {
        // Init's database file holds the pane, column and reporting settings stored by the three
        // updates below.
        var model = Init();
        var pane = new ScreenPaneState(0.25, true);
        model = update(Msg.NewUpdatePanes(new PaneStates(MapModule.OfSeq(new[] { Tuple.Create("timeline pane", pane) })), "timeline pane", pane), model).Item1;
        model = update(Msg.NewUpdateGanttColumns(new[] { new GanttColumn("Name", 120.5) }), model).Item1;
        model = update(Msg.ChangeReportingSetting, model).Item1;

        // Running init again on the same AppCtx reads the settings back from that same database.
        // After one ChangeReportingSetting, ShowNearCriticalInReport reads back as true.
        var restarted = init(model.AppCtx, new DispatchHolder(), () => { }).Item1;
        Assert.Equal(pane, restarted.Panes.byName["timeline pane"]);
        Assert.Equal(new[] { new GanttColumn("Name", 120.5) }, restarted.GanttColumns);
        Assert.True(restarted.ShowNearCriticalInReport);
    }

    [Fact]
    public void PeriodSectionThenGanttButtonGoesToTheGanttAtThePeriodsStart()
    {
        // Report sections run overview, period 0, period 1, so section 2 is the second period.
        var model = update(Msg.NewGoToReportSection(2), WithDataset()).Item1;
        var dataset = model.Dataset.Value;
        // The ValueSome(2) passed here is the same section index.
        var msg = handleBtnActivityOnGanttClick(model, dataset, new ActivateActivityCommandOptions(ActivityFocusBehavior.ZoomToBar), FSharpValueOption<int>.NewValueSome(2), null);

        // The handler returns one compound message. Applying it switches to the Gantt screen and
        // sets the current instant.
        Assert.True(msg.IsCompoundMsg);
        model = update(msg, model).Item1;
        // Period index 1 is the period that section 2 shows. Its root node and start instant are
        // where the Gantt should land.
        var periodRoot = dataset.Partitioned.timeline.periodRoots.rawArrayUnsafe[1];
        Assert.True(model.Screen.IsGantt);
        Assert.Equal((periodRoot.idx, periodRoot.startInstant), (model.Dataset.Value.CurrentInstant.Value.nodeIdx, model.Dataset.Value.CurrentInstant.Value.instant));
    }

    [Fact]
    public void MovingTheCurrentInstantByADaySelectsTheNodeADayLater()
    {
        var model = WithDataset();
        var root = model.Dataset.Value.Partitioned.timeline.periodRoots.rawArrayUnsafe[0];
        // The first period's root node is selected at its start instant.
        model = update(Msg.NewSelectTimelineNode(FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>>.NewValueSome(
            new(FSharpValueOption<int>.NewValueSome(root.startInstant), false, root.idx, Controls.SuperListBoxSelectionOffsetMode.SelectNodeWith_startTime))), model).Item1;
        // The Gantt control gets the root's start-to-finish interval as its session range before
        // the move is requested.
        model.GanttControl.SetSessionParams(new GanttControlSessionParams(new CoordinateInterval(root.startInstant, root.finishInstant)));

        var msg = handleMoveCurrentInstantRequested(new MoveCurrentInstantParameter(false, MoveCurrentInstantUnit.Day, true), model, model.Dataset.Value, null);
        model = update(msg, model).Item1;
        // Instants count minutes, so moving one day adds 1440 and the current instant goes from
        // root.startInstant to root.startInstant + 1440.
        Assert.Equal((root.idx, root.startInstant + 1440), (model.Dataset.Value.CurrentInstant.Value.nodeIdx, model.Dataset.Value.CurrentInstant.Value.instant));
        // restricted to the period, a move past its end stops at it
        var late = handleSetCurrentInstantRequested(new SetCurrentInstantParameter(root.finishInstant + 99999, true), model.Dataset.Value, null);
        // The handler is restricted to the period. It returns a SelectTimelineNode whose instant
        // is clamped, so root.finishInstant + 99999 becomes root.finishInstant.
        Assert.Equal(root.finishInstant, ((Msg.SelectTimelineNode)late).Item.Value.instant.Value);
    }

    [Fact]
    public void TheGanttShowsTheStateAtTheInstantChosenAndAtTheFirstPeriodsStartBeforeAny()
    {
        // plant-2 and plant-3 at 03-10 08:00: B110 and B200 in progress; B110 finishes 03-10 16:00, at the end of the first event
        var model = GanttUpdated(WithDataset("plant-2", "plant-3"));
        // Shown keeps only activity rows and maps each row's activity index to its code. It reads
        // the local model when called, so it sees every later reassignment.
        string[] Shown() => model.GanttControl.Rows.Select(model.GanttRepository.GetRowData).OfType<Gantt.GanttRowData.ActivityRow>()
            .Select(row => model.Dataset.Value.Partitioned.dataset.schedule.data.network.activityCodes.rawArrayUnsafe[row.Item1]).ToArray();

        // Each filter message rebuilds the Gantt structure, so UpdateGanttThrough waits for that
        // rebuild before Shown is read.
        model = UpdateGanttThrough(Msg.NewSetGanttIsFilteringEnabled(true), model);
        model = UpdateGanttThrough(Msg.NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter.InProgress, true), model);
        Assert.Equal(new[] { "B110", "B200" }, Shown());
        model = update(Msg.GanttMoveSelectionDown, model).Item1;
        // After one GanttMoveSelectionDown, the dataset's selected row is the Gantt's first row.
        Assert.Equal(FSharpValueOption<int>.NewValueSome(model.GanttControl.Rows[0]), model.Dataset.Value.ViewState.selectedRow);

        // the period's node chosen at its start, as the report's Gantt button does
        var root = model.Dataset.Value.Partitioned.timeline.periodRoots.rawArrayUnsafe[0];
        // The filtering enabled above stays on when the timeline node changes.
        model = UpdateGanttThrough(Msg.NewSelectTimelineNode(FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>>.NewValueSome(
            new(FSharpValueOption<int>.NewValueSome(root.startInstant), false, root.idx, Controls.SuperListBoxSelectionOffsetMode.SelectNodeWith_startTime))), model);
        Assert.Equal(new[] { "B110", "B200" }, Shown());
    }

    [Fact]
    public void AGanttFilterToggledIsStoredWithTheDataset()
    {
        var model = WithDataset();
        // One update stores the active filter both in the dataset's view state and in the
        // database.
        model = update(Msg.NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter.Critical, true), model).Item1;
        var dataset = model.Dataset.Value;
        Assert.Contains(Gantt.BuiltInActivityFilter.Critical, dataset.ViewState.filterGroupSortOptions.activeFilters);
        // Gantt.readViewSettings reads the filter back from the database under the dataset's Id.
        Assert.Contains(Gantt.BuiltInActivityFilter.Critical, Gantt.readViewSettings(model.AppCtx.database, dataset.Id).options.activeFilters);
    }

    [Fact]
    public void ATargetChangeReanalysesAndACancelledOneRestoresTheOldTarget()
    {
        var model = WithDataset();
        var build = new ElementHandle(FSharpValueOption<int>.NewValueSome(2), "A1020", "Build");
        // UpdateThrough runs the reanalysis command, so changed holds the finished simulation with
        // the new target.
        var changed = UpdateThrough(Msg.NewSetTargetActivityView(build), model);
        Assert.Equal(ModalDisplay.NoModal, changed.Modal);
        // The target becomes Activity(2), the index carried by the handle.
        Assert.Equal(Engine.BackwardPassTarget.NewActivity(2), changed.Dataset.Value.Partitioned.simulation.parameters.target);
        Assert.Equal("A1020", changed.Dataset.Value.Simulation.TargetHandle.code);

        // Applying the same message without running its command leaves the model in the Processing
        // modal, which holds a Restore value.
        var (processing, _) = update(Msg.NewSetTargetActivityView(build), model);
        var restore = ((ModalDisplay.Processing)processing.Modal).Restore;
        // Cancelling with that Restore brings back ProjectFinish as both the backward pass target
        // and the target handle.
        var cancelled = update(Msg.NewCancelDatasetProcessing(restore), processing).Item1;
        Assert.Equal(ModalDisplay.NoModal, cancelled.Modal);
        Assert.Equal(Engine.BackwardPassTarget.ProjectFinish, cancelled.Dataset.Value.Simulation.BackwardPassTarget);
        Assert.Equal(ElementHandle.ProjectFinish, cancelled.Dataset.Value.Simulation.TargetHandle);
    }

    /// <summary>Cancels as the processing window's Cancel does (CancelDatasetProcessing) once the analysis has simulated the percent of the period.</summary>
    sealed class CancelInPeriod(int period, int percent, Func<Model> cancel) : IProgress<CalculationProgress>
    {
        /// <summary>
        /// Holds the model from the first cancel. The ??= stops later matching reports from
        /// cancelling again.
        /// </summary>
        internal Model cancelled;

        public void Report(CalculationProgress progress)
        {
            // A report cancels when its step equals period and its percent equals percent. For
            // example, (1, 0) cancels on the first report of step 1 at 0%.
            if ((progress.step, progress.percent) == (period, percent))
                cancelled ??= cancel();
        }
    }

    /// <summary>
    /// The Gantt shows the driving path (its filter on) of the project finish; Procure (A1030, float
    /// 56 h) is made the target, and the reanalysis cancelled as period 1 begins or as period 2, the
    /// last, ends (after the simulation's last look at the cancel). The restored Gantt and schedule
    /// details at period 1's start, then at period 2's, are the project finish's: Design - Build -
    /// Test - Finish to 01-30 16:00, then Build - Test - Finish to 01-31 16:00, critical these alone
    /// (Procure's driving path would be Design - Procure).
    /// </summary>
    [Theory]
    [InlineData(1, 0)]
    [InlineData(2, 100)]
    public void AReanalysisCancelledInAPeriodLeavesThePreviousTargetsScheduleAtEachPeriodsStart(int period, int percent)
    {
        // The Gantt starts out showing the driving path of the project finish, with the filter on.
        var model = GanttUpdated(WithDataset());
        model = UpdateGanttThrough(Msg.NewSetGanttIsFilteringEnabled(true), model);
        model = UpdateGanttThrough(Msg.NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter.DrivingPath, true), model);

        // update only switches the model to Processing. The test discards its command and runs
        // RunResimulationWithTarget itself, so the cancel reporter fires during that run.
        var (processing, _) = update(Msg.NewSetTargetActivityView(new ElementHandle(FSharpValueOption<int>.NewValueSome(3), "A1030", "Procure")), model);
        // The cancel applies CancelDatasetProcessing with the Restore to the processing model, as
        // the window's Cancel does.
        var cancel = new CancelInPeriod(period, percent, () => update(Msg.NewCancelDatasetProcessing(((ModalDisplay.Processing)processing.Modal).Restore), processing).Item1);
        // .Result blocks until the resimulation task ends, and IsCanceled shows that the cancel
        // was seen.
        Assert.True(RunResimulationWithTarget(processing.AppCtx, processing, processing.Dataset.Value, Engine.BackwardPassTarget.NewActivity(3), cancel, Task.CompletedTask).Result.IsCanceled);

        // The dataset is the same, so this data turns the restored model's row indices into codes.
        var data = model.Dataset.Value.Partitioned.dataset;
        void AssertShown(Model shown, string drivingPath, int finishDay, int critical)
        {
            // Activity rows give their code and WBS rows their short code. Any other row joins as
            // empty, since string.Join treats null as an empty string.
            Assert.Equal(drivingPath, string.Join(" ", shown.GanttControl.Rows.Select(row => shown.GanttRepository.GetRowData(row) switch
            {
                Gantt.GanttRowData.ActivityRow act => data.schedule.data.network.activityCodes.rawArrayUnsafe[act.Item1],
                Gantt.GanttRowData.WbsRow wbs => data.schedule.data.wbsNodes.rawArrayUnsafe[wbs.Item].shortCode,
                _ => null
            })));
            var details = shown.Dataset.Value.ViewState.scheduleDetailsManager.currentInfo;
            // The expected finish is 16:00 on the given January 2024 day, converted to minutes
            // from the data's base date. It is compared together with the schedule details'
            // critical count.
            Assert.Equal((Calendars.dateTimeToMin(data.baseDate, new DateTime(2024, 1, finishDay, 16, 0, 0)), critical), (details.projectFinish, details.numCritical));
        }
        // The test waits for the structure rebuild after the cancel, then checks period 1's start:
        // finish 01-30 with 4 critical.
        model = GanttUpdated(cancel.cancelled);
        AssertShown(model, "DEMO CON A1020 T A1040 A1050 ENG A1010", 30, 4);
        var root = model.Dataset.Value.Partitioned.timeline.periodRoots.rawArrayUnsafe[1];
        // Period 2's root is selected at its start. The expected finish is 01-31 with 3 critical.
        AssertShown(UpdateGanttThrough(Msg.NewSelectTimelineNode(FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>>.NewValueSome(
            new(FSharpValueOption<int>.NewValueSome(root.startInstant), false, root.idx, Controls.SuperListBoxSelectionOffsetMode.SelectNodeWith_startTime))), model),
            "DEMO CON A1020 T A1040 A1050", 31, 3);
    }

    [Fact]
    public void ANearCriticalEditSubmittedReanalysesWithTheThreshold()
    {
        var model = WithDataset();
        model = update(Msg.StartNearCriticalEdit, model).Item1;
        // The value entered is 8, in hours.
        model = update(Msg.NewEditNearCritical(8), model).Item1;
        model = UpdateThrough(Msg.SubmitNearCriticalEdit, model);
        // The threshold reaches the simulation in minutes: 8 h × 60 = 480.
        Assert.Equal(480, model.Dataset.Value.Partitioned.simulation.parameters.nearCriticalMinutes);
        Assert.False(model.Dataset.Value.Simulation.IsEditingNearCritical);
    }

    [Fact]
    public void FindByCodeHoldsTheActivityAndGoesToItOnTheScreenShown()
    {
        var model = update(Msg.NewSelectScreen(Screen.Network), WithDataset()).Item1;
        // The lookup ignores case: "a1030" finds A1030, activity index 3.
        var (found, cmds) = update(Msg.NewFindActivity(new FindActivityArgs("a1030")), model);
        Assert.Equal("A1030", found.Dataset.Value.FindState.ToFind.Value.handle.code);
        // With the Network screen shown, the single follow-up message goes to that activity on the
        // network.
        Assert.Equal(Msg.NewGoToNetworkActivity(FSharpValueOption<int>.NewValueSome(3)), Assert.Single(Run(cmds)));
        // An unknown code produces no command.
        Assert.Empty(update(Msg.NewFindActivity(new FindActivityArgs("nope")), model).Item2);
    }

    [Fact]
    public void AnErrorIsShown()
    {
        var error = new InvalidOperationException("broken");
        // The Error modal is compared by value with the same exception instance.
        Assert.Equal(new ModalDisplay.Error(error), update(Msg.NewErrorOccurred(error), Init()).Item1.Modal);
    }

    [Fact]
    public void ExitFlushesTheLogsThenShutsDown()
    {
        // Exit starts a chain in which each command sends exactly one message: FlushLogs, then
        // FlushLogsCompleted, then ShutDown.
        var (exiting, cmds) = update(Msg.Exit, Init());
        var flush = Assert.Single(Run(cmds));
        Assert.True(flush.IsFlushLogs);
        // The exiting model is reused for every step because only the commands matter here.
        var (_, flushCmds) = update(flush, exiting);
        var completed = Assert.Single(Run(flushCmds));
        Assert.True(completed.IsFlushLogsCompleted);
        var shut = Assert.Single(Run(update(completed, exiting).Item2));
        Assert.True(shut.IsShutDown);
        update(shut, exiting);
        // Applying ShutDown calls the callback passed to init, which sets shutDown.
        Assert.True(shutDown);
    }
}
