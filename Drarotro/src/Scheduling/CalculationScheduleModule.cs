/*
 * Turns a Drarotro.Schedule into the engine's ScheduleInputs. create first checks for a data date
 * and full calendars, then has TopologicalOrder put the scheduled activities (all but
 * level-of-effort and WBS summary ones) in an order where predecessors come first. It calls
 * BuildActivityInputs once per activity in that order; each call hands out the next inputs id and
 * reserves consecutive predecessor and successor link slots through shared counters. A second pass
 * fills those slots once every activity has an inputs id, after which external predecessors become
 * early starts and remaining lags are computed on the finished inputs. A cycle is thrown inside
 * TopologicalOrder as CreationFailedExn, and create turns it into a CreationError result like the
 * other two failures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Microsoft.FSharp.Core;
using Drarotro;
using UtilFs;
using UtilFs.Collections;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Drarotro.Scheduling
{
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class CalculationScheduleModule
  {
    /// <summary>
    /// Must be called once per activity, in topological order. Each call takes the next inputs id
    /// from nextActInputsId and reserves predCount and succCount consecutive link slots by
    /// advancing the two offset counters, so offsets rise with inputs id. Over all activities the
    /// slots add up to the number of relationships between scheduled activities. The links
    /// themselves are only written later in create, once every activity has an inputs id.
    /// </summary>
    internal static void BuildActivityInputs(Drarotro.Schedule schedule, DateTime baseDate, int[] actScheduleIdToInputsId, int[] actInputsIdToScheduleId, UtilFs.Collections.TypedIndexArray<ActivityInputs> activities, UtilFs.Collections.TypedIndexArray<Drarotro.ActivityConstraint> activityConstraints, Dictionary<int, ValueTuple<int, int>> activitySuspendResume, List<int> topoSortedAlapActivityIds, FSharpRef<int> nextActInputsId, FSharpRef<int> nextPredRelOffset, FSharpRef<int> nextSuccRelOffset, Drarotro.Activity act)
    {
      int actInputsId = nextActInputsId.contents;
      nextActInputsId.contents += 1;
      actScheduleIdToInputsId[act.Id] = actInputsId;
      actInputsIdToScheduleId[actInputsId] = act.Id;
      // Only scheduled predecessors count; relationships from level-of-effort or WBS summary
      // activities get no slot, matching the filter create applies when packing.
      int predCount = 0;
      foreach (Drarotro.Relationship relationship in schedule.Predecessors.rawArrayUnsafe[act.Id])
      {
        Drarotro.ActivityType activityType = schedule.Activities.rawArrayUnsafe[relationship.PredActId].ActivityType;
        if (activityType != Drarotro.ActivityType.LevelOfEffort && activityType != Drarotro.ActivityType.WbsSummary)
          ++predCount;
      }
      // -1 marks an activity with no counted links, and create tests PredsOffset >= 0 before
      // packing. Example: with the counter at 5 and predCount 3 the offset is 5 and the counter
      // moves to 8.
      int firstPredRelOffset;
      if (predCount == 0)
      {
        firstPredRelOffset = -1;
      }
      else
      {
        firstPredRelOffset = nextPredRelOffset.contents;
      }
      nextPredRelOffset.contents += predCount;
      int succCount = 0;
      foreach (Drarotro.Relationship relationship in schedule.Successors.rawArrayUnsafe[act.Id])
      {
        Drarotro.ActivityType activityType = schedule.Activities.rawArrayUnsafe[relationship.SuccActId].ActivityType;
        if (activityType != Drarotro.ActivityType.LevelOfEffort && activityType != Drarotro.ActivityType.WbsSummary)
          ++succCount;
      }
      // Same scheme as the predecessor side, on its own counter.
      int firstSuccRelOffset;
      if (succCount == 0)
      {
        firstSuccRelOffset = -1;
      }
      else
      {
        firstSuccRelOffset = nextSuccRelOffset.contents;
      }
      nextSuccRelOffset.contents += succCount;
      // mapActualDates gives int.MaxValue for a missing actual date, and the remaining-duration
      // test below relies on that value.
      var actualDates = Drarotro.Helpers.mapActualDates(baseDate, act);
      int actualStart = actualDates.Item1;
      int actualFinish = actualDates.Item2;
      int calendarId = act.CalendarId;
      Drarotro.ActivityType actType = act.ActivityType;
      // The link offset is shifted left three bits and the ActivityType goes in the low bits.
      // Example: offset 5 with FinishMilestone (2) gives 42; with no predecessors, (-1 << 3) + 2
      // gives -6.
      int predsOffsetAndType = (firstPredRelOffset << 3) + (int) actType;
      int existsAndConstraint = 0;
      int remainingDuration;
      // An activity with an actual finish gets a remaining duration of 0, whatever the file gives.
      if (actualFinish >= int.MaxValue)
      {
        remainingDuration = act.RemainingDuration;
      }
      else
      {
        remainingDuration = 0;
      }
      // existsAndConstraint starts at 0 and is overwritten just below.
      ActivityInputs activityInputs = new ActivityInputs(actInputsId, calendarId, predsOffsetAndType, firstSuccRelOffset, existsAndConstraint, remainingDuration, actualStart, actualFinish, 0);
      int constraint = Drarotro.Helpers.mapActivityConstraint(baseDate, act.ActivityConstraint);
      // int.MinValue sets the top bit next to the packed constraint. mapActivityConstraint returns
      // 0 when there is no constraint, so the low three bits are then 0.
      activityInputs.exists_activityConstraint = int.MinValue | constraint;
      int flags;
      // A nonzero constraint type in the low three bits sets the bit of value 4 in the flags byte;
      // otherwise the mask 251 clears just that bit and keeps the rest. Example: date 100 minutes
      // with type 3 packs as 803, and 803 & 7 is 3, so the bit is set.
      if ((constraint & 7) > 0)
        flags = activityInputs.hasSuspension_hasExternalEarlyStart_isConstrained | 4;
      else
        flags = activityInputs.hasSuspension_hasExternalEarlyStart_isConstrained & 251;
      activityInputs.hasSuspension_hasExternalEarlyStart_isConstrained = (byte) flags;
      activities.rawArrayUnsafe[actInputsId] = activityInputs;
      // The constraint itself is kept in activityConstraints under the same inputs id.
      activityConstraints.rawArrayUnsafe[actInputsId] = act.ActivityConstraint;
      ValueTuple<FSharpValueOption<DateTime>, FSharpValueOption<DateTime>> suspendResume = act.SuspendResume;
      FSharpValueOption<DateTime> suspend = suspendResume.Item1;
      FSharpValueOption<DateTime> resume = suspendResume.Item2;
      if (suspend.IsValueSome || resume.IsValueSome)
      {
        activityInputs.hasSuspension_hasExternalEarlyStart_isConstrained = (byte) (activityInputs.hasSuspension_hasExternalEarlyStart_isConstrained | 1);
        // A missing suspend or resume date is stored as int.MinValue. An entry is added only when
        // at least one of the two dates exists, and Add cannot collide because each call has a
        // fresh inputs id.
        int suspendMin;
        if (suspend.IsValueSome)
          suspendMin = Calendars.dateTimeToMin(baseDate, suspend.Item);
        else
          suspendMin = int.MinValue;
        int resumeMin;
        if (resume.IsValueSome)
          resumeMin = Calendars.dateTimeToMin(baseDate, resume.Item);
        else
          resumeMin = int.MinValue;
        activitySuspendResume.Add(actInputsId, new ValueTuple<int, int>(suspendMin, resumeMin));
      }
      // The comparison is structural. Because calls come in topological order,
      // topoSortedAlapActivityIds is filled in that order too.
      if (act.ActivityConstraint.Equals(Drarotro.ActivityConstraint.AsLateAsPossible, LanguagePrimitives.GenericEqualityComparer))
        topoSortedAlapActivityIds.Add(actInputsId);
    }

    /// <summary>
    /// True for every type but level-of-effort and WBS summary. Those activities are left out of
    /// the ordering, the inputs ids and the links.
    /// </summary>
    private static bool IsScheduled(Drarotro.Schedule schedule, int actId)
    {
      Drarotro.ActivityType activityType = schedule.Activities.rawArrayUnsafe[actId].ActivityType;
      return activityType != Drarotro.ActivityType.LevelOfEffort && activityType != Drarotro.ActivityType.WbsSummary;
    }

    /// <summary>
    /// The scheduled activities (all but level-of-effort and WBS summary ones) with every
    /// predecessor before its successors. Throws CreationFailedExn(CycleDetected) with the
    /// activities that lie on or between cycles when there is no such order.
    /// </summary>
    private static List<Drarotro.Activity> TopologicalOrder(Drarotro.Schedule schedule)
    {
      Drarotro.Activity[] acts = schedule.Activities.rawArrayUnsafe;
      // predCounts holds, per scheduled activity, the number of its scheduled predecessors not yet
      // placed. Unscheduled activities keep 0 and are never enqueued.
      int[] predCounts = new int[acts.Length];
      var ready = new Queue<int>();
      foreach (Drarotro.Activity act in acts)
      {
        if (!IsScheduled(schedule, act.Id))
          continue;
        foreach (Drarotro.Relationship rel in schedule.Predecessors.rawArrayUnsafe[act.Id])
          if (IsScheduled(schedule, rel.PredActId))
            predCounts[act.Id]++;
        if (predCounts[act.Id] == 0)
          ready.Enqueue(act.Id);
      }
      var order = new List<Drarotro.Activity>();
      // Each dequeued activity releases its successors. A successor is enqueued when its last
      // pending predecessor is taken, so it lands after all of them. Activities with no
      // predecessors start the queue in schedule order.
      while (ready.Count > 0)
      {
        Drarotro.Activity act = acts[ready.Dequeue()];
        order.Add(act);
        foreach (Drarotro.Relationship rel in schedule.Successors.rawArrayUnsafe[act.Id])
          if (IsScheduled(schedule, rel.SuccActId) && --predCounts[rel.SuccActId] == 0)
            ready.Enqueue(rel.SuccActId);
      }
      // A scheduled activity that was never reached still has predCounts above 0. That happens
      // only when it lies on a cycle or after one.
      if (order.Count == acts.Count(act => IsScheduled(schedule, act.Id)))
        return order;

      // Left over: the activities on cycles and those after them; peel off those with no
      // left-over successor until only the cycles (and what joins them) remain.
      var leftOver = new HashSet<int>(acts.Where(act => IsScheduled(schedule, act.Id) && predCounts[act.Id] > 0).Select(act => act.Id));
      // Repeats until a pass removes nothing. Example: A→B→A with B→C leaves {A, B, C}; the first
      // pass removes C, which has no left-over successor, and the second removes nothing, so A and
      // B are reported.
      bool removed = true;
      while (removed)
        removed = leftOver.RemoveWhere(id => !schedule.Successors.rawArrayUnsafe[id].Any(rel => leftOver.Contains(rel.SuccActId))) > 0;
      // The activities are reported in schedule id order. create catches this exception and
      // returns its error.
      throw new CreationFailedExn(CreationError.NewCycleDetected(leftOver.OrderBy(id => id).Select(id => acts[id]).ToArray()));
    }

    /// <summary>
    /// Builds the engine's inputs from a schedule: its scheduled activities in topological order
    /// (inputs ids follow that order), their predecessor and successor links packed per activity
    /// with one relationship id shared by both sides, lags and remaining lags, calendars,
    /// suspend/resume dates, the ALAP activities and early starts from external predecessors.
    /// Times are minutes from baseDate, which must be the base date of the schedule's calendars.
    /// </summary>
    public static FSharpResult<ScheduleInputs<TCalendarVersion>, CreationError> create<TCalendarVersion>(Drarotro.Schedule schedule, DateTime baseDate, TypedIndexArray<TCalendarVersion> calendarVersions, ForwardPassMode forwardPassMode, bool useProgressOverride, bool ignoreRetainedLogicForStartToStart)
    {
      // Checks run in this order, so a schedule lacking both a data date and calendars reports
      // NoDataDate.
      if (schedule.Project.DataDate.IsNone)
        return FSharpResult<ScheduleInputs<TCalendarVersion>, CreationError>.NewError(CreationError.NoDataDate);
      if (schedule.Calendars.IsNone)
        return FSharpResult<ScheduleInputs<TCalendarVersion>, CreationError>.NewError(CreationError.ScheduleParsedWithoutFullCalendarDataMode);
      List<Drarotro.Activity> order;
      // TopologicalOrder signals a cycle by throwing. Here it becomes an Error result, so all
      // three failures come back as results.
      try
      {
        order = TopologicalOrder(schedule);
      }
      catch (CreationFailedExn e)
      {
        return FSharpResult<ScheduleInputs<TCalendarVersion>, CreationError>.NewError(e.Data0);
      }

      int scheduleActCount = schedule.Activities.rawArrayUnsafe.Length;
      int actCount = order.Count;
      // -1 stays for level-of-effort and WBS summary activities, which get no inputs id. The
      // external loop below skips them by this value.
      int[] actScheduleIdToInputsId = Enumerable.Repeat(-1, scheduleActCount).ToArray();
      int[] actInputsIdToScheduleId = new int[actCount];
      var activities = new TypedIndexArray<ActivityInputs>(new ActivityInputs[actCount]);
      var activityConstraints = new TypedIndexArray<Drarotro.ActivityConstraint>(new Drarotro.ActivityConstraint[actCount]);
      var suspendResume = new Dictionary<int, ValueTuple<int, int>>();
      var alapIds = new List<int>();
      var nextActInputsId = new FSharpRef<int>(0);
      var nextPredRelOffset = new FSharpRef<int>(0);
      var nextSuccRelOffset = new FSharpRef<int>(0);
      // Must finish before packing: packing looks up the inputs ids of related activities, and
      // successors only get theirs later in the order.
      foreach (Drarotro.Activity act in order)
        BuildActivityInputs(schedule, baseDate, actScheduleIdToInputsId, actInputsIdToScheduleId, activities, activityConstraints, suspendResume, alapIds, nextActInputsId, nextPredRelOffset, nextSuccRelOffset, act);

      // Relationship ids in the order of the schedule's relationships between scheduled activities.
      Drarotro.Relationship[] rels = schedule.Relationships.rawArrayUnsafe.Where(rel => IsScheduled(schedule, rel.PredActId) && IsScheduled(schedule, rel.SuccActId)).ToArray();
      // Keyed by object identity, so records with equal fields still get separate ids. One id
      // serves both the predecessor and the successor side and indexes the lag and remaining-lag
      // arrays.
      var relIds = new Dictionary<Drarotro.Relationship, int>(ReferenceEqualityComparer.Instance);
      for (int i = 0; i < rels.Length; i++)
        relIds.Add(rels[i], i);
      var predLinks = new RelationshipInputs[rels.Length];
      var succLinks = new RelationshipInputs[rels.Length];
      // Writes an activity's scheduled links into consecutive slots from offset, in the order of
      // its Predecessors or Successors list, and sets the isFinal bit only on the last one;
      // Helpers.LinksFrom finds the end by that bit. Each link holds the related activity's inputs
      // id. Example: three links at offset 5 fill slots 5 to 7, with isFinal on slot 7.
      void Pack(RelationshipInputs[] links, int offset, IEnumerable<Drarotro.Relationship> actRels, Func<Drarotro.Relationship, int> relatedScheduleId)
      {
        // Uses the same filter as the counting in BuildActivityInputs, so the links fill exactly
        // the slots reserved there.
        Drarotro.Relationship[] scheduledRels = actRels.Where(rel => IsScheduled(schedule, relatedScheduleId(rel))).ToArray();
        for (int k = 0; k < scheduledRels.Length; k++)
          links[offset + k] = new RelationshipInputs(
            RelationshipInputs.GetExistsIgnoredHasLagIsFinalRelTypeId(true, false, scheduledRels[k].Lag != 0, k == scheduledRels.Length - 1, scheduledRels[k].RelType, relIds[scheduledRels[k]]),
            actScheduleIdToInputsId[relatedScheduleId(scheduledRels[k])]);
      }
      foreach (ActivityInputs activity in activities.rawArrayUnsafe)
      {
        int scheduleId = actInputsIdToScheduleId[activity.id];
        if (activity.PredsOffset >= 0)
          Pack(predLinks, activity.PredsOffset, schedule.Predecessors.rawArrayUnsafe[scheduleId], rel => rel.PredActId);
        if (activity.succsOffset >= 0)
          Pack(succLinks, activity.succsOffset, schedule.Successors.rawArrayUnsafe[scheduleId], rel => rel.SuccActId);
      }

      TypedIndexArray<Calendars.ProcessedCalendar> calendars = schedule.Calendars.Value;
      // dataDate, like every time below, is in minutes from baseDate.
      int dataDate = Calendars.dateTimeToMin(baseDate, schedule.Project.DataDate.Value);

      // An external predecessor gives its successor an early start: its finish (FS) or start
      // (SS), actual if it has one, moved by the lag on the successor's calendar.
      var externalEarlyStarts = new Dictionary<int, ExternalEarlyStartDate>();
      // Relationship types other than finish-to-start and start-to-start give no date and are
      // skipped. So are externals whose successor has no inputs id.
      foreach (Drarotro.ExternalRelationship ext in schedule.ExternalRelationships)
      {
        FSharpValueOption<DateTime> date =
          ext.relType == Drarotro.RelationshipType.FinishToStart ? (ext.externalActivityActualFinish.IsSome ? ext.externalActivityActualFinish : ext.externalActivityRemFinish)
          : ext.relType == Drarotro.RelationshipType.StartToStart ? (ext.externalActivityActualStart.IsSome ? ext.externalActivityActualStart : ext.externalActivityRemStart)
          : FSharpValueOption<DateTime>.ValueNone;
        int inputsId = actScheduleIdToInputsId[ext.SuccActId];
        if (date.IsNone || inputsId < 0)
          continue;
        ActivityInputs activity = activities.rawArrayUnsafe[inputsId];
        int earlyStart = Engine.applyLag(Calendars.dateTimeToMin(baseDate, date.Value), ext.lag, calendars.rawArrayUnsafe[activity.calendarId]);
        // Only the latest early start is kept for each successor. Example: two externals giving
        // 600 and 900 minutes leave 900.
        if (!externalEarlyStarts.TryGetValue(inputsId, out ExternalEarlyStartDate known) || known.Date < earlyStart)
          externalEarlyStarts[inputsId] = new ExternalEarlyStartDate(earlyStart, false);
        activity.HasExternalEarlyStart = true;
      }

      // Every WBS node is marked as existing.
      var wbsNodeExists = new bool[schedule.WbsNodes.rawArrayUnsafe.Length];
      Array.Fill(wbsNodeExists, true);
      // The arguments are positional. Among them are the schedule id and WBS node id (-1 when
      // none) per inputs id, the predecessor and successor links, the lags in relationship-id
      // order, and a zeroed remaining-lag array that is filled below. Enumerable.Range lists the
      // inputs ids 0 to actCount-1, which are already topological because ids were handed out in
      // that order.
      var inputs = new ScheduleInputs<TCalendarVersion>(
        dataDate,
        activities,
        new TypedIndexArray<int>(actInputsIdToScheduleId),
        new TypedIndexArray<int>(actInputsIdToScheduleId.Select(id => schedule.Activities.rawArrayUnsafe[id].WbsNodeId.IsSome ? schedule.Activities.rawArrayUnsafe[id].WbsNodeId.Value : -1).ToArray()),
        activityConstraints,
        suspendResume,
        externalEarlyStarts,
        calendars,
        calendarVersions,
        new TypedIndexArray<RelationshipInputs>(predLinks),
        succLinks,
        new TypedIndexArray<int>(rels.Select(rel => rel.Lag).ToArray()),
        new TypedIndexArray<int>(new int[rels.Length]),
        new TypedIndexArray<bool>(wbsNodeExists),
        new TypedIndexArray<int>(schedule.WbsNodes.rawArrayUnsafe.Select(node => node.Id).ToArray()),
        schedule.ExternalRelationships.Length > 0,
        false,
        ignoreRetainedLogicForStartToStart,
        useProgressOverride,
        0,
        Enumerable.Range(0, actCount).ToArray(),
        alapIds,
        0,
        forwardPassMode);
      // Runs on the finished inputs, because computeRemainingLagWithInputs takes them whole. Going
      // through predecessor links reaches each relationship exactly once, and link.Id is the
      // shared relationship id.
      foreach (ActivityInputs activity in activities.rawArrayUnsafe)
        foreach (RelationshipInputs link in Drarotro.Helpers.getActivityPredecessorRelationships(inputs, activity))
          inputs.remLags.rawArrayUnsafe[link.Id] = Engine.computeRemainingLagWithInputs(inputs, activity, link);
      return FSharpResult<ScheduleInputs<TCalendarVersion>, CreationError>.NewOk(inputs);
    }

    /// <summary>
    /// A three-case union. NoDataDate (tag 0) and ScheduleParsedWithoutFullCalendarDataMode (tag 2)
    /// are single shared instances; CycleDetected (tag 1) carries the activities on or between
    /// cycles.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.SumType)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract class CreationError : IEquatable<CalculationScheduleModule.CreationError>, IStructuralEquatable
    {
      /// <summary>
      /// The single instance of a case without data. The NoDataDate property returns it, so every
      /// NoDataDate is the same object.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly CalculationScheduleModule.CreationError _unique_NoDataDate = new CalculationScheduleModule.CreationError._NoDataDate();
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly CalculationScheduleModule.CreationError _unique_ScheduleParsedWithoutFullCalendarDataMode = new CalculationScheduleModule.CreationError._ScheduleParsedWithoutFullCalendarDataMode();

      [DebuggerNonUserCode]
      internal CreationError()
      {
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static CalculationScheduleModule.CreationError NoDataDate
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get
        {
          return CalculationScheduleModule.CreationError._unique_NoDataDate;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsNoDataDate
      {
        [DebuggerNonUserCode] get
        {
          return this is CalculationScheduleModule.CreationError._NoDataDate;
        }
      }

      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      public static CalculationScheduleModule.CreationError NewCycleDetected(Drarotro.Activity[] item)
      {
        return new CalculationScheduleModule.CreationError.CycleDetected(item);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsCycleDetected
      {
        [DebuggerNonUserCode] get
        {
          return this is CalculationScheduleModule.CreationError.CycleDetected;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static CalculationScheduleModule.CreationError ScheduleParsedWithoutFullCalendarDataMode
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get
        {
          return CalculationScheduleModule.CreationError._unique_ScheduleParsedWithoutFullCalendarDataMode;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsScheduleParsedWithoutFullCalendarDataMode
      {
        [DebuggerNonUserCode] get
        {
          return this is CalculationScheduleModule.CreationError._ScheduleParsedWithoutFullCalendarDataMode;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Tag
      {
        [DebuggerNonUserCode] get
        {
          // The tag is found by type test and matches the UnionCase numbers on the case members.
          int tag;
          if (this is CalculationScheduleModule.CreationError._ScheduleParsedWithoutFullCalendarDataMode)
            tag = 2;
          else if (this is CalculationScheduleModule.CreationError.CycleDetected)
            tag = 1;
          else
            tag = 0;
          return tag;
        }
      }

      [DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        return PrintFormatToString<FSharpFunc<CalculationScheduleModule.CreationError, string>>(new PrintfFormat<FSharpFunc<CalculationScheduleModule.CreationError, string>, Unit, string, string>("%+0.8A")).Invoke(this);
      }

      public override string ToString()
      {
        return PrintFormatToString<FSharpFunc<CalculationScheduleModule.CreationError, string>>(new PrintfFormat<FSharpFunc<CalculationScheduleModule.CreationError, string>, Unit, string, string>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Cases without data hash to their tag. CycleDetected mixes the array's hash with seed 1:
      /// for an array hash h the result is -1640531527 + h + 64, since (1 &lt;&lt; 6) + (1 &gt;&gt;
      /// 2) is 64.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this is CalculationScheduleModule.CreationError.CycleDetected cycleDetected)
        {
          int seed = 1;
          return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Drarotro.Activity[]>(comp, cycleDetected.item) + ((seed << 6) + (seed >> 2)));
        }
        return this.Tag;
      }

      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Two errors are equal only with the same tag. For CycleDetected the activity arrays are
      /// then compared structurally using comp; a null or a non-CreationError obj gives false.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        CalculationScheduleModule.CreationError other = obj as CalculationScheduleModule.CreationError;
        if (other == null || this.Tag != other.Tag)
          return false;
        if (this is CalculationScheduleModule.CreationError.CycleDetected thisCycle)
          return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Drarotro.Activity[]>(comp, thisCycle.item, ((CalculationScheduleModule.CreationError.CycleDetected) other).item);
        return true;
      }

      /// <summary>
      /// Same test without a caller comparer; the arrays go through F# ER equality.
      /// </summary>
      public bool Equals(CalculationScheduleModule.CreationError obj)
      {
        if (obj == null || this.Tag != obj.Tag)
          return false;
        if (this is CalculationScheduleModule.CreationError.CycleDetected thisCycle)
          return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Drarotro.Activity[]>(thisCycle.item, ((CalculationScheduleModule.CreationError.CycleDetected) obj).item);
        return true;
      }

      public sealed override bool Equals(object obj)
      {
        CalculationScheduleModule.CreationError other = obj as CalculationScheduleModule.CreationError;
        if (other != null)
          return this.Equals(other);
        return false;
      }

      [Serializable]
      [DebuggerTypeProxy(typeof (CalculationScheduleModule.CreationError.NoDataDateDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class _NoDataDate : CalculationScheduleModule.CreationError
      {
        [DebuggerNonUserCode]
        internal _NoDataDate()
        {
        }
      }

      [Serializable]
      [DebuggerTypeProxy(typeof (CalculationScheduleModule.CreationError.CycleDetectedDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class CycleDetected : CalculationScheduleModule.CreationError
      {
        /// <summary>
        /// The activities reported by TopologicalOrder, in schedule id order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Drarotro.Activity[] item;

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public Drarotro.Activity[] Item
        {
          [DebuggerNonUserCode] get
          {
            return this.item;
          }
        }

        [DebuggerNonUserCode]
        internal CycleDetected(Drarotro.Activity[] item)
        {
          this.item = item;
        }
      }

      [Serializable]
      [DebuggerTypeProxy(typeof (CalculationScheduleModule.CreationError.ScheduleParsedWithoutFullCalendarDataModeDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class _ScheduleParsedWithoutFullCalendarDataMode : CalculationScheduleModule.CreationError
      {
        [DebuggerNonUserCode]
        internal _ScheduleParsedWithoutFullCalendarDataMode()
        {
        }
      }

      internal class NoDataDateDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal CalculationScheduleModule.CreationError._NoDataDate _obj;

        [DebuggerNonUserCode]
        public NoDataDateDebugView(CalculationScheduleModule.CreationError._NoDataDate obj)
        {
          this._obj = obj;
        }
      }

      internal class CycleDetectedDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal CalculationScheduleModule.CreationError.CycleDetected _obj;

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public Drarotro.Activity[] Item
        {
          [DebuggerNonUserCode] get
          {
            return this._obj.item;
          }
        }

        [DebuggerNonUserCode]
        public CycleDetectedDebugView(CalculationScheduleModule.CreationError.CycleDetected obj)
        {
          this._obj = obj;
        }
      }

      internal class ScheduleParsedWithoutFullCalendarDataModeDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal CalculationScheduleModule.CreationError._ScheduleParsedWithoutFullCalendarDataMode _obj;

        [DebuggerNonUserCode]
        public ScheduleParsedWithoutFullCalendarDataModeDebugView(CalculationScheduleModule.CreationError._ScheduleParsedWithoutFullCalendarDataMode obj)
        {
          this._obj = obj;
        }
      }
    }

    /// <summary>
    /// Carries a CreationError out of TopologicalOrder; create catches it and returns Data0 as the
    /// error.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Exception)]
    internal class CreationFailedExn : Exception, IStructuralEquatable
    {
      internal CalculationScheduleModule.CreationError Error;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      internal CalculationScheduleModule.CreationError Data0
      {
        get
        {
          return this.Error;
        }
      }

      internal CreationFailedExn(CalculationScheduleModule.CreationError data0)
        : this()
      {
        this.Error = data0;
      }

      internal CreationFailedExn()
      {
      }

      protected CreationFailedExn(SerializationInfo info, StreamingContext context)
        : base(info, context)
      {
      }

      /// <summary>
      /// The message is the exception printed with %+A, so it shows the carried error.
      /// </summary>
      public override string Message
      {
        get
        {
          return PrintFormatToString<FSharpFunc<CalculationScheduleModule.CreationFailedExn, string>>(new PrintfFormat<FSharpFunc<CalculationScheduleModule.CreationFailedExn, string>, Unit, string, string>("%+A")).Invoke(this);
        }
      }

      /// <summary>
      /// The hash depends only on Data0: with seed 0 the mix adds nothing, giving -1640531527 +
      /// Data0's hash.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        int hash = 0;
        return -1640531527 + (this.Data0.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      }

      public override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Equal only to another CreationFailedExn carrying an equal error. Any other object, and
      /// null, gives false.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        Exception exception = obj as Exception;
        if (exception != null)
          return exception is CalculationScheduleModule.CreationFailedExn other && this.Data0.Equals(other.Data0, comp);
        return false;
      }

      internal bool Equals(Exception obj)
      {
        if (obj != null)
          return obj is CalculationScheduleModule.CreationFailedExn other && this.Data0.Equals(other.Data0);
        return false;
      }

      public override bool Equals(object obj)
      {
        Exception exception = obj as Exception;
        if (exception != null)
          return this.Equals(exception);
        return false;
      }
    }

    /// <summary>
    /// A function value that drops the time of day and returns midnight of the same date.
    /// </summary>
    [Serializable]
    internal sealed class DateTruncator : FSharpFunc<DateTime, DateTime>
    {
      internal static readonly CalculationScheduleModule.DateTruncator Instance = new CalculationScheduleModule.DateTruncator();

      [DebuggerNonUserCode]
      internal DateTruncator()
      {
      }

      public override DateTime Invoke(DateTime dt)
      {
        return dt.Date;
      }
    }
  }
}
