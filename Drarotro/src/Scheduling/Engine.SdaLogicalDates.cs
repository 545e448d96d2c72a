/*
 * Computes, one activity at a time, the logical early start and finish that its predecessor
 * relationships imply during a scheduling pass, in two modes: progress override and retained
 * logic. It also resets an activity's backward-pass outputs and turns logical dates into
 * calendar-aligned start and finish dates. Both logical-date methods walk the activity's
 * consecutive predecessor records and write each relationship's driving date and active flag into
 * the forward-pass output. They keep the latest date per start or finish side, fold in external
 * early start and resume dates, and store the chosen start in actLogicalEarlyStarts. The
 * retained-logic method reads each predecessor's logical early start, retained-ancestor flags and
 * remaining early dates from that same output, so predecessors must be computed before their
 * successors.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using System;
using System.Runtime.CompilerServices;
using UtilFs;
using UtilFs.Collections;
using Drarotro;
using static Drarotro.Helpers;
using static Drarotro.Scheduling.Calendars;

namespace Drarotro.Scheduling;

public static partial class Engine
{
  /// <summary>
  /// Progress-override mode. A predecessor with actual dates drives from those actuals, capped at
  /// the data date, or from its remaining early dates using the full lag. The activity's
  /// retained-ancestor flags are cleared. Returns (logical start, logical finish); either stays
  /// int.MinValue when nothing drives it.
  /// </summary>
  internal static (int, int) computeLogicalDatesSDAProgressOverride<T>(Engine.Impulse impulse, TypedIndexArray<Engine.ActShiftingStatus> actShiftingStatuses, ScheduleInputs<T> schedule, ActivityInputs activity, ForwardPassOutput output)
  {
    // Never changed below, so this method always stores all-clear flags for the activity at the
    // end.
    ActivityRetainedAncestorFlags retainedAncestorFlags = default;
    // Both sides start at int.MinValue and only grow by max, so an activity with no applicable
    // predecessor keeps int.MinValue.
    int logicalStart = int.MinValue;
    int logicalFinish = int.MinValue;
    int inputDataDate = output.inputDataDate;
    TypedIndexArray<int> relDrivingDates = output.relDrivingDates;
    TypedIndexArray<ActivityRetainedAncestorFlags> actRetainedAncestorFlags = output.actRetainedAncestorFlags;
    TypedIndexArray<bool> relDrivingIsActive = output.relDrivingDateIsActive;
    // The upper bits of predsOffset_activityType hold the index of the first predecessor record,
    // and a negative offset skips the loop. The low three bits hold the activity type used at the
    // end.
    bool hasMore = (activity.predsOffset_activityType >> 3) >= 0;
    int index = (activity.predsOffset_activityType >> 3);
    while (hasMore)
    {
      RelationshipInputs relationship = schedule.predecessorRelationships.rawArrayUnsafe[index];
      // The low 25 bits of the packed word are the relationship id, which indexes lags, remLags
      // and the per-relationship outputs.
      int relId = (relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 33554431);
      // A relationship is processed only when the highest bit is set and the next bit is clear.
      // Any other pattern sets its driving date to int.MinValue and marks it inactive, so it never
      // raises the logical dates.
      if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & -1073741824) != int.MinValue)
      {
        relDrivingDates.rawArrayUnsafe[relId] = int.MinValue;
        relDrivingIsActive.rawArrayUnsafe[relId] = false;
      }
      else
      {
        int relatedId = relationship.relatedId;
        // Bits 25 and 26 give the relationship type. FinishToStart and FinishToFinish read the
        // predecessor's finish; the other types read its start.
        RelationshipType relationshipType = (RelationshipType) (relationship.exists_ignored_hasLag_unused_isFinal_relType_id >> 25 & 3);
        ActivityInputs pred = schedule.activities.rawArrayUnsafe[relatedId];
        // Bit 29 marks a lag. Without it the predecessor date is used as is and no calendar is
        // looked up.
        bool hasLag = (relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 536870912) != 0;
        int drivingDate;
        bool isActive;
        if (relationshipType == RelationshipType.FinishToStart || relationshipType == RelationshipType.FinishToFinish)
        {
          // The predecessor's remaining early finish, read from the same pass output, so the
          // predecessor must already be filled in.
          int predFinish = output.actRemEarlyFinishes.rawArrayUnsafe[relatedId];
          if (hasLag)
          {
            int lag = schedule.lags.rawArrayUnsafe[relId];
            Calendars.ProcessedCalendar calendar = schedule.calendars.rawArrayUnsafe[pred.calendarId];
            // The lag is counted on the predecessor's calendar. When bit 1 or 2 of the
            // predecessor's StatusFlags is set, the finish-endpoint or start-endpoint variant is
            // chosen by pass direction; otherwise plain applyLag is used.
            if (impulse == Engine.Impulse.Backward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 6) != 0)
              drivingDate = applyLagWithFinishEndpoint(predFinish, lag, calendar);
            else if (impulse == Engine.Impulse.Forward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 6) != 0)
              drivingDate = applyLagWithStartEndpoint(predFinish, lag, calendar);
            else
              drivingDate = applyLag(predFinish, lag, calendar);
            // Active while the predecessor has no actual finish (int.MaxValue) or the lagged date
            // lies after the data date. With data date 100 and lagged date 100, a finished
            // predecessor gives an inactive link.
            isActive = pred.actualFinish >= int.MaxValue || drivingDate > inputDataDate;
          }
          else
          {
            drivingDate = predFinish;
            // Without a lag, a finished predecessor never keeps the link active.
            isActive = pred.actualFinish >= int.MaxValue;
          }
        }
        else if (pred.actualStart < int.MaxValue)
        {
          // Start-based links from a predecessor with an actual start use that actual, capped at
          // the data date: actual start 120 with data date 100 gives 100.
          int actualStart = pred.actualStart;
          int start = inputDataDate < actualStart ? inputDataDate : actualStart;
          if (hasLag)
          {
            int lag = schedule.lags.rawArrayUnsafe[relId];
            Calendars.ProcessedCalendar calendar = schedule.calendars.rawArrayUnsafe[pred.calendarId];
            // Here plain applyLag is used whatever the predecessor's shifting status.
            drivingDate = applyLag(start, lag, calendar);
            isActive = drivingDate > inputDataDate;
          }
          else
          {
            drivingDate = start;
            // Without a lag, such a link is never active.
            isActive = false;
          }
        }
        else
        {
          // The predecessor has not started, so its remaining early start drives the link and the
          // link is always active.
          int predStart = output.actRemEarlyStarts.rawArrayUnsafe[relatedId];
          if (hasLag)
          {
            int lag = schedule.lags.rawArrayUnsafe[relId];
            Calendars.ProcessedCalendar calendar = schedule.calendars.rawArrayUnsafe[pred.calendarId];
            if (impulse == Engine.Impulse.Backward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 6) != 0)
              drivingDate = applyLagWithFinishEndpoint(predStart, lag, calendar);
            else if (impulse == Engine.Impulse.Forward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 6) != 0)
              drivingDate = applyLagWithStartEndpoint(predStart, lag, calendar);
            else
              drivingDate = applyLag(predStart, lag, calendar);
          }
          else
            drivingDate = predStart;
          isActive = true;
        }
        // Stored per relationship id before the max, so each predecessor's contribution is kept
        // even when it does not drive.
        relDrivingDates.rawArrayUnsafe[relId] = drivingDate;
        relDrivingIsActive.rawArrayUnsafe[relId] = isActive;
        switch (relationshipType)
        {
          // FinishToStart and StartToStart constrain the activity's start, the other types its
          // finish. Each side keeps the latest driving date.
          case RelationshipType.FinishToStart:
          case RelationshipType.StartToStart:
            logicalStart = logicalStart < drivingDate ? drivingDate : logicalStart;
            break;
          default:
            logicalFinish = logicalFinish < drivingDate ? drivingDate : logicalFinish;
            break;
        }
      }
      index = index + 1;
      // Bit 27 marks the activity's last predecessor record, so the walk stops after processing
      // it. Records are read in order from the offset.
      hasMore = (relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 134217728) == 0;
    }
    // Bit 1 of the activity flags adds the external early start as one more lower bound on the
    // logical start.
    if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 2) != 0)
    {
      ExternalEarlyStartDate externalEarlyStartDate = schedule.activityExternalEarlyStarts[activity.id];
      int date = externalEarlyStartDate.Date;
      logicalStart = logicalStart < date ? date : logicalStart;
    }
    // Bit 0 adds the resume date (Item2 of the suspend/resume pair) as another lower bound on the
    // start.
    if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 1) != 0)
    {
      ValueTuple<int, int> suspendResume = schedule.activitySuspendResumeDates[activity.id];
      int resumeDate = suspendResume.Item2;
      logicalStart = logicalStart < resumeDate ? resumeDate : logicalStart;
    }
    actRetainedAncestorFlags.rawArrayUnsafe[activity.id] = retainedAncestorFlags;
    ValueTuple<int, int> result;
    // The low three bits select the result shape. Type 1 merges both sides into the start and
    // returns int.MinValue as the finish; type 2 merges them into the finish; any other type keeps
    // them separate. For type 1 with start 50 and finish 70, the result is (70, int.MinValue).
    switch ((activity.predsOffset_activityType & 7) - 1)
    {
      case 0:
        result = new ValueTuple<int, int>(logicalStart < logicalFinish ? logicalFinish : logicalStart, int.MinValue);
        break;
      case 1:
        result = new ValueTuple<int, int>(int.MinValue, logicalStart < logicalFinish ? logicalFinish : logicalStart);
        break;
      default:
        result = new ValueTuple<int, int>(logicalStart, logicalFinish);
        break;
    }
    // Only the start half is stored, so a type 2 activity stores int.MinValue.
    // computeLogicalDatesSDARetainedLogic reads this value for in-progress predecessors.
    output.actLogicalEarlyStarts.rawArrayUnsafe[activity.id] = result.Item1;
    return result;
  }

  /// <summary>
  /// Retained-logic mode. Remaining work of a predecessor drives through remaining lags from
  /// remaining dates. For a progressed predecessor, the later of the actual-based and
  /// remaining-based dates is used. The method also records whether any active link reaches the
  /// start or finish side and stores this as retained-ancestor flags for successors to read.
  /// </summary>
  internal static (int, int) computeLogicalDatesSDARetainedLogic<T>(Engine.Impulse impulse, TypedIndexArray<Engine.ActShiftingStatus> actShiftingStatuses, ScheduleInputs<T> schedule, ActivityInputs activity, ForwardPassOutput output)
  {
    int logicalStart = int.MinValue;
    int logicalFinish = int.MinValue;
    // Set when any start-side link is active, or when an external early start or resume date lies
    // after the data date. Combined into the stored flags at the end.
    bool hasRetainedStartPred = false;
    bool hasRetainedFinishPred = false;
    int inputDataDate = output.inputDataDate;
    // remLags supply lags for remaining work; schedule.lags is used wherever the lag runs from an
    // actual date.
    TypedIndexArray<int> remLags = schedule.remLags;
    TypedIndexArray<int> relDrivingDates = output.relDrivingDates;
    TypedIndexArray<ActivityRetainedAncestorFlags> actRetainedAncestorFlags = output.actRetainedAncestorFlags;
    TypedIndexArray<bool> relDrivingIsActive = output.relDrivingDateIsActive;
    TypedIndexArray<int> actLogicalEarlyStarts = output.actLogicalEarlyStarts;
    bool hasMore = (activity.predsOffset_activityType >> 3) >= 0;
    int index = (activity.predsOffset_activityType >> 3);
    while (hasMore)
    {
      RelationshipInputs relationship = schedule.predecessorRelationships.rawArrayUnsafe[index];
      int relId = (relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 33554431);
      if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & -1073741824) != int.MinValue)
      {
        relDrivingDates.rawArrayUnsafe[relId] = int.MinValue;
        relDrivingIsActive.rawArrayUnsafe[relId] = false;
      }
      else
      {
        int relatedId = relationship.relatedId;
        RelationshipType relationshipType = (RelationshipType) (relationship.exists_ignored_hasLag_unused_isFinal_relType_id >> 25 & 3);
        ActivityInputs pred = schedule.activities.rawArrayUnsafe[relatedId];
        bool hasLag = (relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 536870912) != 0;
        int drivingDate;
        bool isActive;
        if (relationshipType == RelationshipType.FinishToStart || relationshipType == RelationshipType.FinishToFinish)
        {
          int predFinish = output.actRemEarlyFinishes.rawArrayUnsafe[relatedId];
          if (hasLag)
          {
            Calendars.ProcessedCalendar calendar = schedule.calendars.rawArrayUnsafe[pred.calendarId];
            int remLag = remLags.rawArrayUnsafe[relId];
            // The predecessor has not finished. The remaining lag runs from its remaining early
            // finish, with the shifting rule on bit 1 of StatusFlags, and the link is always
            // active.
            if (pred.actualFinish >= int.MaxValue)
            {
              if (impulse == Engine.Impulse.Backward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 2) != 0)
                drivingDate = applyLagWithFinishEndpoint(predFinish, remLag, calendar);
              else if (impulse == Engine.Impulse.Forward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 2) != 0)
                drivingDate = applyLagWithStartEndpoint(predFinish, remLag, calendar);
              else
                drivingDate = applyLag(predFinish, remLag, calendar);
              isActive = true;
            }
            else
            {
              int shifted;
              // For a finished predecessor, the endpoint variants apply only when the date comes
              // back unchanged from working time one unit later mapped as a finish minus one.
              // Otherwise plain applyLag is used.
              if (impulse == Engine.Impulse.Backward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 2) != 0 && calendar.ToRealTimeFinish(calendar.ToWorkingTime(predFinish) + 1) - 1 == predFinish)
                shifted = applyLagWithFinishEndpoint(predFinish, remLag, calendar);
              else if (impulse == Engine.Impulse.Forward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 2) != 0 && calendar.ToRealTimeFinish(calendar.ToWorkingTime(predFinish) + 1) - 1 == predFinish)
                shifted = applyLagWithStartEndpoint(predFinish, remLag, calendar);
              else
                shifted = applyLag(predFinish, remLag, calendar);
              // If this activity is not finished, the full lag is also applied from the
              // predecessor's actual finish (capped at the data date), and the later date wins. A
              // lagged actual of 105 and a shifted date of 103 give 105.
              if (activity.actualFinish >= int.MaxValue)
              {
                int actualFinish = pred.actualFinish;
                int finish = inputDataDate < actualFinish ? inputDataDate : actualFinish;
                int lagged = applyLag(finish, schedule.lags.rawArrayUnsafe[relId], calendar);
                drivingDate = lagged < shifted ? shifted : lagged;
              }
              else
                drivingDate = shifted;
              // The link stays active when the date lies past the data date or the predecessor
              // carries retained finish-side ancestry, so retained logic passes down a chain of
              // finished activities.
              isActive = drivingDate > inputDataDate || actRetainedAncestorFlags.rawArrayUnsafe[relatedId].HasRetainedFinishPred;
            }
          }
          else
          {
            drivingDate = predFinish;
            // Without a lag, a finished predecessor stays active only through its inherited
            // finish-side ancestry.
            isActive = pred.actualFinish >= int.MaxValue || actRetainedAncestorFlags.rawArrayUnsafe[relatedId].HasRetainedFinishPred;
          }
        }
        else if (relationshipType == RelationshipType.StartToStart && schedule.ignoreRetainedLogicForStartToStart && pred.actualStart < int.MaxValue)
        {
          // With ignoreRetainedLogicForStartToStart set, a StartToStart link from a started
          // predecessor is handled as in progress override: capped actual start, full lag, and
          // inactive without a lag.
          int actualStart = pred.actualStart;
          int start = inputDataDate < actualStart ? inputDataDate : actualStart;
          if (hasLag)
          {
            Calendars.ProcessedCalendar calendar = schedule.calendars.rawArrayUnsafe[pred.calendarId];
            int lag = schedule.lags.rawArrayUnsafe[relId];
            drivingDate = applyLag(start, lag, calendar);
            isActive = drivingDate > inputDataDate;
          }
          else
          {
            drivingDate = start;
            isActive = false;
          }
        }
        else
        {
          int predStart = output.actRemEarlyStarts.rawArrayUnsafe[relatedId];
          // In progress means an actual start but no actual finish.
          bool predInProgress = pred.actualStart < int.MaxValue && pred.actualFinish >= int.MaxValue;
          if (hasLag)
          {
            int remLag = remLags.rawArrayUnsafe[relId];
            Calendars.ProcessedCalendar calendar = schedule.calendars.rawArrayUnsafe[pred.calendarId];
            if (predInProgress)
            {
              // The predecessor's stored logical early start is int.MinValue when it had none. In
              // that case the shifted candidate is int.MinValue and the actual-based date wins.
              int predLogicalStart = actLogicalEarlyStarts.rawArrayUnsafe[relatedId];
              int actualStart = pred.actualStart;
              int start = inputDataDate < actualStart ? inputDataDate : actualStart;
              int lagged = applyLag(start, schedule.lags.rawArrayUnsafe[relId], calendar);
              int shifted;
              if (predLogicalStart == int.MinValue)
                shifted = int.MinValue;
              else if (impulse == Engine.Impulse.Backward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 1) != 0 && calendar.ToRealTimeFinish(calendar.ToWorkingTime(predLogicalStart) + 1) - 1 == predLogicalStart)
                shifted = applyLagWithFinishEndpoint(predLogicalStart, remLag, calendar);
              else if (impulse == Engine.Impulse.Forward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 1) != 0 && calendar.ToRealTimeFinish(calendar.ToWorkingTime(predLogicalStart) + 1) - 1 == predLogicalStart)
                shifted = applyLagWithStartEndpoint(predLogicalStart, remLag, calendar);
              else
                shifted = applyLag(predLogicalStart, remLag, calendar);
              drivingDate = lagged < shifted ? shifted : lagged;
              // Active past the data date or through the predecessor's inherited start-side
              // ancestry.
              isActive = drivingDate > inputDataDate || actRetainedAncestorFlags.rawArrayUnsafe[relatedId].HasRetainedStartPred;
            }
            else if (pred.actualStart >= int.MaxValue)
            {
              // The predecessor has not started. The remaining lag runs from its remaining early
              // start, with the shifting rule on bit 2 of StatusFlags, and the link is always
              // active.
              if (impulse == Engine.Impulse.Backward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 4) != 0)
                drivingDate = applyLagWithFinishEndpoint(predStart, remLag, calendar);
              else if (impulse == Engine.Impulse.Forward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 4) != 0)
                drivingDate = applyLagWithStartEndpoint(predStart, remLag, calendar);
              else
                drivingDate = applyLag(predStart, remLag, calendar);
              isActive = true;
            }
            else
            {
              // The predecessor has both started and finished. The same round-trip rule as on the
              // finish side applies, keyed on bit 2.
              int shifted;
              if (impulse == Engine.Impulse.Backward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 4) != 0 && calendar.ToRealTimeFinish(calendar.ToWorkingTime(predStart) + 1) - 1 == predStart)
                shifted = applyLagWithFinishEndpoint(predStart, remLag, calendar);
              else if (impulse == Engine.Impulse.Forward && (actShiftingStatuses.rawArrayUnsafe[relatedId].StatusFlags & 4) != 0 && calendar.ToRealTimeFinish(calendar.ToWorkingTime(predStart) + 1) - 1 == predStart)
                shifted = applyLagWithStartEndpoint(predStart, remLag, calendar);
              else
                shifted = applyLag(predStart, remLag, calendar);
              // If this activity is unfinished, this is combined with the date lagged from the
              // capped actual start, and the later date is kept.
              if (activity.actualFinish >= int.MaxValue)
              {
                int actualStart = pred.actualStart;
                int start = inputDataDate < actualStart ? inputDataDate : actualStart;
                int lagged = applyLag(start, schedule.lags.rawArrayUnsafe[relId], calendar);
                drivingDate = lagged < shifted ? shifted : lagged;
              }
              else
                drivingDate = shifted;
              isActive = drivingDate > inputDataDate || actRetainedAncestorFlags.rawArrayUnsafe[relatedId].HasRetainedStartPred;
            }
          }
          else if (predInProgress)
          {
            // In-progress predecessor without a lag: the later of its capped actual start and its
            // logical early start. Active only through inherited start-side ancestry.
            int actualStart = pred.actualStart;
            int start = inputDataDate < actualStart ? inputDataDate : actualStart;
            int predLogicalStart = actLogicalEarlyStarts.rawArrayUnsafe[relatedId];
            drivingDate = start < predLogicalStart ? predLogicalStart : start;
            isActive = actRetainedAncestorFlags.rawArrayUnsafe[relatedId].HasRetainedStartPred;
          }
          else
          {
            // A predecessor that is either not started or already finished, with no lag, drives
            // from its remaining early start. The link is active if the predecessor has not
            // started or through inherited ancestry.
            drivingDate = predStart;
            isActive = pred.actualStart >= int.MaxValue || actRetainedAncestorFlags.rawArrayUnsafe[relatedId].HasRetainedStartPred;
          }
        }
        relDrivingDates.rawArrayUnsafe[relId] = drivingDate;
        relDrivingIsActive.rawArrayUnsafe[relId] = isActive;
        switch (relationshipType)
        {
          case RelationshipType.FinishToStart:
          case RelationshipType.StartToStart:
            logicalStart = logicalStart < drivingDate ? drivingDate : logicalStart;
            // An active link also marks the side it reaches as retained.
            hasRetainedStartPred = hasRetainedStartPred || isActive;
            break;
          default:
            logicalFinish = logicalFinish < drivingDate ? drivingDate : logicalFinish;
            hasRetainedFinishPred = hasRetainedFinishPred || isActive;
            break;
        }
      }
      index = index + 1;
      hasMore = (relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 134217728) == 0;
    }
    if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 2) != 0)
    {
      ExternalEarlyStartDate externalEarlyStartDate = schedule.activityExternalEarlyStarts[activity.id];
      int date = externalEarlyStartDate.Date;
      logicalStart = logicalStart < date ? date : logicalStart;
      // An external early start after the data date marks the start side as retained.
      hasRetainedStartPred = hasRetainedStartPred || date > inputDataDate;
    }
    if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 1) != 0)
    {
      ValueTuple<int, int> suspendResume = schedule.activitySuspendResumeDates[activity.id];
      int resumeDate = suspendResume.Item2;
      logicalStart = logicalStart < resumeDate ? resumeDate : logicalStart;
      hasRetainedStartPred = hasRetainedStartPred || resumeDate > inputDataDate;
    }
    // The stored byte is 2 when the start side is retained, plus 1 when either side is. Start-only
    // gives 3, finish-only gives 1, and neither gives 0.
    bool anyRetainedPred = hasRetainedStartPred || hasRetainedFinishPred;
    byte startBits = hasRetainedStartPred ? (byte) 2 : (byte) 0;
    byte finishBits = anyRetainedPred ? (byte) 1 : (byte) 0;
    actRetainedAncestorFlags.rawArrayUnsafe[activity.id] = new ActivityRetainedAncestorFlags((byte) (startBits | finishBits));
    ValueTuple<int, int> result;
    // Same result shaping by activity type as in progress override.
    switch ((activity.predsOffset_activityType & 7) - 1)
    {
      case 0:
        result = new ValueTuple<int, int>(logicalStart < logicalFinish ? logicalFinish : logicalStart, int.MinValue);
        break;
      case 1:
        result = new ValueTuple<int, int>(int.MinValue, logicalStart < logicalFinish ? logicalFinish : logicalStart);
        break;
      default:
        result = new ValueTuple<int, int>(logicalStart, logicalFinish);
        break;
    }
    // Stored so that successors computed later can read it as predLogicalStart.
    output.actLogicalEarlyStarts.rawArrayUnsafe[activity.id] = result.Item1;
    return result;
  }

  /// <summary>
  /// Resets one activity's backward-pass outputs to int.MaxValue, InstantWithStability.MaxValue or
  /// false. It also resets the total float and driving flag of each successor relationship, indexed
  /// by the low 25 bits of each record.
  /// </summary>
  internal static void backwardPassClearActivityOutput<T>(ScheduleInputs<T> schedule, ActivityInputs activity, BackwardPassOutput output)
  {
    int id = activity.id;
    output.actStartTotalFloats.rawArrayUnsafe[id] = int.MaxValue;
    output.actFinishTotalFloats.rawArrayUnsafe[id] = int.MaxValue;
    output.actRemLateStarts.rawArrayUnsafe[id] = InstantWithStability.MaxValue;
    output.actRemLateFinishes.rawArrayUnsafe[id] = InstantWithStability.MaxValue;
    output.actLogicalLateStarts.rawArrayUnsafe[id] = InstantWithStability.MaxValue;
    output.actTotalFloatDrivenByProjectFinish.rawArrayUnsafe[id] = false;
    output.actStartWeakCriticalityCutoff.rawArrayUnsafe[id] = int.MaxValue;
    output.actStartIsWeaklyCritical.rawArrayUnsafe[id] = false;
    output.actFinishIsWeaklyCritical.rawArrayUnsafe[id] = false;
    // Only the relationship ids of the successor records are used here.
    Span<RelationshipInputs> successors = getActivitySuccessorRelationships<T>(schedule, activity);
    for (int index = 0; index < successors.Length; index = index + 1)
    {
      RelationshipInputs relationship = successors[index];
      int relId = (relationship.exists_ignored_hasLag_unused_isFinal_relType_id & 33554431);
      output.relTotalFloat.rawArrayUnsafe[relId] = int.MaxValue;
      output.relIsDriving.rawArrayUnsafe[relId] = false;
    }
  }

  /// <summary>
  /// Aligns the logical start and finish to the calendar using the remaining duration. It builds an
  /// early and a late candidate for each end and returns the lesser of each pair.
  /// </summary>
  internal static (InstantWithStability, InstantWithStability) ComputeCalendarAdjustedDates(ActivityInputs activity, InstantWithStability logicalStart, InstantWithStability logicalFinish, Calendars.ProcessedCalendar calendar, Unit unitVar)
  {
    int startInstant = logicalStart.Instant;
    int startWorking = calendar.ToWorkingTime(startInstant);
    int finishInstant = logicalFinish.Instant;
    int finishWorking = calendar.ToWorkingTime(finishInstant);
    InstantWithStability earlyStart;
    // The early start keeps the logical instant, and stays stable, only if the logical start is
    // stable and comes back unchanged when mapped to working time and back as a start. Otherwise
    // it moves to the finish form of the same working time and is unstable.
    if (logicalStart.IsStable && calendar.ToRealTimeStartUnsafe(startWorking) == startInstant)
      earlyStart = InstantWithStability.CreateNoMaxValue(startInstant, true);
    else
      earlyStart = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(startWorking), false);
    InstantWithStability earlyFinish;
    // The early finish counts remainingDuration working units from the logical start's working
    // time. It is mapped as a start when the early start is stable and as a finish otherwise.
    if (earlyStart.IsStable)
      earlyFinish = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeStart(startWorking + activity.remainingDuration), true);
    else
      earlyFinish = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinish(startWorking + activity.remainingDuration), false);
    InstantWithStability lateFinish;
    // A stable logical finish keeps its instant if it maps back unchanged as a start, and
    // otherwise takes the finish form. Both results are stable.
    if (logicalFinish.IsStable)
    {
      if (calendar.ToRealTimeStartUnsafe(finishWorking) == finishInstant)
        lateFinish = InstantWithStability.CreateNoMaxValue(finishInstant, true);
      else
        lateFinish = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(finishWorking), true);
    }
    else
    {
      // An unstable logical finish is compared with its stable calendar finish form, and the
      // lesser is kept by F# generic comparison of InstantWithStability.
      InstantWithStability calendarFinish = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinishUnsafe(finishWorking), true);
      lateFinish = LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<InstantWithStability>(logicalFinish, calendarFinish) ? logicalFinish : calendarFinish;
    }
    InstantWithStability lateStart;
    // The late start counts remainingDuration working units back from the logical finish's working
    // time.
    if (lateFinish.IsStable)
      lateStart = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeStart(finishWorking - activity.remainingDuration), true);
    else
      lateStart = InstantWithStability.CreateNoMaxValue(calendar.ToRealTimeFinish(finishWorking - activity.remainingDuration), false);
    // Each returned date is the earlier of its early and late candidates, so start and finish can
    // come from different sides.
    InstantWithStability start = LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<InstantWithStability>(earlyStart, lateStart) ? earlyStart : lateStart;
    InstantWithStability finish = LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<InstantWithStability>(earlyFinish, lateFinish) ? earlyFinish : lateFinish;
    return new ValueTuple<InstantWithStability, InstantWithStability>(start, finish);
  }
}
