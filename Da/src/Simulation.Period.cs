/*
 * The simulation of one period: the start snapshot's schedule run forward from its data date to
 * the finish snapshot's (simulateIntervals), the finish snapshot's actual starts and finishes applied as they
 * come, then the finish snapshot's revisions; and the target finish at each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Customization;
using Drarotro.Scheduling;
using Microsoft.FSharp.Core;
using Types;
using UtilFs.Collections;

namespace Da
{
    public static partial class Simulation
    {
        /// <summary>The engine's run on some inputs: its outputs and the target finish.</summary>
        internal static (ForwardPassOutput, BackwardPassOutput, int) scheduleOnce(Engine.BackwardPassTarget target, ScheduleInputs<UnifiedCalendarVersion> inputs)
        {
            // The counts come from the input arrays, and each call allocates its own buffers and
            // outputs. A result therefore shares no state with other calls or with the
            // simulation's buffers.
            int numActs = inputs.activities.rawArrayUnsafe.Length, numRels = inputs.lags.rawArrayUnsafe.Length;
            var forward = new ForwardPassOutput(numActs, numRels);
            var backward = new BackwardPassOutput(numActs, numRels);
            Engine.schedule(target, inputs, new ScheduleCalculationBuffers(numActs), forward, backward);
            return (forward, backward, getTargetFinish(target, forward));
        }

        /// <summary>
        /// With an activity target, the target finish is that activity's remaining early finish,
        /// indexed by the target's Item. Any other target uses the project finish.
        /// </summary>
        static int getTargetFinish(Engine.BackwardPassTarget target, ForwardPassOutput forward) =>
            target is Engine.BackwardPassTarget.Activity act ? forward.actRemEarlyFinishes.rawArrayUnsafe[act.Item] : forward.projectFinish;

        /// <summary>
        /// Simulates the period diff: its start snapshot's inputs run to the finish snapshot's data
        /// date, then the finish snapshot's revisions. inputsOf gives fresh inputs of a snapshot; cache
        /// gets the period's start, its state before the revisions (at its last event) and its end
        /// after them. A replay stops at runTo, before the period's finish: cache gets the state
        /// there (at the last event begun by then) and no simulation is returned.
        /// </summary>
        public static DiffSimulation simulateDiff(CancellationToken token, FSharpFunc<double, Unit> reportFraction, SimulationParameters parameters, CustomizedDiff diff,
            Func<int, ScheduleInputs<UnifiedCalendarVersion>> inputsOf, int baseDateDayOffset, Action<SimulationPtr, DelayCalculation.CachedScheduleInputsAndOutputs> cache, int runTo = int.MaxValue)
        {
            var target = parameters.target;
            int periodStart = diff.before.dataDate, periodFinish = diff.after.dataDate;
            var startInputs = inputsOf(diff.before.snapshotIndex);
            // The start snapshot is scheduled on its own inputs and cached under event index -1,
            // which marks the period's start before any event.
            var (beforeForward, beforeBackward, beforeFinish) = scheduleOnce(target, startInputs);
            cache(new SimulationPtr(diff.periodIndex, -1), new DelayCalculation.CachedScheduleInputsAndOutputs(startInputs, beforeForward, beforeBackward));
            var finishInputs = inputsOf(diff.after.snapshotIndex);
            // The finish snapshot's schedule gives afterFinish and afterBackward, which the
            // revision step uses later.
            var (afterForward, afterBackward, afterFinish) = scheduleOnce(target, finishInputs);
            // A second call to inputsOf for the start snapshot gives the inputs the simulation
            // advances. startInputs stays as cached for the period start.
            var scheduleInputs = inputsOf(diff.before.snapshotIndex);

            ActivityInputs[] acts = scheduleInputs.activities.rawArrayUnsafe, finishActs = finishInputs.activities.rawArrayUnsafe;
            int numActs = acts.Length, numRels = scheduleInputs.lags.rawArrayUnsafe.Length;
            // Actual dates are clamped into the period. With periodStart 10 and periodFinish 20,
            // an actual start of 5 becomes 10 and one of 25 becomes 20.
            int clamp(int t) => Math.Min(Math.Max(t, periodStart), periodFinish);
            var starts = new List<ActivityStartedEvent>();
            var finishes = new List<ActivityFinishedEvent>();
            var actMinRemainingBeforeStall = new Dictionary<int, int>();
            for (int i = 0; i < numActs; i++)
            {
                if (!acts[i].Exists)
                    continue;
                // For an activity in progress at the start, the minimum remaining before stall is
                // how much remaining duration the finish snapshot has consumed, floored at 0. For
                // example, remaining 8 at the start and 5 at the finish gives 3, while 10 at the
                // finish gives 0. This is recorded before the finish-existence check, so
                // activities the finish snapshot drops still get an entry.
                if (acts[i].isStarted && !acts[i].isFinished)
                    actMinRemainingBeforeStall.Add(i, Math.Max(0, acts[i].remainingDuration - diff.after.remainingDurations.rawArrayUnsafe[i]));
                // Activities missing from the finish snapshot produce no start or finish events.
                if (!finishActs[i].Exists)
                    continue;
                // An activity that started between the snapshots gets a start event. One that also
                // finished gets a finish event as well.
                if (!acts[i].isStarted && finishActs[i].isStarted)
                    starts.Add(new ActivityStartedEvent(i, clamp(finishActs[i].actualStart)));
                if (!acts[i].isFinished && finishActs[i].isFinished)
                    finishes.Add(new ActivityFinishedEvent(i, clamp(finishActs[i].actualFinish)));
            }

            var events = new List<SimulationEvent>();
            var syntheticActualStarts = new List<ActivityStartedEvent>();
            var syntheticActualFinishes = new List<ActivityFinishedEvent>();
            var engineBuffers = new ScheduleCalculationBuffers(numActs);
            var forwardPassOutput = new ForwardPassOutput(numActs, numRels);
            // The two backward-pass outputs sit in mutable FSharpRef cells given to both callees,
            // so they can change which output each cell holds. The initial schedule and driving
            // paths read cell A.
            var backwardPassOutputA = new FSharpRef<BackwardPassOutput>(new BackwardPassOutput(numActs, numRels));
            var backwardPassOutputB = new FSharpRef<BackwardPassOutput>(new BackwardPassOutput(numActs, numRels));
            var actWasPushed = new TypedIndexArray<bool>(new bool[numActs]);
            var actIsBeingPushed = new TypedIndexArray<bool>(new bool[numActs]);
            var actIsShifting = new TypedIndexArray<Engine.ActShiftingStatus>(new Engine.ActShiftingStatus[numActs]);
            var pseudoShiftingALAPActs = new HashSet<int>();
            // The dictionary and status arrays inside the impulse data are the same objects passed
            // separately to simulateIntervals, so both see one shared state.
            var impulseData = new Engine.ImpulseData(int.MaxValue, int.MaxValue, int.MaxValue, actMinRemainingBeforeStall, actWasPushed, actIsBeingPushed, actIsShifting, pseudoShiftingALAPActs);
            var getTarget = FSharpFunc<ForwardPassOutput, int>.FromConverter(forward => getTargetFinish(target, forward));

            // The simulation's inputs are scheduled into the shared buffers. finishAtStart is the
            // target finish before any actual at periodStart is applied.
            Engine.schedule(target, scheduleInputs, engineBuffers, forwardPassOutput, backwardPassOutputA.contents);
            int finishAtStart = getTarget.Invoke(forwardPassOutput);
            // The driving paths at index 0 belong to the start, and currDrivingPaths begins by
            // pointing at them.
            var drivingPaths = new List<int[]> { getDrivingPaths(scheduleInputs, backwardPassOutputA.contents) };
            var drivingPathsSequence = new List<DrivingPathsInterval>();
            var currTargetFinish = new FSharpRef<int>(finishAtStart);
            var currDrivingPaths = new FSharpRef<int>(0);
            var currDrivingPathsFirstEvtIdx = new FSharpRef<int>(0);
            var consumptionIntervals = new List<DurationConsumptionInterval>();
            var oosConsumptionInstants = new List<OutOfSequenceDurationConsumptionInstant>();
            int periodLength = periodFinish - periodStart;
            // Progress is reported about every hundredth of the period. 250 days gives a unit of
            // 2, while 50 days gives 0, raised to 1. The first report falls at periodStart +
            // reportingUnit, passed last below.
            int reportingUnit = Math.Max(1, periodLength / 100);
            // the actuals at the period start are applied before simulateIntervals's first step, as simulateIntervals applies each later one at the end of the step that reaches it
            applyActualsAndRecordRecovery(parameters, diff, events, scheduleInputs, engineBuffers, forwardPassOutput, actMinRemainingBeforeStall, new Dictionary<int, int>(), getTarget,
                starts.Where(e => e.instant == periodStart).Select(e => e.activityId).ToList(), finishes.Where(e => e.instant == periodStart).Select(e => e.activityId).ToList(),
                new HashSet<(int, int)>(), new HashSet<(int, int)>(), new List<EarlyActual>(), new List<OutOfSequenceActivityProgress>(), oosConsumptionInstants, drivingPaths,
                drivingPathsSequence, new List<(int, int)>(), backwardPassOutputA, backwardPassOutputB, new FSharpRef<int>(forwardPassOutput.projectFinish), currTargetFinish,
                currDrivingPaths, currDrivingPathsFirstEvtIdx, periodStart, false);
            // runTo is capped at periodFinish. A zero-length period passes a fraction of 0 instead
            // of dividing by zero. Only actuals after periodStart are queued, in order of their
            // instants.
            simulateIntervals(token, reportFraction, parameters, diff, events, periodStart, Math.Min(runTo, periodFinish), periodLength > 0 ? 1.0 / periodLength : 0.0, baseDateDayOffset, reportingUnit,
                scheduleInputs, engineBuffers, forwardPassOutput, diff.activitiesToRemove, syntheticActualStarts, syntheticActualFinishes,
                new Queue<ActivityStartedEvent>(starts.Where(e => e.instant > periodStart).OrderBy(e => e.instant)),
                new Queue<ActivityFinishedEvent>(finishes.Where(e => e.instant > periodStart).OrderBy(e => e.instant)), actMinRemainingBeforeStall,
                new TypedIndexArray<int>(new int[scheduleInputs.calendars.rawArrayUnsafe.Length]), new Dictionary<int, int>(),
                actWasPushed, actIsBeingPushed, actIsShifting, pseudoShiftingALAPActs, impulseData, getTarget, new int[numActs],
                new List<int>(), new List<int>(), new List<int>(), new List<int>(), new HashSet<int>(), new List<int>(), new List<int>(),
                new HashSet<(int, int)>(), new HashSet<(int, int)>(), new List<int>(), new HashSet<int>(), new List<StartJump>(), new List<FinishJump>(),
                new List<ActivityInterval>(), new List<EarlyActual>(), new List<OutOfSequenceActivityProgress>(), consumptionIntervals, oosConsumptionInstants,
                drivingPaths, drivingPathsSequence, new List<(int, int)>(), backwardPassOutputA, backwardPassOutputB, new FSharpRef<int>(forwardPassOutput.projectFinish),
                currTargetFinish, new FSharpRef<int>(int.MaxValue), new FSharpRef<bool>(false), currDrivingPaths, currDrivingPathsFirstEvtIdx,
                new FSharpRef<int>(0), new FSharpRef<int>(periodStart + reportingUnit), periodStart);
            // finishAtMid is the target finish after the simulated events, before the finish
            // snapshot's revisions.
            int finishAtMid = currTargetFinish.contents;
            // The mid state is cached when there were events or the replay stops early. Its event
            // index is the last event's, which is -1, the period start's index, when there is
            // none.
            if (events.Count > 0 || runTo < periodFinish)
            {
                // The simulated inputs are rescheduled into fresh outputs, so the cached outputs
                // are separate from the simulation's buffers.
                var (midForward, midBackward, _) = scheduleOnce(target, scheduleInputs);
                cache(new SimulationPtr(diff.periodIndex, events.Count - 1), new DelayCalculation.CachedScheduleInputsAndOutputs(scheduleInputs, midForward, midBackward));
            }
            // A replay ends here with only the cache filled, returning null.
            if (runTo < periodFinish)
                return null;

            // the finish snapshot's revisions: what its inputs hold that the simulation did not reach
            int[] revised = Enumerable.Range(0, numActs).Where(i =>
            {
                // An activity counts as revised when its existence, remaining duration, calendar,
                // constraint presence, actual start or actual finish differs between the simulated
                // inputs and the finish snapshot.
                ActivityInputs simulated = acts[i], revisedAct = finishActs[i];
                return simulated.Exists != revisedAct.Exists || simulated.remainingDuration != revisedAct.remainingDuration || simulated.calendarId != revisedAct.calendarId
                    || simulated.exists_activityConstraint != revisedAct.exists_activityConstraint || simulated.actualStart != revisedAct.actualStart || simulated.actualFinish != revisedAct.actualFinish;
            }).ToArray();
            // The revision event takes the next index and sits at periodFinish. Its delta is the
            // finish snapshot's target finish minus finishAtMid, so 120 against 115 gives 5.
            var revisionEvent = new SimulationEvent(events.Count, periodFinish, periodFinish, afterFinish - finishAtMid, new SimulationEventDetail.ScheduleRevised(revised));
            // New driving paths are recorded only when the revisions change them relative to the
            // current set.
            if (!areDrivingPathsEquivalentAfterRevisions(new HashSet<int>(drivingPaths[currDrivingPaths.contents]), afterBackward, finishInputs))
            {
                int[] pathsFound = getDrivingPaths(finishInputs, afterBackward);
                var cachedId = tryGetCachedDrivingPathsId(drivingPaths, pathsFound, finishInputs);
                // A cached matching set is reused by its index. Otherwise the found paths are
                // appended and take the index drivingPaths.Count.
                int newPaths = cachedId.IsSome ? cachedId.Value : drivingPaths.Count;
                if (cachedId.IsNone)
                    drivingPaths.Add(pathsFound);
                // The current paths interval is closed at the last simulated event, and the new
                // paths start at the revision event's index.
                drivingPathsSequence.Add(createDrivingPathsInterval(currDrivingPaths.contents, currDrivingPathsFirstEvtIdx.contents, events.Count - 1));
                currDrivingPaths.contents = newPaths;
                currDrivingPathsFirstEvtIdx.contents = events.Count;
            }
            events.Add(revisionEvent);
            // After the revision event is added, the last open interval is closed at it, so the
            // sequence covers every event.
            drivingPathsSequence.Add(createDrivingPathsInterval(currDrivingPaths.contents, currDrivingPathsFirstEvtIdx.contents, events.Count - 1));
            // The state after revisions is cached under the revision event's index, with the
            // finish snapshot's own inputs and outputs.
            cache(new SimulationPtr(diff.periodIndex, revisionEvent.idx), new DelayCalculation.CachedScheduleInputsAndOutputs(finishInputs, afterForward, afterBackward));

            var eventsArray = new TypedIndexArray<SimulationEvent>(events.ToArray());
            var pathsArray = new TypedIndexArray<int[]>(drivingPaths.ToArray());
            // afterFinish is passed twice: as the finish snapshot's own target finish and as the
            // period's end after revisions.
            return new DiffSimulation(diff, beforeFinish, afterFinish, finishAtStart, finishAtMid, afterFinish, eventsArray, pathsArray,
                postprocessPathsSequence(eventsArray, pathsArray, drivingPathsSequence.ToArray()), consumptionIntervals.ToArray(), oosConsumptionInstants.ToArray(),
                syntheticActualStarts.ToArray(), syntheticActualFinishes.ToArray());
        }
    }
}
