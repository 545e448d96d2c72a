/*
 * Report: the records' missing pieces (ActivityLabel, TrimmedPathsSummary, the comparison,
 * equality and hash helpers that the records call, ReportDataVM's event) and the builder of ReportData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Da.Shared;
using Drarotro.Scheduling;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Da
{
    public static partial class Report
    {
        /// <summary>An activity on a driving path: its code and its name.</summary>
        [Serializable]
        public readonly record struct ActivityLabel<TId, TName>(TId actId, TName actName);

        /// <summary>The driving paths left out of a long list: the last one's name and finish, how many, the first one's name and start.</summary>
        [Serializable]
        public sealed record TrimmedPathsSummary<TLastName, TLastFinish, TCount, TFirstName, TFirstStart>(TLastName lastTrimmedPathName, TLastFinish lastTrimmedPathFinish, TCount numTrimmedPaths, TFirstName firstTrimmedPathName, TFirstStart firstTrimmedPathStart);

        public partial class ReportDataVM
        {
            public ReportDataVM()
            {
                // The event object has to exist before anything subscribes, because the
                // PropertyChanged accessors below call Publish on it. The timeline transform
                // starts from the values 0.0, 1.0, 0.0, 1.0 and the timescale range starts at a
                // day.
                propertyChanged = new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();
                currentTransform = new Shared.ActivityTimelineTransform(0.0, 1.0, 0.0, 1.0);
                currentRange = Shared.TimescaleRange.day;
            }

            /// <summary>
            /// Add and remove go through the F# event's Publish, so the handlers attached here are
            /// the ones propertyChanged notifies when it is triggered.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { propertyChanged.Publish.AddHandler(value); }
                remove { propertyChanged.Publish.RemoveHandler(value); }
            }
        }

        public abstract partial class LoadedReportSection
        {
            /// <summary>
            /// These structural overloads ignore the comparer they are given and use the plain
            /// Equals, GetHashCode and CompareTo, so a custom comparer has no effect on this type.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
            public int GetHashCode(IEqualityComparer comp) => GetHashCode();
            public int CompareTo(object obj, IComparer comp) => CompareTo(obj);
        }

        /// <summary>
        /// Compares field by field and returns the first nonzero result. For example, (1, "b")
        /// against (1, "a") gives 0 for the first field and a positive result for the second, so
        /// the result is positive. The loop runs over xs.Length, so ys must have at least as many
        /// fields.
        /// </summary>
        static int compareFields(IComparer comp, object[] xs, object[] ys)
        {
            for (var i = 0; i < xs.Length; i++)
            {
                // F# generic comparison with a comparer, so options, arrays and records in a field
                // are compared structurally rather than by reference.
                var c = GenericComparisonWithComparerIntrinsic(comp, xs[i], ys[i]);
                if (c != 0)
                    return c;
            }
            return 0;
        }

        /// <summary>
        /// Returns true for two empty arrays and stops at the first field that differs. With a null
        /// comparer it uses F#'s equivalence-relation equality, under which a NaN field equals
        /// itself. Otherwise it uses equality with the given comparer. Like compareFields, it
        /// assumes ys is at least as long as xs.
        /// </summary>
        static bool fieldsEqual(IEqualityComparer comp, object[] xs, object[] ys)
        {
            for (var i = 0; i < xs.Length; i++)
                if (!(comp == null ? GenericEqualityERIntrinsic(xs[i], ys[i]) : GenericEqualityWithComparerIntrinsic(comp, xs[i], ys[i])))
                    return false;
            return true;
        }

        /// <summary>
        /// An empty array hashes to 0. A single field with hash h gives -1640531527 + h. Overflow
        /// wraps unless the build checks arithmetic.
        /// </summary>
        static int hashFields(IEqualityComparer comp, object[] xs)
        {
            var hash = 0;
            // Folds from the last field to the first, mixing the running hash with shifts by 6 and
            // 2 at each step. Reversing the order would change every hash value.
            for (var i = xs.Length - 1; i >= 0; i--)
                hash = -1640531527 + (GenericHashWithComparerIntrinsic(comp, xs[i]) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// The four error fields in the order that sets their precedence in comparisons. Comparison
        /// and equality both use this list, so reordering it changes both.
        /// </summary>
        static object[] lastValidationFields(PeriodValidationErrors e) =>
            new object[] { e._overallNetImpactError, e._startDateXerError, e._finishDateXerError, e._finishDateAlignmentError };

        /// <summary>
        /// Uses only the four fields of lastValidationFields, with F#'s generic comparer. The
        /// progress and revision errors are not compared here, and unitVar is unused.
        /// </summary>
        internal static int compareValidationErrorsAfterRevision(PeriodValidationErrors @this, PeriodValidationErrors obj, Unit unitVar) =>
            compareFields(LanguagePrimitives.GenericComparer, lastValidationFields(@this), lastValidationFields(obj));

        /// <summary>
        /// c is an earlier comparison result. A nonzero c is returned unchanged, so these four
        /// fields only break a tie: c = -1 gives -1, and c = 0 gives the field comparison.
        /// </summary>
        internal static int compareValidationErrorsAfterRevisionWith(IComparer comp, PeriodValidationErrors @this, PeriodValidationErrors that, int c, Unit unitVar) =>
            c != 0 ? c : compareFields(comp, lastValidationFields(@this), lastValidationFields(that));

        /// <summary>
        /// Returns false for null or for any other type. Otherwise it checks the progress and
        /// revision errors first, then the remaining four. comp may be null, which selects the
        /// equivalence-relation equality in fieldsEqual.
        /// </summary>
        internal static bool validationErrorsEqualWith(PeriodValidationErrors @this, object obj, IEqualityComparer comp, Unit unitVar) =>
            obj is PeriodValidationErrors that
            && fieldsEqual(comp, new object[] { @this._progressNetImpactError, @this._revisionNetImpactError }, new object[] { that._progressNetImpactError, that._revisionNetImpactError })
            && fieldsEqual(comp, lastValidationFields(@this), lastValidationFields(that));

        /// <summary>
        /// The twelve fields in declaration order. The range slice drops the first `from` of them:
        /// 4 starts at _remDurationFinishWorkDays and 5 starts at _totalAvailableWorkDays. A `from`
        /// above 12 throws.
        /// </summary>
        static object[] activitySummaryFields(ActivitySummary s, int from) =>
            new object[] { s._id, s._code, s._name, s._remDurationStartWorkDays, s._remDurationFinishWorkDays, s._totalAvailableWorkDays, s._emptyWorkDays, s._isComplete, s._stats, s._timelineData, s._nearCriticalThreshold, s._vm }[from..];

        /// <summary>
        /// The hash covers all twelve fields, including _id and _vm.
        /// </summary>
        internal static int hashActivitySummary(IEqualityComparer comp, ActivitySummary @this, Unit unitVar) => hashFields(comp, activitySummaryFields(@this, 0));

        /// <summary>
        /// Checks only the fields from the remaining finish duration onward. The id, code, name and
        /// remaining start duration are not compared here.
        /// </summary>
        internal static bool activitySummariesEqualFromRemFinish(ActivitySummary @this, ActivitySummary that, IEqualityComparer comp, Unit unitVar) =>
            fieldsEqual(comp, activitySummaryFields(@this, 4), activitySummaryFields(that, 4));

        /// <summary>
        /// Passes a null comparer, so the eight fields from the available work days onward are
        /// compared with equivalence-relation equality.
        /// </summary>
        internal static bool activitySummariesEqualFromAvailable(ActivitySummary @this, ActivitySummary that, Unit unitVar) =>
            fieldsEqual(null, activitySummaryFields(@this, 5), activitySummaryFields(that, 5));

        /// <summary>
        /// The ten DrivingPathInfo fields in order. A `from` of 1 skips _id, and 2 also skips
        /// _start.
        /// </summary>
        static object[] drivingPathFields(DrivingPathInfo p, int from) =>
            new object[] { p._id, p._start, p._finish, p._startIdx, p._finishIdx, p._startInstant, p._finishInstant, p._useBeforeNames, p._acts, p._orderDiffersFromPrevious }[from..];

        /// <summary>
        /// Leaves out _id, so two paths that differ only in id compare as 0 here.
        /// </summary>
        internal static int compareDrivingPathsAfterId(DrivingPathInfo @this, DrivingPathInfo obj, Unit unitVar) =>
            compareFields(LanguagePrimitives.GenericComparer, drivingPathFields(@this, 1), drivingPathFields(obj, 1));

        /// <summary>
        /// Same fields as compareDrivingPathsAfterId, but with the caller's comparer.
        /// </summary>
        internal static int compareDrivingPathsAfterIdWith(IComparer comp, DrivingPathInfo @this, DrivingPathInfo that, Unit unitVar) =>
            compareFields(comp, drivingPathFields(@this, 1), drivingPathFields(that, 1));

        /// <summary>
        /// Unlike the comparisons, the hash includes _id.
        /// </summary>
        internal static int hashDrivingPath(IEqualityComparer comp, DrivingPathInfo @this, Unit unitVar) => hashFields(comp, drivingPathFields(@this, 0));

        /// <summary>
        /// Checks only the fields from _finish onward, so _id and _start must be checked elsewhere
        /// if they matter.
        /// </summary>
        internal static bool drivingPathsEqualFromFinish(DrivingPathInfo @this, DrivingPathInfo that, IEqualityComparer comp, Unit unitVar) =>
            fieldsEqual(comp, drivingPathFields(@this, 2), drivingPathFields(that, 2));

        /// <summary>
        /// Compares all ten fields with equivalence-relation equality.
        /// </summary>
        internal static bool drivingPathsEqual(DrivingPathInfo @this, DrivingPathInfo obj, Unit unitVar) =>
            fieldsEqual(null, drivingPathFields(@this, 0), drivingPathFields(obj, 0));

        /// <summary>
        /// A null obj gives 1, so a value sorts after null. Otherwise it uses the comparer-based
        /// CompareTo with F#'s generic comparer.
        /// </summary>
        internal static int comparePeriodSummaryDrivingPathsInfo(PeriodSummaryDrivingPathsInfo @this, PeriodSummaryDrivingPathsInfo obj, Unit unitVar) =>
            obj == null ? 1 : @this.CompareTo(obj, LanguagePrimitives.GenericComparer);

        /// <summary>The activities a snapshot's load warnings or errors count ("N resource-dependent activities").</summary>
        static int loadCount(string[] notes) => notes.Sum(note => int.Parse(note.Split(' ')[0]));

        /// <summary>
        /// For example, 960 working minutes with 480 per day give 2.0 days.
        /// </summary>
        static double workDays(int workMinutes, double minutesPerWorkDay) => workMinutes / minutesPerWorkDay;

        /// <summary>The working minutes of an average working day of the calendar, over the week from an instant.</summary>
        static double minutesPerWorkDay(Calendars.ProcessedCalendar calendar, int from)
        {
            // Walks seven 1440-minute windows from `from`. Only windows that contain some working
            // time count toward the average, so five 480-minute days give 2400 / 5 = 480.
            int minutes = 0, days = 0;
            for (var day = 0; day < 7; day++)
            {
                var m = calendar.GetWorkingMinutesBetween(from + day * 1440, from + (day + 1) * 1440);
                minutes += m;
                days += m > 0 ? 1 : 0;
            }
            // A week with no working minutes falls back to 480.0, so workDays never divides by
            // zero.
            return days == 0 ? 480.0 : (double)minutes / days;
        }

        /// <summary>
        /// Gives the instant's position across [start, finish] as a ratio: instant 1200 with start
        /// 1000 and finish 2000 gives 0.2. An instant outside the span gives a value outside 0 to
        /// 1. The two int extremes mark "no instant", as activitySummary uses them, and yield NaN,
        /// as does a zero-length span.
        /// </summary>
        static double fraction(int instant, int start, int finish) =>
            instant == int.MaxValue || instant == int.MinValue || finish == start ? double.NaN : (double)(instant - start) / (finish - start);

        /// <summary>The chains of a driving set: each activity's successors in it (by the relationships that exist in the snapshot and drive, relIsDriving), the sources and the number of chains from each activity.</summary>
        static (List<int> sources, Dictionary<int, List<int>> succs, Dictionary<int, int> numPaths) drivingChains(Types.UnifiedNetwork network, DelayCalculation.UnifiedSnapshot snapshot, TypedIndexArray<bool> relIsDriving, int[] drivingSet)
        {
            // members allows constant-time membership tests. Every member gets a successor list,
            // even an empty one, so the lookups in count never miss.
            var members = new HashSet<int>(drivingSet);
            var succs = drivingSet.ToDictionary(a => a, _ => new List<int>());
            var hasPred = new HashSet<int>();
            foreach (var a in drivingSet)
            {
                // The handle gives the start and count of a's slice in succRels.
                var handle = network.succHandles.rawArrayUnsafe[a];
                for (var r = handle.start; r < handle.start + handle.count; r++)
                {
                    var rel = network.succRels[r];
                    // An edge is kept only if its successor is in the set, the relationship exists
                    // in this snapshot and drives, and the pair is not already linked. Parallel
                    // relationships between the same two activities therefore count as one edge
                    // and do not double the chain counts.
                    if (members.Contains(rel.succId) && snapshot.relationshipExists[rel.id] && relIsDriving.rawArrayUnsafe[rel.id] && !succs[a].Contains(rel.succId))
                    {
                        succs[a].Add(rel.succId);
                        hasPred.Add(rel.succId);
                    }
                }
            }
            var ordinals = snapshot.activityOrdinals;
            // Sources are members that no kept edge enters. Their order after SortByOrdering fixes
            // how chains are numbered in periodDrivingPaths.
            var sources = SortByOrdering(ordinals, drivingSet.Where(a => !hasPred.Contains(a)).ToArray()).ToList();
            var numPaths = new Dictionary<int, int>();
            // Memoised count of chains from a to an activity with no kept successors: such an
            // activity counts 1, and any other activity sums its successors' counts. For a→b, a→c,
            // b→d, c→d, d gives 1, b and c give 1, and a gives 2. The recursion assumes the kept
            // edges form no cycle.
            int count(int a)
            {
                if (numPaths.TryGetValue(a, out var n))
                    return n;
                n = succs[a].Count == 0 ? 1 : succs[a].Sum(count);
                numPaths[a] = n;
                return n;
            }
            // Fills numPaths for every member, not only the sources.
            foreach (var a in drivingSet)
                count(a);
            return (sources, succs, numPaths);
        }

        static PeriodSummaryDrivingPathsInfo summaryDrivingPaths(Types.UnifiedNetwork network, DelayCalculation.UnifiedSnapshot snapshot, DelayCalculation.CachedScheduleInputsAndOutputs inputsAndOutputs, TypedIndexArray<bool> relIsDriving, int[] drivingSet, bool useBeforeNames)
        {
            var (sources, succs, numPaths) = drivingChains(network, snapshot, relIsDriving, drivingSet);
            // At most as many fragments as there are sources are kept from CollectPaths.
            var fragments = CollectPaths(network, inputsAndOutputs, sources, succs, numPaths).Take(sources.Count).ToArray();
            // The last argument is the number of chains beyond one per source. Two sources with 3
            // and 1 chains give 4 - 2 = 2.
            return new PeriodSummaryDrivingPathsInfo(useBeforeNames, sources.Count, fragments, sources.Sum(s => numPaths[s]) - sources.Count);
        }

        /// <summary>One DrivingPathInfo per chain of each interval's driving set; activities added since the previous interval and removed by the next are marked.</summary>
        static DrivingPathInfo[] periodDrivingPaths(Types.UnifiedNetwork network, DateTime baseDate, Simulation.DiffSimulation sim, Func<int, TypedIndexArray<bool>> relIsDriving)
        {
            // One membership set per interval, so each activity can be checked against the
            // neighbouring intervals.
            var sequence = sim.drivingPathsSequence;
            var sets = sequence.Select(interval => new HashSet<int>(sim.drivingPaths.rawArrayUnsafe[interval.pathsIdx])).ToArray();
            var result = new List<DrivingPathInfo>();
            var path = new List<int>();
            // Holds the activities of the most recently added path, carried across intervals, to
            // detect a change of order.
            int[] previous = null;
            for (var k = 0; k < sequence.Length; k++)
            {
                var interval = sequence[k];
                // The last interval reads the after-snapshot, and every earlier interval reads the
                // before-snapshot.
                var snapshot = interval.isLastInterval ? sim.diff.after : sim.diff.before;
                var (sources, succs, numPaths) = drivingChains(network, snapshot, relIsDriving(k), sim.drivingPaths.rawArrayUnsafe[interval.pathsIdx]);
                // Lists every chain as a (source, index) pair. A source with numPaths 3 gives
                // indexes 0, 1 and 2.
                var chains = sources.SelectMany(s => Enumerable.Range(0, numPaths[s]).Select(j => (s, j))).ToArray();
                for (var c = 0; c < chains.Length; c++)
                {
                    // path is one list reused for every chain, which is why it is cleared here and
                    // copied at the end.
                    path.Clear();
                    FollowPath(succs, numPaths, chains[c].s, chains[c].j, path);
                    // The first flag marks an activity missing from the previous interval's set
                    // and is never set for the first interval. The second marks one missing from
                    // the next set and is never set for the last interval.
                    var acts = path.Select(a => new DrivingPathActInfo(a, k > 0 && !sets[k - 1].Contains(a), k < sequence.Length - 1 && !sets[k + 1].Contains(a))).ToArray();
                    // common keeps the previous path's activities that this path also has, in the
                    // previous order. With no previous path it is empty, so orderDiffers is false.
                    var common = previous == null ? Array.Empty<int>() : previous.Where(path.Contains).ToArray();
                    // For example, previous [A, B, C] and path [B, A, D] give common [A, B]
                    // against [B, A], so the order differs.
                    var orderDiffers = !common.SequenceEqual(path.Where(common.Contains));
                    // The label is "k+1" when the interval has one chain, else "k+1.c+1"; the
                    // third interval's second chain is "3.2". Every interval except the last is
                    // given true for using before-names.
                    result.Add(new DrivingPathInfo(chains.Length == 1 ? (k + 1).ToString() : (k + 1) + "." + (c + 1), baseDate.AddMinutes(interval.start), baseDate.AddMinutes(interval.finish),
                        interval.firstEvent, interval.lastEvent, interval.start, interval.finish, !interval.isLastInterval, acts, orderDiffers));
                    // Copied because path is cleared for the next chain.
                    previous = path.ToArray();
                }
            }
            return result.ToArray();
        }

        static ImpactChartData impactChartData(DateTime baseDate, Simulation.DiffSimulation sim)
        {
            var events = sim.events.rawArrayUnsafe;
            var impact = 0;
            var days = new double[events.Length];
            for (var i = 0; i < events.Length; i++)
            {
                // A running total of the finish change in minutes, converted to days per event.
                // Changes of 720 and 1440 give 0.5 and then 1.5.
                impact += events[i].targetFinishChange;
                days[i] = impact / 1440.0;
            }
            return new ImpactChartData(baseDate.AddMinutes(sim.diff.before.dataDate), baseDate.AddMinutes(sim.diff.after.dataDate), events.Select(e => baseDate.AddMinutes(e.finish)).ToArray(), days);
        }

        static ActivitySummary activitySummary(DelayCalculation.PartitionedDataset partitioned, Simulation.DiffSimulation sim, FSharpValueOption<DelayCalculation.CachedScheduleInputsAndOutputs> atStart, FSharpValueOption<DelayCalculation.CachedScheduleInputsAndOutputs> atEnd, FSharpValueOption<string> nearCriticalThreshold, ReportDataVM vm, int actId)
        {
            var data = partitioned.dataset.schedule.data;
            var diff = sim.diff;
            int periodStart = diff.before.dataDate, periodFinish = diff.after.dataDate;
            var calendar = getPeriodCalendar(data.calendars, data.calendarVersions, partitioned.dataset.schedule.processedCalendars, diff, data.activityCalendarIds, actId);
            // The average day length is taken over the week from the period start. All three
            // durations below are divided by it.
            var perDay = minutesPerWorkDay(calendar, periodStart);
            var remStart = workDays(diff.before.remainingDurations.rawArrayUnsafe[actId], perDay);
            var remFinish = workDays(diff.after.remainingDurations.rawArrayUnsafe[actId], perDay);
            var available = workDays(calendar.GetWorkingMinutesBetween(periodStart, periodFinish), perDay);
            var stats = TimelineAggregation.activityProgressStats(sim, actId);
            // An activity counts as in progress if it spent any minutes executing, out of sequence
            // or stalling.
            var inProgress = stats.executingMinutes + stats.outOfSequenceMinutes + stats.stallingMinutes > 0;
            // Available days not used by the reduction in remaining duration, floored at zero.
            // With 10 available days and remaining 20 → 14, the result is 4; a reduction of 12
            // gives max(0, -2) = 0.
            var empty = inProgress ? Math.Max(0.0, available - (remStart - remFinish)) : 0.0;
            // The sentinels stay put if no executing interval is found, and fraction then turns
            // them into NaN.
            int progressStart = int.MaxValue, progressFinish = int.MinValue;
            // Only executing or out-of-sequence intervals widen the progress span; stalling does
            // not. The span runs from the earliest such event start to the latest finish.
            foreach (var ev in sim.events.rawArrayUnsafe)
                if (ev.detail is Simulation.SimulationEventDetail.Interval interval
                    && interval.item.Any(a => a.activityId == actId && (a.status == Simulation.IntervalStatus.Executing || a.status == Simulation.IntervalStatus.ExecutingOutOfSequence)))
                {
                    progressStart = Math.Min(progressStart, ev.start);
                    progressFinish = Math.Max(progressFinish, ev.finish);
                }
            // NaN when the schedule is not cached. Otherwise the remaining early start or finish
            // is placed within the period.
            double at(FSharpValueOption<DelayCalculation.CachedScheduleInputsAndOutputs> io, bool start) =>
                io.IsNone ? double.NaN : fraction((start ? io.Value.forwardPassOutput.actRemEarlyStarts : io.Value.forwardPassOutput.actRemEarlyFinishes).rawArrayUnsafe[actId], periodStart, periodFinish);
            var timeline = new ActivityTimelineData(at(atStart, true), at(atStart, false), at(atEnd, true), at(atEnd, false), fraction(progressStart, periodStart, periodFinish), fraction(progressFinish, periodStart, periodFinish));
            var network = data.network;
            // The after-snapshot's name is used when the activity still exists there, else the
            // before-snapshot's name for an activity that was removed.
            var snapshot = diff.after.activityExists[actId] ? diff.after : diff.before;
            var name = network.names.rawArrayUnsafe[snapshot.activityNames.rawArrayUnsafe[actId]];
            return new ActivitySummary(actId, network.activityCodes.rawArrayUnsafe[actId], name, remStart, remFinish, available, empty,
                diff.after.schedule.Activities.rawArrayUnsafe[actId].ActualFinish.IsSome, stats, timeline, nearCriticalThreshold, vm);
        }

        /// <summary>
        /// The report of an analysed dataset: the overview (validation of each period, the
        /// cumulative chart, the load's resource-dependent and unaligned counts) and one PeriodData
        /// per period, with the target and near-critical threshold the dataset was simulated with;
        /// the export starts from the dataset's last successful export (rememberExport), else the defaults.
        /// </summary>
        public static ReportData createReportData(Types.DatabaseMetadata database, Guid datasetId, DelayCalculation.PartitionedDataset partitioned, DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache, string datasetName)
        {
            var dataset = partitioned.dataset;
            var baseDate = dataset.baseDate;
            var network = dataset.schedule.data.network;
            var parameters = partitioned.simulation.parameters;
            // There is a target code only when the backward-pass target is a single activity.
            var targetActivityId = parameters.target is Engine.BackwardPassTarget.Activity target ? FSharpValueOption<int>.NewValueSome(target.Item) : FSharpValueOption<int>.ValueNone;
            var targetCode = targetActivityId.IsSome ? FSharpValueOption<string>.NewValueSome(network.activityCodes.rawArrayUnsafe[targetActivityId.Value]) : FSharpValueOption<string>.ValueNone;
            // Whole days print without decimals: 2880 minutes gives "2 days" and 720 gives "0.5
            // days". A threshold of zero or less gives no text.
            var nearCriticalThreshold = parameters.nearCriticalMinutes > 0 ? FSharpValueOption<string>.NewValueSome((parameters.nearCriticalMinutes / 1440.0).ToString("0.#") + " days") : FSharpValueOption<string>.ValueNone;
            // One view model is shared by the report, every period and every activity summary.
            var vm = new ReportDataVM();
            var sims = partitioned.simulation.periodSimulations.rawArrayUnsafe;
            var periods = new PeriodData[sims.Length];
            for (var p = 0; p < sims.Length; p++)
            {
                var sim = sims[p];
                var diff = sim.diff;
                var events = sim.events.rawArrayUnsafe;
                var revision = events.FirstOrDefault(e => e.detail is Simulation.SimulationEventDetail.ScheduleRevised);
                // Event index -1 is the period start. atEnd is read at the first schedule revision
                // and is absent when the period has none.
                var atStart = inputsOutputsCache.tryGet(new Simulation.SimulationPtr(p, -1));
                var atEnd = revision == null ? FSharpValueOption<DelayCalculation.CachedScheduleInputsAndOutputs>.ValueNone : inputsOutputsCache.tryGet(new Simulation.SimulationPtr(p, revision.idx));
                // Keeps activities that existed and were unfinished before, plus those added by
                // the after-snapshot. The range length comes from the before-snapshot.
                var actIds = Enumerable.Range(0, diff.before.activityExists.Length)
                    .Where(a => (diff.before.activityExists[a] && diff.before.schedule.Activities.rawArrayUnsafe[a].ActualFinish.IsNone) || (diff.after.activityExists[a] && !diff.before.activityExists[a]));
                var sequence = sim.drivingPathsSequence;
                // The last interval that is not the final one. For intervals [i0, i1, i2 final]
                // this gives i1, and a lone final interval gives itself.
                var halfStep = sequence.Where(i => !i.isLastInterval).DefaultIfEmpty(sequence.FirstOrDefault()).Last();
                // which relationships drive, where the driving set of the k-th interval was found: the period start, else the interval's first event
                TypedIndexArray<bool> relIsDriving(int k) => DelayCalculation.scheduleAt(inputsOutputsCache, partitioned,
                    new Simulation.SimulationPtr(p, k == 0 || sequence[k].firstEvent.IsNone ? -1 : sequence[k].firstEvent.Value)).backwardPassOutput.relIsDriving;
                // Both summaries use the before-snapshot and the start schedule. There is no
                // summary without a cached start or without intervals.
                var summary = atStart.IsNone || sequence.Length == 0 ? null : new PeriodSummaryDrivingPaths(
                    summaryDrivingPaths(network, diff.before, atStart.Value, relIsDriving(0), sim.drivingPaths.rawArrayUnsafe[sequence[0].pathsIdx], true),
                    summaryDrivingPaths(network, diff.before, atStart.Value, relIsDriving(Array.IndexOf(sequence, halfStep)), sim.drivingPaths.rawArrayUnsafe[halfStep.pathsIdx], true));
                // The revised count sums the items of every ScheduleRevised event. The next value
                // is the end-minus-mid finish shift in days.
                periods[p] = new PeriodData(diff.periodIndex, p + 1, p + 1, baseDate.AddMinutes(diff.before.dataDate), baseDate.AddMinutes(diff.after.dataDate),
                    DateRangeFragments(baseDate, p, diff), targetCode, nearCriticalThreshold,
                    events.Where(e => e.detail is Simulation.SimulationEventDetail.ScheduleRevised).Sum(e => ((Simulation.SimulationEventDetail.ScheduleRevised)e.detail).item.Length),
                    (sim.finishAtEnd - sim.finishAtMid) / 1440.0,
                    actIds.Select(a => activitySummary(partitioned, sim, atStart, atEnd, nearCriticalThreshold, vm, a)).ToArray(),
                    summary, periodDrivingPaths(network, baseDate, sim, relIsDriving), impactChartData(baseDate, sim), vm);
            }
            var snapshots = dataset.snapshots.rawArrayUnsafe;
            // Per period, the chart has the period's own finish shift and the cumulative shift
            // from the first period's start. Starts of 10000 and ends of 12880 give 2 days.
            var overview = new ProjectOverviewData(datasetName,
                new TypedIndexArray<PeriodValidationErrors>(sims.Select((sim, p) => validateImpactPeriodDates(partitioned, baseDate, targetActivityId, p, sim)).ToArray()),
                new CurCumChartData(periods.Select(period => period.periodFinish).ToArray(),
                    sims.Select(sim => (sim.finishAtEnd - sim.finishAtStart) / 1440.0).ToArray(),
                    sims.Select(sim => (sim.finishAtEnd - sims[0].finishAtStart) / 1440.0).ToArray()),
                snapshots.Sum(s => loadCount(s.warnings)), snapshots.Count(s => s.warnings.Length > 0),
                snapshots.Sum(s => loadCount(s.errors)), snapshots.Count(s => s.errors.Length > 0));
            // The overview section comes first, then one section per period in index order.
            var sections = new[] { LoadedReportSection.ProjectOverview }.Concat(periods.Select((_, p) => LoadedReportSection.NewPeriod(p))).ToArray();
            // Uses the dataset's stored setting when one exists, else the given default.
            string stored(string name, string otherwise) => Database.tryReadDatasetSetting(database, datasetId, name) is { IsSome: true } v ? v.Value : otherwise;
            // Consolidated mode stays on unless the stored text is exactly "false".
            var exportVM = new ExportVM { ConsolidatedPath = stored(ReportDatasetLastSuccessfulExportPath, getExportFilePath(datasetName, partitioned, null)),
                SeparatedDirectory = stored(ReportDatasetLastSuccessfulExportDirectory, getExportFolderPath(datasetName, partitioned, null)), IsInConsolidatedMode = stored(ReportDatasetLastSuccessfulExportWasConsolidated, "true") != "false" };
            return new ReportData(overview, new TypedIndexArray<PeriodData>(periods), 0, new TypedIndexArray<LoadedReportSection>(sections),
                MapModule.Empty<int, (ActivityTimelineTransform, TimescaleRange)>(), vm, exportVM);
        }

        /// <summary>The text of each period's validation errors (getValidationString), empty for a period without any.</summary>
        internal static string[] validationMessages(DelayCalculation.PartitionedDataset partitioned, ReportData reportData)
        {
            var baseDate = partitioned.dataset.baseDate;
            var sims = partitioned.simulation.periodSimulations.rawArrayUnsafe;
            var errors = reportData.overview.periodValidationErrors.rawArrayUnsafe;
            return sims.Select((sim, p) =>
            {
                var e = errors[p];
                // With none of the six errors present, the period's message is empty.
                if (e.progressNetImpactError.IsNone && e.revisionNetImpactError.IsNone && e.overallNetImpactError.IsNone && e.startDateXerError.IsNone && e.finishDateXerError.IsNone && e.finishDateAlignmentError.IsNone)
                    return "";
                // Turns an XER date into minutes after the dataset's base date.
                FSharpValueOption<int> xer(FSharpValueOption<XerDateValidationError> x) =>
                    x.IsSome ? FSharpValueOption<int>.NewValueSome((int)(x.Value.xerDate - baseDate).TotalMinutes) : FSharpValueOption<int>.ValueNone;
                var node = partitioned.timeline.periodRoots.rawArrayUnsafe[p].ty;
                // Assumes the period's root timeline node is a TimelinePeriod; any other node type
                // throws on the cast.
                var stats = ((TimelineNodeType.TimelinePeriod)node).item.targetFinishStats;
                // The first flag holds for the first period, or when the previous period has no
                // finish alignment error.
                return getValidationString(partitioned, baseDate, reportData.periods.rawArrayUnsafe[p].targetActivityId, p, sim, stats, sim.finishAtStart, sim.finishAtEnd, xer(e.startDateXerError), xer(e.finishDateXerError),
                    p == 0 || errors[p - 1].finishDateAlignmentError.IsNone, e.startDateXerError.IsNone, e.finishDateXerError.IsNone, e.overallNetImpactError.IsNone, null);
            }).ToArray();
        }
    }
}
