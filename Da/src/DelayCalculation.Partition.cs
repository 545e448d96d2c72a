/*
 * The analysis of a loaded dataset: its snapshots unified under one set of activity,
 * relationship, WBS and calendar ids (DelayCalculation.LoadedDatasetEqualityAndUnification.cs's unifyWbsNode,
 * unifyActivity and externalRelationshipWithDrivingDate), cut into periods between consecutive
 * snapshots, each period simulated (Simulation.simulateDiff), and the timeline of the results;
 * reanalysis reruns the simulation on the unified snapshots with another target or near-critical
 * threshold.
 *
 * Unified activity ids follow the order in which the engine's inputs builder visits the union of
 * the snapshots' networks, so an activity's id is also its index in every snapshot's
 * ScheduleInputs. Level-of-effort and WBS-summary activities, which the engine does not schedule,
 * are left out. Calendars are unified by their index in each snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Drarotro;
using Drarotro.Scheduling;
using Microsoft.FSharp.Core;
using Types;
using UtilFs.Collections;
using static Drarotro.Scheduling.Calendars;

namespace Da
{
    public static partial class DelayCalculation
    {
        /// <summary>How the engine schedules the snapshots.</summary>
        public sealed record SchedulingOptions(bool useProgressOverride, bool ignoreRetainedLogicForStartToStart);

        /// <summary>Where the analysis is: step of numSteps, what it does, and the percent done of the step.</summary>
        public sealed record CalculationProgress(int step, int numSteps, string description, int percent);

        /// <summary>
        /// A snapshot over the unified activities: its schedule holds every unified activity and
        /// relationship at its unified id (those the snapshot lacks, with activityExists or
        /// relationshipExists false, copied from another snapshot); each activity's name id, WBS
        /// node, position in the file (activityOrdinals, int.MaxValue when absent), finish as the XER gives it
        /// (activityFinishes: actual, else remaining; int.MinValue when none) and remaining duration (0 when finished or absent);
        /// the project's finish as the XER gives it (projectFinish, scd_end_date);
        /// warnings (resource-dependent activities) and errors (unaligned activities) of loading.
        /// </summary>
        public sealed record UnifiedSnapshot(
            int snapshotIndex,
            SnapshotToLoad source,
            Schedule schedule,
            bool[] activityExists,
            bool[] relationshipExists,
            TypedIndexArray<int> activityNames,
            TypedIndexArray<int> activityWbsNodeIds,
            TypedIndexArray<int> activityOrdinals,
            int dataDate,
            TypedIndexArray<int> activityFinishes,
            FSharpValueOption<int> projectFinish,
            TypedIndexArray<int> remainingDurations,
            string[] warnings,
            string[] errors,
            TypedIndexArray<UnifiedCalendarVersion> calendarVersions);

        public sealed record UnifiedDataset(DateTime baseDate, string name, TypedIndexArray<UnifiedSnapshot> snapshots, UnifiedSchedule<ProcessedCalendar> schedule);

        public sealed record DatasetSimulation(Simulation.SimulationParameters parameters, TypedIndexArray<Simulation.DiffSimulation> periodSimulations, SchedulingOptions options);

        /// <summary>An analysed dataset: the unified snapshots (the source of reanalysis), the period simulations and their timeline.</summary>
        public sealed record PartitionedDataset(UnifiedDataset dataset, DatasetSimulation simulation, Timeline timeline);

        /// <summary>A snapshot's engine inputs as simulated at a point, with the engine's outputs on them.</summary>
        public sealed record CachedScheduleInputsAndOutputs(ScheduleInputs<UnifiedCalendarVersion> inputs, ForwardPassOutput forwardPassOutput, BackwardPassOutput backwardPassOutput);

        /// <summary>The inputs and outputs of the points of the simulation computed so far: each period's start, its state before the revisions and its end after them, and the points replayed (scheduleAt).</summary>
        public sealed class ScheduleInputsOutputsCache
        {
            readonly Dictionary<Simulation.SimulationPtr, CachedScheduleInputsAndOutputs> entries = new();

            public void Clear()
            {
                lock (entries) entries.Clear();
            }

            public void Add(Simulation.SimulationPtr ptr, CachedScheduleInputsAndOutputs entry)
            {
                lock (entries) entries[ptr] = entry;
            }

            public FSharpValueOption<CachedScheduleInputsAndOutputs> tryGet(Simulation.SimulationPtr ptr)
            {
                lock (entries) return UtilFs.General.tryGetv(entries, ptr);
            }

            /// <summary>Holds the entries of other alone, in one step.</summary>
            public void ReplaceWith(ScheduleInputsOutputsCache other)
            {
                lock (entries)
                {
                    entries.Clear();
                    foreach (var pair in other.entries)
                        entries[pair.Key] = pair.Value;
                }
            }
        }

        static bool isScheduled(Activity activity) => activity.ActivityType != ActivityType.LevelOfEffort && activity.ActivityType != ActivityType.WbsSummary;

        /// <summary>The unified activities in the order of a breadth-first pass from those without predecessors, as CalculationScheduleModule.create visits them.</summary>
        static List<UnificationActivity> topologicalOrder(List<UnificationActivity> activities)
        {
            var index = new Dictionary<UnificationActivity, int>(ReferenceEqualityComparer.Instance);
            for (int i = 0; i < activities.Count; i++)
                index.Add(activities[i], i);
            var predCounts = activities.Select(act => act.predecessors.Count).ToArray();
            var succs = activities.Select(_ => new List<int>()).ToArray();
            for (int i = 0; i < activities.Count; i++)
                foreach (var (pred, _) in activities[i].predecessors)
                    succs[index[pred]].Add(i);
            var ready = new Queue<int>(Enumerable.Range(0, activities.Count).Where(i => predCounts[i] == 0));
            var order = new List<UnificationActivity>();
            while (ready.Count > 0)
            {
                int i = ready.Dequeue();
                order.Add(activities[i]);
                foreach (int succ in succs[i])
                    if (--predCounts[succ] == 0)
                        ready.Enqueue(succ);
            }
            if (order.Count < activities.Count)
                throw new InvalidOperationException("the snapshots' relationships together form a cycle: " + string.Join(", ", activities.Where((_, i) => predCounts[i] > 0).Select(act => act.code)));
            return order;
        }

        /// <summary>The dataset's snapshots under one set of ids.</summary>
        public static UnifiedDataset unify(LoadedDataset loaded)
        {
            DateTime baseDate = loaded.baseDate;
            Schedule[] schedules = loaded.schedules.rawArrayUnsafe;
            int numSnapshots = schedules.Length;

            // activities by code, with their names and the union of their predecessors, in order of appearance
            var byCode = new Dictionary<string, UnificationActivity>();
            var appearance = new List<UnificationActivity>();
            var predKeys = new HashSet<(string, string, RelationshipType)>();
            foreach (Schedule schedule in schedules)
            {
                foreach (Activity act in schedule.Activities.rawArrayUnsafe.Where(isScheduled))
                {
                    if (!byCode.TryGetValue(act.Code, out var unified))
                    {
                        unified = new UnificationActivity(act.Code, new List<string>(), new List<(UnificationActivity, RelationshipType)>());
                        byCode.Add(act.Code, unified);
                        appearance.Add(unified);
                    }
                    if (!unified.names.Contains(act.Name))
                        unified.names.Add(act.Name);
                }
            }
            foreach (Schedule schedule in schedules)
            {
                foreach (Relationship rel in schedule.Relationships.rawArrayUnsafe)
                {
                    Activity pred = schedule.Activities.rawArrayUnsafe[rel.PredActId], succ = schedule.Activities.rawArrayUnsafe[rel.SuccActId];
                    if (isScheduled(pred) && isScheduled(succ) && predKeys.Add((pred.Code, succ.Code, rel.RelType)))
                        byCode[succ.Code].predecessors.Add((byCode[pred.Code], rel.RelType));
                }
            }

            // global ids in the engine's order (unifyActivity)
            List<UnificationActivity> ordered = topologicalOrder(appearance);
            int numActs = ordered.Count, numRels = predKeys.Count;
            var activityNames = new Drarotro.Helpers.AutoIncrementDictionary<(int, string)>();
            var globalActIdByActCode = new Dictionary<string, int>();
            var globalRelIdByGlobalActIds = new Dictionary<(int, int, RelationshipType), int>();
            var predRels = new UnifiedRel[numRels];
            var predHandles = new RelsHandle[numActs];
            var deferred = new List<(int, string, int, RelationshipType)>();
            var actCodes = new string[numActs];
            FSharpRef<int> nextActId = new(0), nextRelId = new(0);
            foreach (var act in ordered)
                unifyActivity(activityNames, globalActIdByActCode, globalRelIdByGlobalActIds, predRels, predHandles, deferred, actCodes, nextActId, nextRelId, act);
            foreach (var (relId, predCode, succId, relType) in deferred)
            {
                int predId = globalActIdByActCode[predCode];
                globalRelIdByGlobalActIds.Add((predId, succId, relType), relId);
                predRels[relId] = new UnifiedRel(relId, predId, succId, relType);
            }
            var succRels = predRels.OrderBy(rel => rel.predId).ThenBy(rel => rel.id).ToArray();
            var succHandles = new RelsHandle[numActs];
            for (int i = 0, start = 0; i < numActs; i++)
            {
                int count = 0;
                while (start + count < succRels.Length && succRels[start + count].predId == i)
                    count++;
                succHandles[i] = new RelsHandle(start, count);
                start += count;
            }
            var names = new string[activityNames.Count];
            foreach (var pair in activityNames)
                names[pair.Value] = pair.Key.Item2;
            var network = new UnifiedNetwork(new TypedIndexArray<string>(actCodes), new TypedIndexArray<string>(names),
                new TypedIndexArray<RelsHandle>(predHandles), new TypedIndexArray<UnifiedRel>(predRels), new TypedIndexArray<RelsHandle>(succHandles), succRels);

            // WBS by full code (unifyWbsNode), calendars by index
            var fullCodeToNodeGlobalId = new Drarotro.Helpers.AutoIncrementDictionary<string>();
            var globalNodesById = new Dictionary<int, UnifiedWbsNode>();
            var wbsNodeNames = new Drarotro.Helpers.AutoIncrementDictionary<string>();
            var nodeGlobalIdsBySnapshot = new TypedIndexArray<int>[numSnapshots];
            var processedCalendars = new List<ProcessedCalendar>();
            var calendarVersions = new List<UnifiedCalendarVersion>();
            var versionsBySnapshot = new TypedIndexArray<UnifiedCalendarVersion>[numSnapshots];
            for (int s = 0; s < numSnapshots; s++)
            {
                // the project node, which the reader leaves out, as the one root unifyWbsNode expects (full code "*")
                var read = schedules[s].WbsNodes.rawArrayUnsafe;
                var project = schedules[s].Project;
                var nodes = new TypedIndexArray<WbsNode>(read.Select(node => node.ParentNodeId.IsSome ? node : node with { ParentNodeId = FSharpValueOption<int>.NewValueSome(read.Length) })
                    .Append(new WbsNode(read.Length, FSharpValueOption<int>.ValueNone, project.ProjectName, project.ProjectName)).ToArray());
                var childIds = new TypedIndexArray<List<int>>(nodes.rawArrayUnsafe.Select(_ => new List<int>()).ToArray());
                foreach (var node in nodes.rawArrayUnsafe.Where(node => node.ParentNodeId.IsSome))
                    childIds.rawArrayUnsafe[node.ParentNodeId.Value].Add(node.Id);
                nodeGlobalIdsBySnapshot[s] = new TypedIndexArray<int>(new int[nodes.rawArrayUnsafe.Length]);
                var fullCodes = new TypedIndexArray<string>(new string[nodes.rawArrayUnsafe.Length]);
                foreach (var root in nodes.rawArrayUnsafe.Where(node => node.ParentNodeId.IsNone))
                    unifyWbsNode(fullCodeToNodeGlobalId, globalNodesById, wbsNodeNames, nodes, childIds, fullCodes, nodeGlobalIdsBySnapshot[s], root);

                var calendars = schedules[s].Calendars.Value.rawArrayUnsafe;
                versionsBySnapshot[s] = new TypedIndexArray<UnifiedCalendarVersion>(calendars.Select((calendar, k) =>
                {
                    var version = new UnifiedCalendarVersion(calendarVersions.Count, k, s, processedCalendars.Count);
                    processedCalendars.Add(calendar);
                    calendarVersions.Add(version);
                    return version;
                }).ToArray());
            }
            int numCalendars = schedules.Max(schedule => schedule.Calendars.Value.rawArrayUnsafe.Length);
            var unifiedCalendars = Enumerable.Range(0, numCalendars).Select(k => new UnifiedCalendar(k, new TypedIndexArray<int>(
                versionsBySnapshot.Select(versions => k < versions.rawArrayUnsafe.Length ? versions.rawArrayUnsafe[k].id : -1).ToArray()))).ToArray();

            // each snapshot over the unified ids
            var snapshots = new UnifiedSnapshot[numSnapshots];
            var activityWbsNodeIds = Enumerable.Repeat(-1, numActs).ToArray();
            var activityCalendarIds = new int[numActs];
            var externals = new (int, ExternalRelationshipWithDrivingDate)[numSnapshots][];
            Activity[][] actsBySnapshot = schedules.Select(schedule =>
            {
                var acts = new Activity[numActs];
                foreach (Activity act in schedule.Activities.rawArrayUnsafe.Where(isScheduled))
                    acts[globalActIdByActCode[act.Code]] = act;
                return acts;
            }).ToArray();
            for (int s = 0; s < numSnapshots; s++)
            {
                Schedule schedule = schedules[s];
                Activity[] acts = actsBySnapshot[s];
                var exists = acts.Select(act => act != null).ToArray();
                var unifiedActs = new Activity[numActs];
                var nameIds = new int[numActs];
                var wbsIds = Enumerable.Repeat(-1, numActs).ToArray();
                var ordinals = Enumerable.Repeat(int.MaxValue, numActs).ToArray();
                var finishes = Enumerable.Repeat(int.MinValue, numActs).ToArray();
                var remaining = new int[numActs];
                for (int i = 0; i < numActs; i++)
                {
                    Activity act = acts[i];
                    if (act == null)
                    {
                        // absent here: the activity as another snapshot has it, on this snapshot's first calendar
                        act = actsBySnapshot.Select(other => other[i]).First(other => other != null) with
                        {
                            CalendarId = 0,
                            WbsNodeId = FSharpValueOption<int>.ValueNone,
                            ActualStart = FSharpValueOption<DateTime>.ValueNone,
                            ActualFinish = FSharpValueOption<DateTime>.ValueNone,
                        };
                        nameIds[i] = activityNames[(i, act.Name)];
                    }
                    else
                    {
                        nameIds[i] = activityNames[(i, act.Name)];
                        ordinals[i] = act.Id;
                        // an activity the reader leaves without a WBS node is in the project node (appended last)
                        wbsIds[i] = activityWbsNodeIds[i] = nodeGlobalIdsBySnapshot[s].rawArrayUnsafe[act.WbsNodeId.IsSome ? act.WbsNodeId.Value : schedule.WbsNodes.rawArrayUnsafe.Length];
                        activityCalendarIds[i] = act.CalendarId;
                        var xerFinish = act.ActualFinish.IsSome ? act.ActualFinish : act.RemFinish;
                        if (xerFinish.IsSome)
                            finishes[i] = dateTimeToMin(baseDate, xerFinish.Value);
                        if (act.ActualFinish.IsNone)
                            remaining[i] = act.RemainingDuration;
                    }
                    unifiedActs[i] = act with { Id = i };
                }
                var relExists = new bool[numRels];
                var lags = new int[numRels];
                foreach (Relationship rel in schedule.Relationships.rawArrayUnsafe)
                {
                    Activity pred = schedule.Activities.rawArrayUnsafe[rel.PredActId], succ = schedule.Activities.rawArrayUnsafe[rel.SuccActId];
                    if (isScheduled(pred) && isScheduled(succ))
                    {
                        int relId = globalRelIdByGlobalActIds[(globalActIdByActCode[pred.Code], globalActIdByActCode[succ.Code], rel.RelType)];
                        relExists[relId] = true;
                        lags[relId] = rel.Lag;
                    }
                }
                var rels = predRels.Select(rel => new Relationship(rel.id, rel.predId, rel.succId, rel.relType, lags[rel.id])).ToArray();
                var calendars = schedule.Calendars.Value;
                var extRels = schedule.ExternalRelationships.Where(ext => isScheduled(schedule.Activities.rawArrayUnsafe[ext.SuccActId])).ToArray();
                externals[s] = extRels.Select(ext =>
                {
                    int actId = globalActIdByActCode[schedule.Activities.rawArrayUnsafe[ext.SuccActId].Code];
                    int calId = unifiedActs[actId].CalendarId;
                    var date = ext.relType == RelationshipType.FinishToStart || ext.relType == RelationshipType.FinishToFinish
                        ? (ext.externalActivityActualFinish.IsSome ? ext.externalActivityActualFinish : ext.externalActivityRemFinish)
                        : (ext.externalActivityActualStart.IsSome ? ext.externalActivityActualStart : ext.externalActivityRemStart);
                    var drivingDate = date.IsNone ? FSharpValueOption<int>.ValueNone : FSharpValueOption<int>.NewValueSome(
                        drivingDateOfLag(dateTimeToMin(baseDate, date.Value), ext.lag, calendars.rawArrayUnsafe[calId]));
                    var extProj = new ProjectInfo(ext.ExternalProjectId, "", FSharpValueOption<DateTime>.ValueNone, schedule.Project.SourceFilePath);
                    return (actId, externalRelationshipWithDrivingDate(baseDate, extProj, FSharpValueOption<int>.NewValueSome(calId), drivingDate, ext));
                }).ToArray();
                var unifiedSchedule = new Schedule(schedule.Project, new TypedIndexArray<Activity>(unifiedActs), new TypedIndexArray<Relationship>(rels), schedule.WbsNodes,
                    extRels.Select(ext => ext with { SuccActId = globalActIdByActCode[schedule.Activities.rawArrayUnsafe[ext.SuccActId].Code] }).ToArray(), schedule.Calendars);
                string[] counted(IEnumerable<(int, int)> counts, string what) => counts.Where(c => c.Item1 == s).Select(c => $"{c.Item2} {what}").ToArray();
                snapshots[s] = new UnifiedSnapshot(s, loaded.snapshots.rawArrayUnsafe[s], unifiedSchedule, exists, relExists,
                    new TypedIndexArray<int>(nameIds), new TypedIndexArray<int>(wbsIds), new TypedIndexArray<int>(ordinals),
                    dateTimeToMin(baseDate, schedule.Project.DataDate.Value), new TypedIndexArray<int>(finishes),
                    schedule.Project.CurrentFinish.IsSome ? FSharpValueOption<int>.NewValueSome(dateTimeToMin(baseDate, schedule.Project.CurrentFinish.Value)) : FSharpValueOption<int>.ValueNone,
                    new TypedIndexArray<int>(remaining), counted(loaded.resourceDependentCounts, "resource-dependent activities"), counted(loaded.unalignedCounts, "activities not on whole hours"), versionsBySnapshot[s]);
            }

            var wbsNodes = globalNodesById.OrderBy(pair => pair.Key).Select(pair => pair.Value).ToArray();
            var wbsNames = new string[wbsNodeNames.Count];
            foreach (var pair in wbsNodeNames)
                wbsNames[pair.Value] = pair.Key;
            var data = new UnifiedScheduleData(network, new TypedIndexArray<UnifiedWbsNode>(wbsNodes), new TypedIndexArray<string>(wbsNames),
                new TypedIndexArray<int>(activityWbsNodeIds), new TypedIndexArray<int>(activityCalendarIds), new TypedIndexArray<UnifiedCalendar>(unifiedCalendars),
                new TypedIndexArray<UnifiedCalendarVersion>(calendarVersions.ToArray()), new TypedIndexArray<(int, ExternalRelationshipWithDrivingDate)[]>(externals));
            return new UnifiedDataset(baseDate, loaded.name, new TypedIndexArray<UnifiedSnapshot>(snapshots),
                new UnifiedSchedule<ProcessedCalendar>(data, new TypedIndexArray<ProcessedCalendar>(processedCalendars.ToArray())));
        }

        /// <summary>date moved by lag working minutes of the calendar, as the engine moves an external predecessor's date.</summary>
        static int drivingDateOfLag(int date, int lag, ProcessedCalendar calendar) =>
            lag == 0 ? date
            : lag > 0 ? calendar.ToRealTimeFinishUnsafe(calendar.ToWorkingTimeForPotentialNegative(date) + lag)
            : calendar.ToRealTimeStartUnsafe(calendar.ToWorkingTimeForPotentialNegative(date) + lag);

        /// <summary>Fresh engine inputs of a unified snapshot: indexed by unified ids, what the snapshot lacks marked as not existing.</summary>
        public static ScheduleInputs<UnifiedCalendarVersion> createInputs(UnifiedDataset dataset, int snapshotIndex, SchedulingOptions options)
        {
            UnifiedSnapshot snapshot = dataset.snapshots.rawArrayUnsafe[snapshotIndex];
            var created = CalculationScheduleModule.create(snapshot.schedule, dataset.baseDate, snapshot.calendarVersions, ForwardPassMode.SDA,
                options.useProgressOverride, options.ignoreRetainedLogicForStartToStart);
            if (created.IsError)
                throw new InvalidOperationException($"{snapshot.source.filePath}: {created.ErrorValue}");
            var inputs = created.ResultValue;
            for (int i = 0; i < snapshot.activityExists.Length; i++)
            {
                if (inputs.activityNames.rawArrayUnsafe[i] != i)
                    throw new InvalidOperationException("the engine's activity order differs from the unified one");
                inputs.activityNames.rawArrayUnsafe[i] = snapshot.activityNames.rawArrayUnsafe[i];
                inputs.activityWbsNodes.rawArrayUnsafe[i] = snapshot.activityWbsNodeIds.rawArrayUnsafe[i];
                inputs.activities.rawArrayUnsafe[i].Exists = snapshot.activityExists[i];
            }
            var links = inputs.predecessorRelationships.rawArrayUnsafe;
            for (int k = 0; k < links.Length; k++)
                links[k].Exists = snapshot.relationshipExists[links[k].Id];
            var succLinks = inputs.successorRelationships;
            for (int k = 0; k < succLinks.Length; k++)
                succLinks[k].Exists = snapshot.relationshipExists[succLinks[k].Id];
            return inputs;
        }

        /// <summary>The periods between consecutive snapshots.</summary>
        public static Customization.CustomizedDiff[] createDiffs(UnifiedDataset dataset)
        {
            var snapshots = dataset.snapshots.rawArrayUnsafe;
            return Enumerable.Range(0, Math.Max(0, snapshots.Length - 1)).Select(p =>
            {
                UnifiedSnapshot before = snapshots[p], after = snapshots[p + 1];
                var acts = after.schedule.Activities.rawArrayUnsafe;
                var toRemove = Enumerable.Range(0, before.activityExists.Length).Where(i => before.activityExists[i] && !after.activityExists[i]).ToArray();
                var finishedWithoutStart = new HashSet<int>(Enumerable.Range(0, acts.Length).Where(i => after.activityExists[i] && acts[i].ActualFinish.IsSome && acts[i].ActualStart.IsNone
                    && !(before.activityExists[i] && before.schedule.Activities.rawArrayUnsafe[i].ActualStart.IsSome)));
                return new Customization.CustomizedDiff(p, before, after, toRemove, finishedWithoutStart);
            }).ToArray();
        }

        /// <summary>
        /// The inputs and outputs at a point of the simulation: from the cache, else the point's period
        /// replayed with the analysis's options to the end of the point's event (to the period's
        /// start for the start), taking the point's own entry where the replay makes one (the start,
        /// the revisions), else the state it reached (then cached).
        /// </summary>
        public static CachedScheduleInputsAndOutputs scheduleAt(ScheduleInputsOutputsCache cache, PartitionedDataset partitioned, Simulation.SimulationPtr ptr)
        {
            var cached = cache.tryGet(ptr);
            if (cached.IsSome)
                return cached.Value;
            var sim = partitioned.simulation.periodSimulations.rawArrayUnsafe[ptr.periodIdx];
            CachedScheduleInputsAndOutputs replayed = null;
            Simulation.simulateDiff(CancellationToken.None, FSharpFunc<double, Unit>.FromConverter(_ => null), partitioned.simulation.parameters, sim.diff,
                snapshot => createInputs(partitioned.dataset, snapshot, partitioned.simulation.options), (int)partitioned.dataset.baseDate.TimeOfDay.TotalMinutes,
                (point, entry) => replayed = point.eventIdx == ptr.eventIdx || replayed == null && point.eventIdx >= 0 ? entry : replayed, ptr.eventIdx < 0 ? sim.diff.before.dataDate : sim.events.rawArrayUnsafe[ptr.eventIdx].finish);
            cache.Add(ptr, replayed);
            return replayed;
        }

        /// <summary>
        /// Simulates every period of the unified dataset with the target and near-critical
        /// threshold; cache gets the points computed once all periods are done and no cancel came
        /// (a cancelled run leaves it as it was); progress says the period and the percent of it done.
        /// </summary>
        public static Cancellable<PartitionedDataset> simulateDataset(CancellationToken token, IProgress<CalculationProgress> progress, ScheduleInputsOutputsCache cache,
            Engine.BackwardPassTarget target, int nearCriticalMinutes, SchedulingOptions options, UnifiedDataset dataset)
        {
            try
            {
                var computed = new ScheduleInputsOutputsCache();
                var parameters = new Simulation.SimulationParameters(target, nearCriticalMinutes);
                var diffs = createDiffs(dataset);
                var simulations = new Simulation.DiffSimulation[diffs.Length];
                int dayOffset = (int)dataset.baseDate.TimeOfDay.TotalMinutes;
                for (int p = 0; p < diffs.Length; p++)
                {
                    token.ThrowIfCancellationRequested();
                    string description = $"Simulating period {p + 1} of {diffs.Length}";
                    progress.Report(new CalculationProgress(p + 1, diffs.Length, description, 0));
                    int step = p + 1;
                    simulations[p] = Simulation.simulateDiff(token, FSharpFunc<double, Unit>.FromConverter(fraction =>
                        {
                            progress.Report(new CalculationProgress(step, diffs.Length, description, (int)(fraction * 100)));
                            return null;
                        }),
                        parameters, diffs[p], snapshot => createInputs(dataset, snapshot, options), dayOffset, computed.Add);
                }
                token.ThrowIfCancellationRequested();
                cache.ReplaceWith(computed);
                var periodSimulations = new TypedIndexArray<Simulation.DiffSimulation>(simulations);
                return Cancellable<PartitionedDataset>.NewComplete(new PartitionedDataset(dataset, new DatasetSimulation(parameters, periodSimulations, options), TimelineModule.create(periodSimulations)));
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                return Cancellable<PartitionedDataset>.Canceled;
            }
        }

        /// <summary>The analysis of a loaded dataset: its snapshots unified, then every period simulated.</summary>
        public static Cancellable<Tuple<PartitionedDataset, ScheduleInputsOutputsCache>> partitionLoadedDataset(CancellationToken token, IProgress<CalculationProgress> progress,
            LoadedDataset loaded, Engine.BackwardPassTarget target, int nearCriticalMinutes, SchedulingOptions options)
        {
            progress.Report(new CalculationProgress(0, 1, "Unifying the snapshots", 0));
            var cache = new ScheduleInputsOutputsCache();
            var result = simulateDataset(token, progress, cache, target, nearCriticalMinutes, options, unify(loaded));
            return result is Cancellable<PartitionedDataset>.Complete complete
                ? Cancellable<Tuple<PartitionedDataset, ScheduleInputsOutputsCache>>.NewComplete(Tuple.Create(complete.Item, cache))
                : Cancellable<Tuple<PartitionedDataset, ScheduleInputsOutputsCache>>.Canceled;
        }

        /// <summary>
        /// Reanalysis: the simulation rerun on the unified snapshots of an analysed dataset (source)
        /// with a new target or near-critical threshold. appCtx and partitionScheme (the Network
        /// view's) are the caller's and pass through untouched.
        /// </summary>
        public static Cancellable<PartitionedDataset> resimulationPipeline<TPartitionScheme>(CancellationToken token, IProgress<CalculationProgress> progress, ApplicationContext appCtx,
            ScheduleInputsOutputsCache cache, Engine.BackwardPassTarget target, int nearCriticalMinutes, SchedulingOptions schedulingOptions, TPartitionScheme partitionScheme,
            UnifiedDataset source) =>
            simulateDataset(token, progress, cache, target, nearCriticalMinutes, schedulingOptions, source);
    }
}
