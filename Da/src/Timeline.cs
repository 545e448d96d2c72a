/*
 * The timeline of an analysed dataset: one node per period and, under it, one per simulation
 * event (latest first, the revisions of the period's finish snapshot on top); pointers into it,
 * the conversion of a node pointer to a point of the simulation, and per-activity aggregation of
 * what the simulation's intervals say.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Da
{
    /// <summary>
    /// How a period moved the target finish: delay and recovery while the simulation ran from its
    /// start snapshot (start*), and by the revisions of its finish snapshot (finish*); netImpact is their sum.
    /// </summary>
    public readonly record struct TargetFinishStats(int startDelay, int startRecovery, int finishDelay, int finishRecovery, int netImpact);

    public sealed record TimelinePeriodProps(int periodIdx, TargetFinishStats targetFinishStats);

    public sealed record SimulationEventProps(int periodIdx, int eventIdx);

    /// <summary>An interval of time of the timeline.</summary>
    public readonly record struct TimelineInterval(int startInstant, int finishInstant);

    /// <summary>The revisions of a period's finish snapshot: the event, and the instant they apply at (schedule.finishInstant).</summary>
    public sealed record ScheduleRevisedEventProps(int periodIdx, int eventIdx, TimelineInterval schedule);

    public abstract record TimelineNodeType
    {
        public sealed record TimelinePeriod(TimelinePeriodProps item) : TimelineNodeType;
        public sealed record SimulationEvent(SimulationEventProps item) : TimelineNodeType;
        public sealed record ScheduleRevisedEvent(ScheduleRevisedEventProps item) : TimelineNodeType;
    }

    /// <summary>A node: its index in Timeline.nodes, what it stands for, its interval and its parent (-1 for a period).</summary>
    public sealed record TimelineNode(int idx, TimelineNodeType ty, int startInstant, int finishInstant, int parentIdx);

    public sealed record TimelineEventNodes(TimelineNode[] eventNodes);

    public sealed record Timeline(TimelineNode[] nodes, TypedIndexArray<TimelineNode> periodRoots, TypedIndexArray<TimelineEventNodes> timelineEventNodesByPeriod);

    /// <summary>An instant on a node.</summary>
    public sealed record TimelineNodePtr(TimelineNode Node, int instant)
    {
        public int nodeIdx => Node.idx;
    }

    public readonly record struct TimelineEventPtr(int nodeIdx, int instant);

    public static class TimelineModule
    {
        public static int getStartInstant(TimelineNode node) => node.startInstant;

        public static int getFinishInstant(TimelineNode node) => node.finishInstant;

        public static TimelineEventPtr convertToEventPtr(TimelineNodePtr ptr) => new TimelineEventPtr(ptr.nodeIdx, ptr.instant);

        /// <summary>
        /// The point of the simulation a pointer shows: an event node's event; on a period node, the
        /// state at the instant, after the last event finished by then (-1, the period start, before any).
        /// </summary>
        public static Simulation.SimulationPtr convertToSimPtr(Timeline timeline, TimelineEventPtr ptr)
        {
            switch (timeline.nodes[ptr.nodeIdx].ty)
            {
                case TimelineNodeType.SimulationEvent e:
                    return new Simulation.SimulationPtr(e.item.periodIdx, e.item.eventIdx);
                case TimelineNodeType.ScheduleRevisedEvent r:
                    return new Simulation.SimulationPtr(r.item.periodIdx, r.item.eventIdx);
                case TimelineNodeType.TimelinePeriod p:
                    int eventIdx = -1;
                    foreach (var node in timeline.timelineEventNodesByPeriod.rawArrayUnsafe[p.item.periodIdx].eventNodes)
                        if (node.ty is TimelineNodeType.SimulationEvent ev && node.finishInstant <= ptr.instant && ev.item.eventIdx > eventIdx)
                            eventIdx = ev.item.eventIdx;
                    return new Simulation.SimulationPtr(p.item.periodIdx, eventIdx);
                default:
                    throw new System.Exception("impossible");
            }
        }

        /// <summary>How a period moved the target finish: its events' changes before the revisions, and the revisions'.</summary>
        public static TargetFinishStats targetFinishStats(Simulation.DiffSimulation sim)
        {
            int startDelay = 0, startRecovery = 0, finishDelay = 0, finishRecovery = 0;
            foreach (var ev in sim.events.rawArrayUnsafe)
            {
                bool isRevision = ev.detail is Simulation.SimulationEventDetail.ScheduleRevised;
                if (ev.targetFinishChange > 0)
                {
                    if (isRevision) finishDelay += ev.targetFinishChange; else startDelay += ev.targetFinishChange;
                }
                else if (isRevision) finishRecovery -= ev.targetFinishChange;
                else startRecovery -= ev.targetFinishChange;
            }
            return new TargetFinishStats(startDelay, startRecovery, finishDelay, finishRecovery, startDelay - startRecovery + finishDelay - finishRecovery);
        }

        /// <summary>The timeline of the simulated periods: each period's node, then its event nodes, latest first.</summary>
        public static Timeline create(TypedIndexArray<Simulation.DiffSimulation> periodSimulations)
        {
            var nodes = new List<TimelineNode>();
            var roots = new TimelineNode[periodSimulations.rawArrayUnsafe.Length];
            var eventNodesByPeriod = new TimelineEventNodes[roots.Length];
            for (int p = 0; p < roots.Length; p++)
            {
                var sim = periodSimulations.rawArrayUnsafe[p];
                var root = new TimelineNode(nodes.Count, new TimelineNodeType.TimelinePeriod(new TimelinePeriodProps(p, targetFinishStats(sim))),
                    sim.diff.before.dataDate, sim.diff.after.dataDate, -1);
                nodes.Add(root);
                roots[p] = root;
                var eventNodes = new List<TimelineNode>();
                foreach (var ev in sim.events.rawArrayUnsafe.Reverse())
                {
                    TimelineNodeType ty = ev.detail is Simulation.SimulationEventDetail.ScheduleRevised
                        ? new TimelineNodeType.ScheduleRevisedEvent(new ScheduleRevisedEventProps(p, ev.idx, new TimelineInterval(ev.start, ev.finish)))
                        : new TimelineNodeType.SimulationEvent(new SimulationEventProps(p, ev.idx));
                    var node = new TimelineNode(nodes.Count, ty, ev.start, ev.finish, root.idx);
                    nodes.Add(node);
                    eventNodes.Add(node);
                }
                eventNodesByPeriod[p] = new TimelineEventNodes(eventNodes.ToArray());
            }
            return new Timeline(nodes.ToArray(), new TypedIndexArray<TimelineNode>(roots), new TypedIndexArray<TimelineEventNodes>(eventNodesByPeriod));
        }
    }

    public static class TimelineAggregation
    {
        /// <summary>
        /// The minutes an activity spent in each state through a period's simulation intervals, and
        /// the minutes of them it was critical or near-critical.
        /// </summary>
        public readonly record struct ActivityProgressStats(int executingMinutes, int outOfSequenceMinutes, int postponingMinutes, int stallingMinutes, int criticalMinutes, int nearCriticalMinutes);

        public static ActivityProgressStats activityProgressStats(Simulation.DiffSimulation sim, int actId)
        {
            var stats = new ActivityProgressStats();
            foreach (var ev in sim.events.rawArrayUnsafe)
            {
                if (ev.detail is not Simulation.SimulationEventDetail.Interval interval)
                    continue;
                int minutes = ev.finish - ev.start;
                foreach (var act in interval.item.Where(a => a.activityId == actId))
                {
                    stats = act.status switch
                    {
                        Simulation.IntervalStatus.Executing => stats with { executingMinutes = stats.executingMinutes + minutes },
                        Simulation.IntervalStatus.ExecutingOutOfSequence => stats with { outOfSequenceMinutes = stats.outOfSequenceMinutes + minutes },
                        Simulation.IntervalStatus.PostponingStart => stats with { postponingMinutes = stats.postponingMinutes + minutes },
                        _ => stats with { stallingMinutes = stats.stallingMinutes + minutes },
                    };
                    if (act.criticality == Simulation.Criticality.Critical)
                        stats = stats with { criticalMinutes = stats.criticalMinutes + minutes };
                    else if (act.criticality == Simulation.Criticality.NearCritical)
                        stats = stats with { nearCriticalMinutes = stats.nearCriticalMinutes + minutes };
                }
            }
            return stats;
        }
    }
}
