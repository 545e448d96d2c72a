/*
 * The simulation's helpers: the cache of distinct driving paths and whether two backward passes
 * drive the target alike; the comparison and merging of event sequences; the driving paths'
 * intervals as the timeline shows them (postprocessPathsSequence); and the actual starts and
 * finishes applied to the inputs at an interval's end (applyIntervalActuals).
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Linq;
using Da;
using UtilFs;
using UtilFs.Collections;
using Drarotro.Scheduling;
using static Da.Simulation;

namespace Da
{
	public static partial class Simulation
	{
		/// <summary>
		/// Tells whether a cached driving-path array can stand in for drivingPaths; both are walked
		/// as ascending id lists, as getDrivingPaths builds them. Every id of drivingPaths must be
		/// in cached, and each cached id missing from drivingPaths must belong to an activity that
		/// now has an actual finish. Example: cached [2,5,7] and paths [2,7]: 2 matches, 5 is
		/// passed over only if activity 5 has finished, then 7 matches, so the result is true
		/// exactly when activity 5 has finished.
		/// </summary>
		internal static bool isCachedPathsCompatible(
			int[] drivingPaths,
			TypedIndexArray<ActivityInputs> currActivities,
			int[] cached,
			Unit unitVar)
		{
			bool compatible = true;
			int cachedIndex = 0;
			int pathIndex = 0;
			// Merge walk: it stops at the first failure or when either array is used up.
			while (compatible && (cachedIndex < cached.Length && pathIndex < drivingPaths.Length))
			{
				int cachedId = cached[cachedIndex];
				int pathId = drivingPaths[pathIndex];
				if (cachedId == pathId)
				{
					cachedIndex = cachedIndex + 1;
					pathIndex = pathIndex + 1;
				}
				else if (pathId < cachedId)
				{
					// pathId is below every remaining cached id, so it cannot be in cached.
					compatible = false;
				}
				else
				{
					// A cached id absent from the current paths is allowed only when its activity
					// has an actual finish (actualFinish below int.MaxValue).
					ActivityInputs activity = currActivities.rawArrayUnsafe[cachedId];
					compatible = activity.actualFinish < int.MaxValue;
					cachedIndex = cachedIndex + 1;
				}
			}

			if (compatible)
			{
				// Leftover current path ids have no cached counterpart.
				if (pathIndex < drivingPaths.Length)
				{
					return false;
				}
				else
				{
					// Cached ids left after the paths ran out face the same finished-activity
					// test.
					while (compatible && cachedIndex < cached.Length)
					{
						int cachedId = cached[cachedIndex];
						ActivityInputs activity = currActivities.rawArrayUnsafe[cachedId];
						compatible = activity.actualFinish < int.MaxValue;
						cachedIndex = cachedIndex + 1;
					}

					return compatible;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the index of the first cache entry that passes isCachedPathsCompatible, or
		/// ValueNone when none does; the cache is scanned in order, so the earliest entry wins when
		/// several fit.
		/// </summary>
		public static FSharpValueOption<int> tryGetCachedDrivingPathsId<TCalendarVersion>(
			System.Collections.Generic.List<int[]> cache,
			int[] drivingPaths,
			ScheduleInputs<TCalendarVersion> currInputs)
		{
			TypedIndexArray<ActivityInputs> activities = currInputs.activities;
			int i = 0;
			bool searching = true;
			while (searching && i < cache.Count)
			{
				var cached = cache[i];
				bool matches;
				// A compatible entry must hold every current id, so one with fewer ids is rejected
				// without the walk.
				if (cached.Length < drivingPaths.Length)
				{
					matches = false;
				}
				else
				{
					matches = isCachedPathsCompatible(drivingPaths, activities, cached, null);
				}

				if (matches)
				{
					searching = false;
				}
				else
				{
					i = i + 1;
				}
			}

			if (searching)
			{
				return FSharpValueOption<int>.ValueNone;
			}
			else
			{
				return FSharpValueOption<int>.NewValueSome(i);
			}
		}

		// note: if all activities in the two event frames are on the same driving paths w.r.t. their respective backward passes, then they had to have also experienced the same changes
		public static bool areDrivingPathsEquivalent<TCalendarVersion>(
			BackwardPassOutput prevBackwardPass,
			BackwardPassOutput currBackwardPass,
			ScheduleInputs<TCalendarVersion> currInputs)
		{
			// Compares the two passes activity by activity, an activity counting as driving when
			// its start or finish is weakly critical, and stops at the first difference it does
			// not tolerate. All arrays are indexed up to the previous pass's length.
			TypedIndexArray<bool> prevStartIsWeaklyCritical = prevBackwardPass.actStartIsWeaklyCritical;
			TypedIndexArray<bool> prevFinishIsWeaklyCritical = prevBackwardPass.actFinishIsWeaklyCritical;
			TypedIndexArray<bool> currStartIsWeaklyCritical = currBackwardPass.actStartIsWeaklyCritical;
			TypedIndexArray<bool> currFinishIsWeaklyCritical = currBackwardPass.actFinishIsWeaklyCritical;

			TypedIndexArray<ActivityInputs> activities = currInputs.activities;
			int i = 0;
			bool result = true;
			while (result && i < prevStartIsWeaklyCritical.rawArrayUnsafe.Length)
			{
				int actId = i;

				// compare driving paths
				bool prevIsDriving = prevStartIsWeaklyCritical.rawArrayUnsafe[actId] || prevFinishIsWeaklyCritical.rawArrayUnsafe[actId];
				bool currIsDriving = currStartIsWeaklyCritical.rawArrayUnsafe[actId] || currFinishIsWeaklyCritical.rawArrayUnsafe[actId];
				if (prevIsDriving != currIsDriving)
				{
					ActivityInputs activity = activities.rawArrayUnsafe[actId];
					// A change in driving state is tolerated when the activity drove before and
					// has an actual finish now, or when the sign bit of its
					// exists_activityConstraint is clear.
					result = prevIsDriving && activity.actualFinish < int.MaxValue || (activity.exists_activityConstraint & int.MinValue) == 0;
				}

				i = i + 1;
			}

			return result;
		}

		/// <summary>
		/// Like areDrivingPathsEquivalent, but the earlier paths come as a set of activity ids, and
		/// a current activity counts as driving only when the sign bit of its
		/// exists_activityConstraint is also set.
		/// </summary>
		public static bool areDrivingPathsEquivalentAfterRevisions<TCalendarVersion>(
			HashSet<int> prevDrivingPaths,
			BackwardPassOutput currBackwardPass,
			ScheduleInputs<TCalendarVersion> currInputs)
		{
			TypedIndexArray<bool> currStartIsWeaklyCritical = currBackwardPass.actStartIsWeaklyCritical;
			TypedIndexArray<bool> currFinishIsWeaklyCritical = currBackwardPass.actFinishIsWeaklyCritical;

			TypedIndexArray<ActivityInputs> activities = currInputs.activities;
			int i = 0;
			bool result = true;
			while (result && i < currStartIsWeaklyCritical.rawArrayUnsafe.Length)
			{
				int actId = i;
				ActivityInputs activity = activities.rawArrayUnsafe[actId];

				// compare driving paths
				bool prevIsDriving = prevDrivingPaths.Contains(actId);
				bool currIsDriving = (currStartIsWeaklyCritical.rawArrayUnsafe[actId] || currFinishIsWeaklyCritical.rawArrayUnsafe[actId]) && (activity.exists_activityConstraint & int.MinValue) != 0;
				if (prevIsDriving != currIsDriving)
				{
					// The only difference tolerated here: an activity that drove before and now
					// has an actual finish.
					result = prevIsDriving && activity.actualFinish < int.MaxValue;
				}

				i = i + 1;
			}

			return result;
		}

		/// <summary>
		/// Maps the codes 0, 1 and 2 onto Criticality; any other code throws.
		/// </summary>
		internal static Criticality criticalityOfCode(int n) => n switch
		{
			0 => Criticality.Critical,
			1 => Criticality.NearCritical,
			2 => Criticality.NonCritical,
			_ => throw new Exception("impossible"),
		};

		/// <summary>
		/// Compares two recovery details regardless of order, keyed by activity id. The two
		/// dictionaries are scratch space from the caller and are cleared before use, so their
		/// earlier contents never matter. details2 comes before details1 in the parameter list.
		/// </summary>
		internal static bool areRecoveryDetailsEquivalent(
			System.Collections.Generic.Dictionary<int, (int, int, bool, bool, bool)> actuals1ByActId,
			System.Collections.Generic.Dictionary<int, (short, bool)> progresses1ByActId,
			RecoveryDetails details2,
			RecoveryDetails details1,
			Unit unitVar)
		{
			// Equal lengths are required, so the lookups below only have to confirm each entry of
			// details2.
			if (details1.outOfSequenceProgresses.Length != details2.outOfSequenceProgresses.Length || details1.earlyActuals.Length != details2.earlyActuals.Length) {
				return false;
			}

			progresses1ByActId.Clear();
			foreach (var x in details1.outOfSequenceProgresses) {
				// Add throws if details1 lists the same activity twice.
				progresses1ByActId.Add(x.activityId, (x.progressAmount, x.hasImpact));
			}

			// Every progress of details2 must find an entry of details1 for the same activity with
			// the same amount and impact flag.
			if (!details2.outOfSequenceProgresses.All(x =>
				progresses1ByActId.TryGetValue(x.activityId, out var y) &&
				x.progressAmount == y.Item1 &&
				x.hasImpact == y.Item2)) {
				return false;
			}

			actuals1ByActId.Clear();
			foreach (var x in details1.earlyActuals) {
				actuals1ByActId.Add(x.activityId, (x.forecast, x.workingTimeDelta, x.isStart, x.wasInFinishEarlyPassAfterStall, x.hasImpact));
			}

			// Early actuals must agree on forecast, working-time delta and all three flags.
			return details2.earlyActuals.All(x =>
				actuals1ByActId.TryGetValue(x.activityId, out var y) &&
				x.forecast == y.Item1 &&
				x.workingTimeDelta == y.Item2 &&
				x.isStart == y.Item3 &&
				x.wasInFinishEarlyPassAfterStall == y.Item4 &&
				x.hasImpact == y.Item5);
		}

		/// <summary>
		/// Sequences are equivalent when they have the same length and each pair at the same
		/// position passes AreEventsEquivalent; ForAll stops at the first pair that fails.
		/// </summary>
		public static bool areSimEventSequencesEquivalent(SimulationEvent[] simEvents1, SimulationEvent[] simEvents2)
		{
			if (simEvents1.Length != simEvents2.Length)
			{
				return false;
			}

			// Allocated once and shared by every pair compared, since each comparison clears what
			// it uses.
			var statusesByActivityId = new System.Collections.Generic.Dictionary<int, (IntervalStatus, Criticality)>();
			var actStart1Flags = new System.Collections.Generic.Dictionary<int, (bool, bool)>();
			var actFinish1Flags = new System.Collections.Generic.Dictionary<int, (bool, bool)>();
			var actuals1ByActId = new System.Collections.Generic.Dictionary<int, (int, int, bool, bool, bool)>();
			var progresses1ByActId = new System.Collections.Generic.Dictionary<int, (short, bool)>();
			return
				Microsoft.FSharp.Collections.ArrayModule.ForAll<Tuple<SimulationEvent, SimulationEvent>>(
					new AreEventsEquivalent(statusesByActivityId, actStart1Flags, actFinish1Flags, actuals1ByActId, progresses1ByActId),
					Microsoft.FSharp.Collections.ArrayModule.Zip<SimulationEvent, SimulationEvent>(simEvents1, simEvents2));
		}

		/// <summary>
		/// Collapses runs of consecutive events into single events: ArrayUtil.chunk groups the
		/// events with ContinuesEventRun as the test between neighbours, and MergeEventRun turns
		/// each group into one event whose idx is the group's position. Example: three Interval
		/// events for the same activities in the same statuses, with target changes 5, 0, 0, become
		/// one event from the first's start to the third's finish with change 5.
		/// </summary>
		public static SimulationEvent[] normalizeSimEvents(SimulationEvent[] simEvents)
		{
			var statusesByActivityId = new System.Collections.Generic.Dictionary<int, (IntervalStatus, Criticality)>();
			return Microsoft.FSharp.Collections.ArrayModule.MapIndexed<SimulationEvent[], SimulationEvent>(
				MergeEventRun.Instance,
				UtilFs.Collections.ArrayUtil.chunk<SimulationEvent>(new ContinuesEventRun(statusesByActivityId), simEvents));
		}

		/// <summary>
		/// Turns the raw driving-path sequence into timed intervals. Each entry yields a boundary
		/// time; output entry k runs from the boundary of sequence[k] to that of sequence[k+1], and
		/// the last one runs to the finish of the period's last event. isLastInterval marks an
		/// entry whose events include tag 4 (ScheduleRevised) or 5. Both sequence and events must
		/// be non-empty.
		/// </summary>
		public static PostprocessedDrivingPathsInterval[] postprocessPathsSequence(
			TypedIndexArray<SimulationEvent> events,
			TypedIndexArray<int[]> paths,
			DrivingPathsInterval[] sequence)
		{
			var intervals = new List<PostprocessedDrivingPathsInterval>();
			var newPaths = new System.Collections.Generic.HashSet<int>();
			// Boundary and flag of the previous entry, carried into the next iteration; the -1 is
			// overwritten before it is read.
			int currIntervalFinish = -1;
			bool currIsLastInterval = false;
			for (int i = 0; i < sequence.Length; i++)
			{
				DrivingPathsInterval currInterval = sequence[i];
				int currPathsIndex = currInterval.pathsIdx;
				int[] currPaths = paths.rawArrayUnsafe[currPathsIndex];
				FSharpValueOption<int> firstEventIdx = currInterval.firstEvent;
				FSharpValueOption<int> lastEventIdx = currInterval.lastEvent;

				int intervalStart;
				int intervalFinish;
				bool isLastInterval;
				// With no first event the boundary is the period's start, the start of event 0;
				// with no events at all the entry counts as the last interval.
				if (firstEventIdx.IsNone)
				{
					if (lastEventIdx.IsSome)
					{
						int finishIndex = lastEventIdx.Value;
						isLastInterval = false;
						// Scans events 0 through lastEvent for tag 4 or 5; once one is found, the
						// remaining checks are skipped.
						for (int j = 0; j <= finishIndex; j++)
						{
							if (!isLastInterval)
							{
								int tag = events.rawArrayUnsafe[j].detail.Tag;
								isLastInterval = tag == 4 || tag == 5;
							}
						}

						intervalStart = events.rawArrayUnsafe[0].start;
						intervalFinish = events.rawArrayUnsafe[0].start;
					}
					else
					{
						intervalStart = events.rawArrayUnsafe[0].start;
						intervalFinish = events.rawArrayUnsafe[0].start;
						isLastInterval = true;
					}
				}
				else if (lastEventIdx.IsNone)
				{
					throw new Exception("impossible");
				}
				else
				{
					int startIndex = firstEventIdx.Value;
					int finishIndex = lastEventIdx.Value;
					SimulationEvent startEvent = events.rawArrayUnsafe[startIndex];
					// When the first event is an Interval (tag 3) and the paths gained an id over
					// the previous entry, the boundary moves to that event's finish; otherwise it
					// stays at the event's start. The first entry never counts as gaining ids.
					if (startEvent.detail.Tag == 3)
					{
						bool hasNewPaths;
						if (i == 0)
						{
							hasNewPaths = false;
						}
						else
						{
							// newPaths is reused scratch: the current ids minus the previous
							// entry's ids.
							newPaths.Clear();
							int[] prevPaths = paths.rawArrayUnsafe[sequence[i - 1].pathsIdx];
							UtilFs.Collections.HashSetUtil.addRange<int>(newPaths, currPaths);
							foreach (int path in prevPaths)
							{
								newPaths.Remove(path);
							}

							hasNewPaths = newPaths.Count > 0;
						}

						intervalFinish = hasNewPaths ? startEvent.finish : startEvent.start;
					}
					else
					{
						intervalFinish = startEvent.start;
					}

					isLastInterval = false;
					// The same tag 4 or 5 scan, over this entry's own events.
					for (int j = startIndex; j <= finishIndex; j++)
					{
						if (!isLastInterval)
						{
							int tag = events.rawArrayUnsafe[j].detail.Tag;
							isLastInterval = tag == 4 || tag == 5;
						}
					}

					intervalStart = events.rawArrayUnsafe[startIndex].start;
				}

				// The previous entry is emitted now, because it ends at this entry's boundary.
				if (i > 0)
				{
					DrivingPathsInterval prevInterval = sequence[i - 1];
					// When the boundary equals this entry's start, the previous interval ends at
					// its own last event; when the boundary moved to the first event's finish,
					// that event closes the previous interval.
					intervals.Add(
						new PostprocessedDrivingPathsInterval(
							prevInterval.pathsIdx,
							prevInterval.firstEvent,
							intervalStart == intervalFinish ? prevInterval.lastEvent : currInterval.firstEvent,
							currIntervalFinish,
							intervalFinish,
							currIsLastInterval));
				}

				currIntervalFinish = intervalFinish;
				currIsLastInterval = isLastInterval;
			}

			// The final entry runs from its boundary to the finish of the period's last event.
			DrivingPathsInterval lastInterval = sequence[sequence.Length - 1];
			SimulationEvent lastEvent = events.rawArrayUnsafe[events.rawArrayUnsafe.Length - 1];
			intervals.Add(new PostprocessedDrivingPathsInterval(lastInterval.pathsIdx, lastInterval.firstEvent, lastInterval.lastEvent, currIntervalFinish, lastEvent.finish, currIsLastInterval));

			return intervals.ToArray();
		}

		/// <summary>
		/// Records the starting and finishing activities whose actuals come before the forward pass
		/// forecast, as (activity id, forecast) pairs, then writes actuals at intervalFinish into
		/// the inputs. The forecasts are read before the inputs change, so the two phases must keep
		/// this order.
		/// </summary>
		internal static void applyIntervalActuals(
			ScheduleInputs<Types.UnifiedCalendarVersion> scheduleInputs,
			ForwardPassOutput forwardPassOutput,
			System.Collections.Generic.Dictionary<int, int> actDailyOutOfSequenceProgress,
			System.Collections.Generic.List<int> startingActivities,
			System.Collections.Generic.List<int> finishingActivities,
			System.Collections.Generic.HashSet<(int, int)> startingEarlyActivities,
			System.Collections.Generic.HashSet<(int, int)> finishingEarlyActivities,
			int intervalFinish,
			Unit unitVar)
		{
			// An activity starting now whose remaining early start lies after intervalFinish
			// started early; example: early start 600 and interval finish 480 add (id, 600).
			foreach (int actId in startingActivities)
			{
				int earlyStart = forwardPassOutput.actRemEarlyStarts.rawArrayUnsafe[actId];
				if (earlyStart > intervalFinish)
				{
					startingEarlyActivities.Add((actId, earlyStart));
				}
			}

			foreach (int actId in finishingActivities)
			{
				// A finishing activity no longer accrues daily out-of-sequence progress.
				actDailyOutOfSequenceProgress.Remove(actId);
				int earlyFinish = forwardPassOutput.actRemEarlyFinishes.rawArrayUnsafe[actId];
				if (earlyFinish > intervalFinish)
				{
					finishingEarlyActivities.Add((actId, earlyFinish));
				}
			}

			// Starting activities get intervalFinish as their actual start, replacing any earlier
			// one.
			foreach (int actId in startingActivities)
			{
				scheduleInputs.activities.rawArrayUnsafe[actId].actualStart = intervalFinish;
			}

			foreach (int actId in finishingActivities)
			{
				// Writes go through a ref to the array element; a finishing activity with no
				// actual start (still int.MaxValue) gets one at the same instant, and its
				// remaining duration drops to zero.
				ref ActivityInputs activity = ref scheduleInputs.activities.rawArrayUnsafe[actId];
				if (!(activity.actualStart < int.MaxValue))
				{
					activity.actualStart = intervalFinish;
				}

				activity.actualFinish = intervalFinish;
				activity.remainingDuration = 0;
			}
		}
	}
}
