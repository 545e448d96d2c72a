/*
 * The simulation's records (what Simulation*.cs build and read), the small functions they call
 * (updateMaxProjectFinish, getDrivingPaths, createDrivingPathsInterval) and the closures of areSimEventSequencesEquivalent
 * and normalizeSimEvents (AreEventsEquivalent, MergeEventRun, ContinuesEventRun). Times are minutes from the dataset's base date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Drarotro.Scheduling;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Da
{
    public static partial class Simulation
    {
        /// <summary>target: the backward pass target (project finish or an activity); nearCriticalMinutes: the near-critical threshold in minutes.</summary>
        public sealed record SimulationParameters(Engine.BackwardPassTarget target, int nearCriticalMinutes);

        public enum Criticality { Critical = 0, NearCritical = 1, NonCritical = 2 }

        public enum IntervalStatus { PostponingStart = 0, StallingFinish = 1, Executing = 2, ExecutingOutOfSequence = 3 }

        /// <summary>What an activity did through an interval of the simulation.</summary>
        public readonly record struct ActivityInterval(int activityId, IntervalStatus status, Criticality criticality);

        /// <summary>An activity whose start (isStart) or finish was held back by the target finish moving: it could not jump.</summary>
        public readonly record struct StartJump(int activityId, bool isStart, bool canJump);

        public readonly record struct FinishJump(int activityId, bool isStart, bool canJump);

        /// <summary>
        /// An actual start or finish (isStart) that came before the schedule's forecast: workingTimeDelta
        /// working minutes before it; hasImpact when the activity was driving the target finish.
        /// </summary>
        public readonly record struct EarlyActual(int activityId, int forecast, int workingTimeDelta, bool isStart, bool wasInFinishEarlyPassAfterStall, bool hasImpact);

        /// <summary>Progress reported on an activity executing out of sequence, progressAmount working minutes.</summary>
        public readonly record struct OutOfSequenceActivityProgress(int activityId, short progressAmount, bool hasImpact);

        public readonly record struct OutOfSequenceDurationConsumptionInstant(int instant, int activityId, short amount);

        /// <summary>outOfSequenceProgresses: out-of-sequence progress; earlyActuals: early actuals.</summary>
        public sealed record RecoveryDetails(OutOfSequenceActivityProgress[] outOfSequenceProgresses, EarlyActual[] earlyActuals);

        /// <summary>Activities that consumed duration from start to finish.</summary>
        public sealed record DurationConsumptionInterval(int start, int finish, int[] activities);

        /// <summary>activityId: the activity; instant: the instant it started.</summary>
        public readonly record struct ActivityStartedEvent(int activityId, int instant);

        /// <summary>activityId: the activity; instant: the instant it finished.</summary>
        public readonly record struct ActivityFinishedEvent(int activityId, int instant);

        /// <summary>
        /// The kinds of simulation event: Tag 0 FinishJumps, 1 StartJumps, 2 Recovery, 3 Interval, and
        /// 4 ScheduleRevised, the revisions of the period's finish snapshot (the activities whose inputs changed).
        /// </summary>
        public abstract record SimulationEventDetail(int Tag)
        {
            public sealed record FinishJumps(FinishJump[] item) : SimulationEventDetail(0);
            public sealed record StartJumps(StartJump[] item) : SimulationEventDetail(1);
            public sealed record Recovery(RecoveryDetails item) : SimulationEventDetail(2);
            public sealed record Interval(ActivityInterval[] item) : SimulationEventDetail(3);
            public sealed record ScheduleRevised(int[] item) : SimulationEventDetail(4);

            public static SimulationEventDetail NewFinishJumps(FinishJump[] item) => new FinishJumps(item);
            public static SimulationEventDetail NewStartJumps(StartJump[] item) => new StartJumps(item);
            public static SimulationEventDetail NewRecovery(RecoveryDetails item) => new Recovery(item);
            public static SimulationEventDetail NewInterval(ActivityInterval[] item) => new Interval(item);
        }

        /// <summary>idx: index in the period's events; start..finish: its start and finish; targetFinishChange: the change of the target finish; detail: what happened.</summary>
        public sealed record SimulationEvent(int idx, int start, int finish, int targetFinishChange, SimulationEventDetail detail);

        /// <summary>pathsIdx: index of the driving paths; firstEvent..lastEvent: the first and last event they held through (none when no event).</summary>
        public readonly record struct DrivingPathsInterval(int pathsIdx, FSharpValueOption<int> firstEvent, FSharpValueOption<int> lastEvent);

        public readonly record struct PostprocessedDrivingPathsInterval(int pathsIdx, FSharpValueOption<int> firstEvent, FSharpValueOption<int> lastEvent, int start, int finish, bool isLastInterval);

        /// <summary>
        /// A period simulated: its diff; the target finish computed on the start and finish snapshots
        /// (beforeFinish, afterFinish), at the period start, after the simulation (mid) and after the
        /// revisions (end); the events, the distinct driving paths (sorted activity ids) and when each held.
        /// </summary>
        public sealed record DiffSimulation(
            Customization.CustomizedDiff diff,
            int beforeFinish,
            int afterFinish,
            int finishAtStart,
            int finishAtMid,
            int finishAtEnd,
            TypedIndexArray<SimulationEvent> events,
            TypedIndexArray<int[]> drivingPaths,
            PostprocessedDrivingPathsInterval[] drivingPathsSequence,
            DurationConsumptionInterval[] consumptionIntervals,
            OutOfSequenceDurationConsumptionInstant[] oosConsumptionInstants,
            ActivityStartedEvent[] syntheticActualStarts,
            ActivityFinishedEvent[] syntheticActualFinishes);

        /// <summary>A point of the simulation: a period, and the event in it (-1 the period start; events.Length after the revisions).</summary>
        public readonly record struct SimulationPtr(int periodIdx, int eventIdx) : IStructuralEquatable
        {
            public bool Equals(object other, IEqualityComparer comparer) => other is SimulationPtr that && Equals(that);

            public int GetHashCode(IEqualityComparer comparer) => GetHashCode();
        }

        internal static void updateMaxProjectFinish(FSharpRef<int> maxProjectFinish, ForwardPassOutput forwardPassOutput)
        {
            if (forwardPassOutput.projectFinish > maxProjectFinish.contents)
                maxProjectFinish.contents = forwardPassOutput.projectFinish;
        }

        /// <summary>The existing activities whose start or finish drives the target, in id order.</summary>
        public static int[] getDrivingPaths<TCalendarVersion>(ScheduleInputs<TCalendarVersion> inputs, BackwardPassOutput backwardPass)
        {
            var paths = new List<int>();
            for (int i = 0; i < backwardPass.actStartIsWeaklyCritical.rawArrayUnsafe.Length; i++)
            {
                if ((backwardPass.actStartIsWeaklyCritical.rawArrayUnsafe[i] || backwardPass.actFinishIsWeaklyCritical.rawArrayUnsafe[i])
                    && inputs.activities.rawArrayUnsafe[i].Exists)
                    paths.Add(i);
            }
            return paths.ToArray();
        }

        public static DrivingPathsInterval createDrivingPathsInterval(int pathsIdx, int firstEvtIdx, int lastEvtIdx) =>
            new DrivingPathsInterval(
                pathsIdx,
                firstEvtIdx <= lastEvtIdx ? FSharpValueOption<int>.NewValueSome(firstEvtIdx) : FSharpValueOption<int>.ValueNone,
                lastEvtIdx >= 0 ? FSharpValueOption<int>.NewValueSome(lastEvtIdx) : FSharpValueOption<int>.ValueNone);

        /// <summary>Whether two events of two simulations tell the same: times, target change and details.</summary>
        internal sealed class AreEventsEquivalent : FSharpFunc<Tuple<SimulationEvent, SimulationEvent>, bool>
        {
            readonly Dictionary<int, (IntervalStatus, Criticality)> statuses;
            readonly Dictionary<int, (bool, bool)> startFlags;
            readonly Dictionary<int, (bool, bool)> finishFlags;
            readonly Dictionary<int, (int, int, bool, bool, bool)> actuals;
            readonly Dictionary<int, (short, bool)> progresses;

            internal AreEventsEquivalent(Dictionary<int, (IntervalStatus, Criticality)> statuses, Dictionary<int, (bool, bool)> startFlags, Dictionary<int, (bool, bool)> finishFlags,
                Dictionary<int, (int, int, bool, bool, bool)> actuals, Dictionary<int, (short, bool)> progresses)
            {
                this.statuses = statuses;
                this.startFlags = startFlags;
                this.finishFlags = finishFlags;
                this.actuals = actuals;
                this.progresses = progresses;
            }

            static bool sameFlags(Dictionary<int, (bool, bool)> flags, (int id, bool isStart, bool canJump)[] jumps1, (int id, bool isStart, bool canJump)[] jumps2)
            {
                if (jumps1.Length != jumps2.Length)
                    return false;
                flags.Clear();
                foreach (var j in jumps1)
                    flags[j.id] = (j.isStart, j.canJump);
                return jumps2.All(j => flags.TryGetValue(j.id, out var f) && f == (j.isStart, j.canJump));
            }

            public override bool Invoke(Tuple<SimulationEvent, SimulationEvent> pair)
            {
                SimulationEvent e1 = pair.Item1, e2 = pair.Item2;
                if (e1.start != e2.start || e1.finish != e2.finish || e1.targetFinishChange != e2.targetFinishChange || e1.detail.Tag != e2.detail.Tag)
                    return false;
                switch (e1.detail, e2.detail)
                {
                    case (SimulationEventDetail.Interval i1, SimulationEventDetail.Interval i2):
                        if (i1.item.Length != i2.item.Length)
                            return false;
                        statuses.Clear();
                        foreach (var x in i1.item)
                            statuses[x.activityId] = (x.status, x.criticality);
                        return i2.item.All(x => statuses.TryGetValue(x.activityId, out var s) && s == (x.status, x.criticality));
                    case (SimulationEventDetail.StartJumps s1, SimulationEventDetail.StartJumps s2):
                        return sameFlags(startFlags, s1.item.Select(j => (j.activityId, j.isStart, j.canJump)).ToArray(), s2.item.Select(j => (j.activityId, j.isStart, j.canJump)).ToArray());
                    case (SimulationEventDetail.FinishJumps f1, SimulationEventDetail.FinishJumps f2):
                        return sameFlags(finishFlags, f1.item.Select(j => (j.activityId, j.isStart, j.canJump)).ToArray(), f2.item.Select(j => (j.activityId, j.isStart, j.canJump)).ToArray());
                    case (SimulationEventDetail.Recovery r1, SimulationEventDetail.Recovery r2):
                        return areRecoveryDetailsEquivalent(actuals, progresses, r2.item, r1.item, null);
                    case (SimulationEventDetail.ScheduleRevised v1, SimulationEventDetail.ScheduleRevised v2):
                        return v1.item.SequenceEqual(v2.item);
                    default:
                        return false;
                }
            }
        }

        /// <summary>One event for a run of events: the first's detail, from the first's start to the last's finish, their target changes summed, numbered idx.</summary>
        internal sealed class MergeEventRun : OptimizedClosures.FSharpFunc<int, SimulationEvent[], SimulationEvent>
        {
            internal static readonly MergeEventRun Instance = new MergeEventRun();

            public override SimulationEvent Invoke(int idx, SimulationEvent[] run) =>
                new SimulationEvent(idx, run[0].start, run[run.Length - 1].finish, run.Sum(e => e.targetFinishChange), run[0].detail);
        }

        /// <summary>Whether the next event continues the previous one's run: two intervals of the same activities in the same statuses, the next with no target change.</summary>
        internal sealed class ContinuesEventRun : OptimizedClosures.FSharpFunc<SimulationEvent, SimulationEvent, bool>
        {
            readonly Dictionary<int, (IntervalStatus, Criticality)> statuses;

            internal ContinuesEventRun(Dictionary<int, (IntervalStatus, Criticality)> statuses) => this.statuses = statuses;

            public override bool Invoke(SimulationEvent prev, SimulationEvent next)
            {
                if (!(prev.detail is SimulationEventDetail.Interval i1 && next.detail is SimulationEventDetail.Interval i2) || next.targetFinishChange != 0 || i1.item.Length != i2.item.Length)
                    return false;
                statuses.Clear();
                foreach (var x in i1.item)
                    statuses[x.activityId] = (x.status, x.criticality);
                return i2.item.All(x => statuses.TryGetValue(x.activityId, out var s) && s == (x.status, x.criticality));
            }
        }
    }
}
