/*
 * Runs the forward pass of the retained-logic schedule over the activities in
 * schedule.topoSortedActivityIds, starting at activeActivityOffset. Each activity's logical dates
 * come from computeLogicalDatesSDARetainedLogic and are then adjusted for finish milestones, the
 * backward-impulse guard and constraints. The results are written to the remaining early start and
 * finish arrays of output. For a forward impulse, each predecessor link is also measured to find
 * which links currently drive the activity. The activity's shifting status is stored in
 * impulseData, where successors later in the loop read it, and the smallest distances to the next
 * status change or calendar jump are collected. The pass ends by setting the project finish and,
 * optionally, finalizing ALAP activities.
 */
namespace Drarotro.Scheduling
{
  using System;

  using RelType = Drarotro.RelationshipType;

  public static partial class Engine
  {
    //---------------------------------------------------------------------
    // FORWARD PASS SDA RETAINED LOGIC
    //---------------------------------------------------------------------


    public static void forwardPassSDARetainedLogic<T>(
      bool finalizeALAPs,
      ScheduleInputs<T> schedule,
      ScheduleCalculationBuffers buffers,
      ForwardPassOutput output,
      Impulse impulse,
      ImpulseData impulseData
    )
    {
      // The relationship word is read as follows: bit 31 is exists, bit 30 is ignored, bit 29 is
      // has-lag, bits 25-26 are the relationship type and bits 0-24 are the relationship id. A
      // link is used only when its top two bits, masked, equal Int32.MinValue, that is, exists set
      // and ignored clear.
      const int RelExistsIgnoredMask = unchecked((int) 0xC0000000); // exists and ignored flags
      const int RelHasLagFlag = 0x20000000;
      const int RelIdMask = 0x1FFFFFF;
      const int RelTypeShift = 25;

      var dataDate = schedule.dataDate;
      output.inputDataDate = dataDate; // set in forward pass for clarity that this is a ~purely~ forward pass output

      // These output arrays are indexed by activity id and written in place. Later iterations read
      // the entries of their predecessors, so the processing order matters.
      var remEarlyStarts = output.actRemEarlyStarts;
      var remEarlyFinishes = output.actRemEarlyFinishes;
      var statuses = output.actStatuses;
      var relDrivingDates = output.relDrivingDates;
      var logicalEarlyStarts = output.actLogicalEarlyStarts;
      // remLags is indexed by relationship id, like relDrivingDates.
      var remLags = schedule.remLags;
      var trueRemFinishesForP6BugActivities = output.trueRemFinishesForActivitiesAffectedByP6Bug;

      // Note that we cannot assume that the dict was just initialized here since
      // we're also using it for the possible impulse calculations (material changes)
      trueRemFinishesForP6BugActivities.Clear();

      // Maps the impulse mode to two flags. Any value other than None, Backward or Forward throws.
      var (backwardImpulse, forwardImpulse) =
        impulse == Impulse.None ? (false, false) :
        impulse == Impulse.Backward ? (true, false) :
        impulse == Impulse.Forward ? (false, true) :
        throw new Exception("impossible");

      // The pseudo-shifting ALAP list is cleared only for a forward impulse. It is passed to the
      // ALAP finalization together with the forwardImpulse flag.
      if (forwardImpulse) impulseData.pseudoShiftingALAPActsOutput.Clear();

      var minRemainingBeforeStall = impulseData.actMinRemainingBeforeStall;
      var actWasPushed = impulseData.actWasPushedOutput;
      var actIsBeingPushed = impulseData.actIsBeingPushedOutput;
      var actShiftingStatuses = impulseData.actIsShiftingOutput;
      var pseudoShiftingALAPActs = impulseData.pseudoShiftingALAPActsOutput;

      // These running minima are published to impulseData at the end of a forward-impulse pass.
      // Int32.MaxValue means nothing contributed.
      var minUntilNextPotentialIsShiftingChange_aux = Int32.MaxValue;
      var minUntilNextStartJump_aux = Int32.MaxValue;
      var minUntilNextFinishJump_aux = Int32.MaxValue;

      // Holds the latest finish over all processed activities. It stays 0 when no activity exists.
      var projFinish = 0;

      // impact on a finish through a relationship driven by the finish of the related activity
      int finishDrivenImpact(RelationshipInputs rel, int targetFinish)
      {
        // Remeasures a finish-driven (FS or FF) link against a new finish. It returns
        // Int32.MaxValue when the predecessor's StatusFlags bit 2 is clear. For an unfinished
        // predecessor it returns the working minutes from the driving date to targetFinish. For a
        // finished one it returns the real-time gap, corrected by the lag difference when a
        // remaining lag exists. A result of 0 means the link currently drives the date.
        var related = schedule.activities.rawArrayUnsafe[rel.relatedId];
        var relatedCal = schedule.calendars.rawArrayUnsafe[related.calendarId];
        var relId = rel.exists_ignored_hasLag_unused_isFinal_relType_id & RelIdMask;
        var drivingDate = relDrivingDates.rawArrayUnsafe[relId];

        if ((actShiftingStatuses.rawArrayUnsafe[rel.relatedId].StatusFlags & 2) == 0) return Int32.MaxValue;
        if (related.actualFinish == Int32.MaxValue)
          return relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, targetFinish);

        var remLag = remLags.rawArrayUnsafe[relId];
        // With a remaining lag, the driving date is moved back remLag working minutes and compared
        // with the predecessor's remaining early finish. For example, if stepping back lands on
        // 440 and the early finish is 440, the correction is 0 and only the working-minute gap
        // remains.
        return remLag != 0 ?
          relatedCal.ToRealTimeStart(relatedCal.ToWorkingTimeForPotentialNegative(drivingDate) - remLag) - remEarlyFinishes.rawArrayUnsafe[rel.relatedId] +
            relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, targetFinish) :
          targetFinish - drivingDate;
      }

      // impact on a finish through a relationship driven by the start of the related activity
      int startDrivenImpact(RelationshipInputs rel, int targetFinish)
      {
        // Counterpart for start-driven (SS or SF) links. A not-started predecessor counts only if
        // its StatusFlags bit 4 is set, and it is measured from the driving date. A started one
        // needs bit 1 and is measured from its logical early start.
        var related = schedule.activities.rawArrayUnsafe[rel.relatedId];
        var relatedCal = schedule.calendars.rawArrayUnsafe[related.calendarId];
        var relId = rel.exists_ignored_hasLag_unused_isFinal_relType_id & RelIdMask;
        var drivingDate = relDrivingDates.rawArrayUnsafe[relId];
        var relatedFlags = actShiftingStatuses.rawArrayUnsafe[rel.relatedId].StatusFlags;

        if (related.actualStart == Int32.MaxValue)
          return (relatedFlags & 4) != 0 ? relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, targetFinish) : Int32.MaxValue;
        if ((relatedFlags & 1) == 0) return Int32.MaxValue;

        var relatedStart = logicalEarlyStarts.rawArrayUnsafe[rel.relatedId];
        var remLag = remLags.rawArrayUnsafe[relId];
        return remLag != 0 ?
          relatedCal.ToRealTimeStart(relatedCal.ToWorkingTimeForPotentialNegative(drivingDate) - remLag) - relatedStart +
            relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, targetFinish) :
          targetFinish - relatedStart;
      }

      // The topological order ensures that each predecessor's flags, early start and early finish
      // are written before any activity that reads them. Positions before activeActivityOffset are
      // skipped.
      for (var i = schedule.activeActivityOffset; i <= schedule.topoSortedActivityIds.Length - 1; i++)
      {
        var actId = schedule.topoSortedActivityIds[i];
        var act = schedule.activities.rawArrayUnsafe[actId];

        // Non-existing activities are skipped entirely, so their output entries keep whatever they
        // held before.
        if ((act.exists_activityConstraint & Int32.MinValue) != 0) // activity is ignored if the exists flag is not set
        {
          var (logicalStart, logicalFinish) = computeLogicalDatesSDARetainedLogic(impulse, actShiftingStatuses, schedule, act, output);

          // The activity type is the low 3 bits of predsOffset_activityType. The constraint type
          // is the low 3 bits of exists_activityConstraint, whose bits 3-30 hold the constraint
          // date.
          var actType = (Drarotro.ActivityType) (act.predsOffset_activityType & 7);
          var constraintType = (ActivityConstraintType) (act.exists_activityConstraint & 7);
          var cal = schedule.calendars.rawArrayUnsafe[act.calendarId];
          var remDuration = act.remainingDuration;
          var backwardIsInEffect = false;

          // The backward-impulse guard applies only when this activity's StatusFlags has bit 2 or
          // bit 4 set.
          if (backwardImpulse)
            backwardIsInEffect = (actShiftingStatuses.rawArrayUnsafe[act.id].StatusFlags & 6) != 0;

          int actStart, actFinish;
          // A finish milestone takes a single date. A finished one keeps its actual finish, capped
          // at the data date and floored by the logical finish; for example, logical finish 900,
          // data date 1000 and actual 950 give 950. An open one starts no earlier than the data
          // date and is snapped by ShiftToNextStartOrFinish.
          if (actType == Drarotro.ActivityType.FinishMilestone)
          {
            var milestoneDate = act.actualFinish < Int32.MaxValue ?
              Math.Max(logicalFinish, Math.Min(dataDate, act.actualFinish)) :
              cal.ShiftToNextStartOrFinish(Math.Max(logicalFinish, dataDate));
            (actStart, actFinish) = (milestoneDate, milestoneDate);
          }
          else
            (actStart, actFinish) = ComputeLogicalDatesBackwardImpulseGuarded(dataDate, trueRemFinishesForP6BugActivities, act, logicalStart, logicalFinish, cal, remDuration, backwardIsInEffect, null);

          // Bit 4 of this word marks a constrained activity. A constraint overrides the logical
          // dates only for an unstarted activity or for a mandatory constraint.
          if ((act.hasSuspension_hasExternalEarlyStart_isConstrained & 4) != 0)
          {
            var hasMandatoryConstraint =
              constraintType == ActivityConstraintType.MandatoryStart ||
              constraintType == ActivityConstraintType.MandatoryFinish;

            if (act.actualStart == Int32.MaxValue || hasMandatoryConstraint)
            {
              int constrainedStart, constrainedFinish;
              if (constraintType == ActivityConstraintType.MandatoryStart)
              {
                // The constraint date is bits 3-30: the sign bit is masked off and the 3 type bits
                // are shifted out. The start is never before the data date, and the finish is
                // never before the start, even when remDuration is 0.
                var constraintDate = (act.exists_activityConstraint & Int32.MaxValue) >> 3;
                var workingStart = cal.ToWorkingTime(Math.Max(constraintDate, dataDate));
                // Under the backward guard, the working start is converted with the finish-side
                // conversion instead of the start-side one.
                constrainedStart = backwardIsInEffect ? cal.ToRealTimeFinish(workingStart) : cal.ToRealTimeStart(workingStart);
                constrainedFinish = Math.Max(constrainedStart, cal.ToRealTimeFinish(workingStart + remDuration));
              }
              else if (constraintType == ActivityConstraintType.MandatoryFinish)
                (constrainedStart, constrainedFinish) = new MandatoryFinishWindowThunk(dataDate, act, actType, cal, remDuration, backwardIsInEffect).Invoke(null);
              else
                (constrainedStart, constrainedFinish) = new ConstrainedRemDatesGeneralThunk(dataDate, act, actType, constraintType, cal, remDuration, actStart, actFinish, backwardIsInEffect).Invoke(null);

              // A mandatory constraint cuts early-start logic propagation through this activity. A
              // finished activity still reports its actual dates capped at the data date rather
              // than the constrained window.
              if (hasMandatoryConstraint)
              {
                logicalEarlyStarts.rawArrayUnsafe[act.id] = Int32.MinValue; // reset early start logic propagation

                if (act.actualFinish < Int32.MaxValue)
                {
                  actStart = Math.Min(dataDate, act.actualStart);
                  actFinish = Math.Min(dataDate, act.actualFinish);
                }
                else (actStart, actFinish) = (constrainedStart, constrainedFinish);
              }
              else (actStart, actFinish) = (constrainedStart, constrainedFinish);
            }
          }

          if (forwardImpulse)
          {
            // Only unfinished activities can be pushed. A started one can be pushed only when its
            // minRemainingBeforeStall is 0.
            var canBePushed =
              act.actualFinish != Int32.MaxValue ? false :
              act.actualStart != Int32.MaxValue ? minRemainingBeforeStall[act.id] == 0 :
              true;

            // Predecessor links are examined only when no mandatory start or finish constraint
            // exists. Otherwise every impact stays Int32.MaxValue, and only the data-date check
            // can make the activity shift.
            var retainedLogicApplies =
              (act.hasSuspension_hasExternalEarlyStart_isConstrained & 4) == 0 ||
              !(constraintType == ActivityConstraintType.MandatoryStart ||
                constraintType == ActivityConstraintType.MandatoryFinish);

            // True when the start sits exactly on the data date, where the activity counts as
            // pushed even with no driving link.
            var isAtDataDate = actStart == dataDate && canBePushed;

            // Each impact is the distance from a link's driving date to this activity's date. A
            // value of 0 means the link currently drives it, a positive value is the remaining
            // gap, and Int32.MaxValue means the link has no possible effect.
            var earliestPossibleMaterialImpactOfLogicStart = Int32.MaxValue;
            var earliestPossibleMaterialImpactOfForwardPassStart = Int32.MaxValue;
            var earliestPossibleMaterialImpactOfForwardPassFinish = Int32.MaxValue;

            var predRels = Drarotro.Helpers.getActivityPredecessorRelationships(schedule, act);

            if (retainedLogicApplies)
            {
              for (int j = 0; j < predRels.Length; j++)
              {
                var rel = predRels[j];
                if ((rel.exists_ignored_hasLag_unused_isFinal_relType_id & RelExistsIgnoredMask) != Int32.MinValue) continue; // must exist and not be ignored

                var relId = rel.exists_ignored_hasLag_unused_isFinal_relType_id & RelIdMask;
                var relType = (RelType) ((rel.exists_ignored_hasLag_unused_isFinal_relType_id >> RelTypeShift) & 3);
                var relatedFlags = actShiftingStatuses.rawArrayUnsafe[rel.relatedId].StatusFlags;
                var drivingDate = relDrivingDates.rawArrayUnsafe[relId];
                var related = schedule.activities.rawArrayUnsafe[rel.relatedId];
                var relatedCal = schedule.calendars.rawArrayUnsafe[related.calendarId];
                var remLag = remLags.rawArrayUnsafe[relId];

                // These defaults mean the link cannot affect this activity. Any branch that breaks
                // early keeps them.
                var (linkSatisfied, impact, logicalImpact) = (false, Int32.MaxValue, Int32.MaxValue);

                switch (relType)
                {
                  case RelType.FinishToStart:
                  {
                    // An FS link counts only when the predecessor's StatusFlags bit 2 is set. An
                    // unfinished predecessor gives a working-minute gap. A finished one with a
                    // remaining lag gives the lag difference plus that gap, and the link is
                    // satisfied only when the lag difference is 0. Otherwise the impact is a plain
                    // real-time gap; for example, driving date 1200 and actStart 1200 give impact
                    // 0. The logical impact is Int32.MaxValue when logicalStart is Int32.MinValue.
                    if ((relatedFlags & 2) == 0) break;

                    if (related.actualFinish == Int32.MaxValue)
                      (linkSatisfied, impact, logicalImpact) = (true,
                        relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, actStart),
                        logicalStart == Int32.MinValue ? Int32.MaxValue : relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, logicalStart));
                    else if (remLag != 0)
                    {
                      var lagDiff = relatedCal.ToRealTimeStart(relatedCal.ToWorkingTimeForPotentialNegative(drivingDate) - remLag) - remEarlyFinishes.rawArrayUnsafe[rel.relatedId];
                      (linkSatisfied, impact, logicalImpact) = (lagDiff == 0,
                        lagDiff + relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, actStart),
                        logicalStart == Int32.MinValue ? Int32.MaxValue : lagDiff + relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, logicalStart));
                    }
                    else
                      (linkSatisfied, impact, logicalImpact) = (true,
                        actStart - drivingDate,
                        logicalStart == Int32.MinValue ? Int32.MaxValue : logicalStart - drivingDate);
                    break;
                  }
                  case RelType.StartToStart:
                  {
                    // With ignoreRetainedLogicForStartToStart set, SS links from started
                    // predecessors are dropped. Otherwise a started predecessor needs StatusFlags
                    // bit 1 and is measured from its logical early start. An unstarted one needs
                    // bit 4 and is measured from the driving date.
                    if (schedule.ignoreRetainedLogicForStartToStart && related.actualStart < Int32.MaxValue) break;

                    if (related.actualStart < Int32.MaxValue)
                    {
                      if ((relatedFlags & 1) == 0) break;

                      var relatedStart = logicalEarlyStarts.rawArrayUnsafe[rel.relatedId];
                      if (remLag != 0)
                      {
                        var lagDiff = relatedCal.ToRealTimeStart(relatedCal.ToWorkingTimeForPotentialNegative(drivingDate) - remLag) - relatedStart;
                        (linkSatisfied, impact, logicalImpact) = (lagDiff == 0,
                          lagDiff + relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, actStart),
                          logicalStart == Int32.MinValue ? Int32.MaxValue : lagDiff + relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, logicalStart));
                      }
                      else
                        (linkSatisfied, impact, logicalImpact) = (true,
                          actStart - relatedStart,
                          logicalStart == Int32.MinValue ? Int32.MaxValue : logicalStart - relatedStart);
                    }
                    else if ((relatedFlags & 4) != 0)
                      (linkSatisfied, impact, logicalImpact) = (true,
                        relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, actStart),
                        logicalStart == Int32.MinValue ? Int32.MaxValue : relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, logicalStart));
                    break;
                  }
                  case RelType.FinishToFinish:
                  {
                    // Finish-side links measure against the true remaining finish recorded for
                    // this activity in the dictionary, if one exists, instead of actFinish. They
                    // never produce a logical-start impact.
                    var targetFinish = trueRemFinishesForP6BugActivities.TryGetValue(act.id, out var trueFinish) ? trueFinish : actFinish;

                    if ((relatedFlags & 2) == 0) break;

                    if (related.actualFinish == Int32.MaxValue)
                      (linkSatisfied, impact, logicalImpact) = (true,
                        relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, targetFinish), Int32.MaxValue);
                    else if (remLag != 0)
                    {
                      var lagDiff = relatedCal.ToRealTimeStart(relatedCal.ToWorkingTimeForPotentialNegative(drivingDate) - remLag) - remEarlyFinishes.rawArrayUnsafe[rel.relatedId];
                      (linkSatisfied, impact, logicalImpact) = (lagDiff == 0,
                        lagDiff + relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, targetFinish), Int32.MaxValue);
                    }
                    else
                      (linkSatisfied, impact, logicalImpact) = (true, targetFinish - drivingDate, Int32.MaxValue);
                    break;
                  }
                  default: // start to finish
                  {
                    // Uses the same finish target as FF, combined with the predecessor-start rules
                    // of SS.
                    var targetFinish = trueRemFinishesForP6BugActivities.TryGetValue(act.id, out var trueFinish) ? trueFinish : actFinish;

                    if (related.actualStart < Int32.MaxValue)
                    {
                      if ((relatedFlags & 1) == 0) break;

                      var relatedStart = logicalEarlyStarts.rawArrayUnsafe[rel.relatedId];
                      if (remLag != 0)
                      {
                        var lagDiff = relatedCal.ToRealTimeStart(relatedCal.ToWorkingTimeForPotentialNegative(drivingDate) - remLag) - relatedStart;
                        (linkSatisfied, impact, logicalImpact) = (lagDiff == 0,
                          lagDiff + relatedCal.GetWorkingMinutesBetween(drivingDate, targetFinish), Int32.MaxValue);
                      }
                      else
                        (linkSatisfied, impact, logicalImpact) = (true, targetFinish - relatedStart, Int32.MaxValue);
                    }
                    else if ((relatedFlags & 4) != 0)
                      (linkSatisfied, impact, logicalImpact) = (true,
                        relatedCal.GetWorkingMinutesBetweenForPotentialNegativeStart(drivingDate, targetFinish), Int32.MaxValue);
                    break;
                  }
                }

                // For a satisfied link that carries a lag, this records the distance from the
                // driving date to the predecessor calendar's next nonworking period. A positive
                // lag feeds the finish-jump minimum, and a negative lag feeds the start-jump
                // minimum.
                if ((rel.exists_ignored_hasLag_unused_isFinal_relType_id & RelHasLagFlag) != 0 && linkSatisfied)
                {
                  if (remLag > 0)
                    minUntilNextFinishJump_aux = Math.Min(minUntilNextFinishJump_aux, relatedCal.GetRealTimeDistanceToNextNonworkingPeriod(drivingDate));
                  else if (remLag < 0)
                    minUntilNextStartJump_aux = Math.Min(minUntilNextStartJump_aux, relatedCal.GetRealTimeDistanceToNextNonworkingPeriodForPotentialNegative(drivingDate));
                }

                // FS and SS impacts bound the start, while FF and SF impacts bound the finish.
                if (relType == RelType.FinishToStart || relType == RelType.StartToStart)
                {
                  earliestPossibleMaterialImpactOfForwardPassStart = Math.Min(earliestPossibleMaterialImpactOfForwardPassStart, impact);
                  earliestPossibleMaterialImpactOfLogicStart = Math.Min(earliestPossibleMaterialImpactOfLogicStart, logicalImpact);
                }
                else
                  earliestPossibleMaterialImpactOfForwardPassFinish = Math.Min(earliestPossibleMaterialImpactOfForwardPassFinish, impact);
              }
            }

            // The activity counts as pushed if any link drives it now, or if its dates are later
            // than the values still held in the output arrays. Those values are only overwritten
            // for this activity further down.
            var hasShiftingChange =
              earliestPossibleMaterialImpactOfForwardPassStart == 0 ||
              earliestPossibleMaterialImpactOfForwardPassFinish == 0 ||
              actStart > remEarlyStarts.rawArrayUnsafe[act.id] ||
              actFinish > remEarlyFinishes.rawArrayUnsafe[act.id];

            var (pushedStart, pushedFinish) = (actStart, actFinish);
            // A pushed unfinished activity has its finish snapped through working time back to a
            // start-side real time. A finish milestone moves both of its dates together.
            if (act.actualFinish == Int32.MaxValue &&
              (earliestPossibleMaterialImpactOfForwardPassStart == 0 || earliestPossibleMaterialImpactOfForwardPassFinish == 0 || isAtDataDate))
            {
              var snappedFinish = cal.ToRealTimeStart(cal.ToWorkingTimeUnsafe(actFinish));
              (pushedStart, pushedFinish) = actType == Drarotro.ActivityType.FinishMilestone ?
                (snappedFinish, snappedFinish) : (actStart, snappedFinish);
            }

            // When snapping moved the finish, finish impacts are recomputed against the new
            // finish, and isAtDataDate is rechecked against the pushed start. For a finish
            // milestone, every link type bears on its single date, so all links feed the finish
            // impact and the start impact is reset.
            if (actFinish != pushedFinish)
            {
              isAtDataDate = pushedStart == dataDate && canBePushed;
              earliestPossibleMaterialImpactOfForwardPassFinish = Int32.MaxValue;

              if (actType == Drarotro.ActivityType.FinishMilestone)
              {
                earliestPossibleMaterialImpactOfForwardPassStart = Int32.MaxValue;

                if (retainedLogicApplies)
                  for (int j = 0; j < predRels.Length; j++)
                  {
                    var rel = predRels[j];
                    if ((rel.exists_ignored_hasLag_unused_isFinal_relType_id & RelExistsIgnoredMask) != Int32.MinValue) continue;

                    var relType = (RelType) ((rel.exists_ignored_hasLag_unused_isFinal_relType_id >> RelTypeShift) & 3);
                    var candidate = relType == RelType.FinishToStart || relType == RelType.FinishToFinish ?
                      finishDrivenImpact(rel, pushedFinish) :
                      startDrivenImpact(rel, pushedFinish);

                    earliestPossibleMaterialImpactOfForwardPassFinish = Math.Min(earliestPossibleMaterialImpactOfForwardPassFinish, candidate);
                  }
              }
              else if (retainedLogicApplies)
                for (int j = 0; j < predRels.Length; j++)
                {
                  var rel = predRels[j];
                  if ((rel.exists_ignored_hasLag_unused_isFinal_relType_id & RelExistsIgnoredMask) != Int32.MinValue) continue;

                  var relType = (RelType) ((rel.exists_ignored_hasLag_unused_isFinal_relType_id >> RelTypeShift) & 3);
                  if (relType == RelType.FinishToFinish)
                    earliestPossibleMaterialImpactOfForwardPassFinish = Math.Min(earliestPossibleMaterialImpactOfForwardPassFinish, finishDrivenImpact(rel, pushedFinish));
                  else if (relType == RelType.StartToFinish)
                    earliestPossibleMaterialImpactOfForwardPassFinish = Math.Min(earliestPossibleMaterialImpactOfForwardPassFinish, startDrivenImpact(rel, pushedFinish));
                }
            }

            // The overall impact is the nearer of the start and finish impacts. A value of 0 means
            // the activity is being pushed now.
            var earliestPossibleMaterialImpact =
              Math.Min(earliestPossibleMaterialImpactOfForwardPassStart, earliestPossibleMaterialImpactOfForwardPassFinish);

            var mayShift = earliestPossibleMaterialImpact == 0 || isAtDataDate;

            bool startShifts, finishShifts;
            // A finished non-milestone activity tracks its start and finish separately. Its finish
            // shifts when a finish link drives it, or when the start shifts and both dates
            // coincide. Every other activity shifts both dates or neither.
            if (act.actualFinish < Int32.MaxValue &&
              actType != Drarotro.ActivityType.StartMilestone &&
              actType != Drarotro.ActivityType.FinishMilestone)
            {
              startShifts = earliestPossibleMaterialImpactOfForwardPassStart == 0;
              finishShifts = earliestPossibleMaterialImpactOfForwardPassFinish == 0 || (startShifts && pushedStart == pushedFinish);
            }
            else (startShifts, finishShifts) = (mayShift, mayShift);

            // Logical-start shifting depends only on FS and SS logical impacts, which are not
            // recomputed after the push.
            var logicalStartShifts = earliestPossibleMaterialImpactOfLogicStart == 0;

            // actShiftingStatuses is what later iterations read as StatusFlags when this activity
            // is their predecessor.
            actWasPushed.rawArrayUnsafe[act.id] = hasShiftingChange;
            actShiftingStatuses.rawArrayUnsafe[act.id] = new ActShiftingStatus(startShifts, finishShifts, logicalStartShifts);
            actIsBeingPushed.rawArrayUnsafe[act.id] = earliestPossibleMaterialImpact == 0;

            // Zero impacts are already in effect, so only positive ones count as the next
            // potential change. For example, impacts 0 and 120 contribute 120.
            minUntilNextPotentialIsShiftingChange_aux = Math.Min(minUntilNextPotentialIsShiftingChange_aux, Math.Min(
              earliestPossibleMaterialImpact == 0 ? Int32.MaxValue : earliestPossibleMaterialImpact,
              earliestPossibleMaterialImpactOfLogicStart == 0 ? Int32.MaxValue : earliestPossibleMaterialImpactOfLogicStart));

            // A started activity whose logical start shifts may also change status at the next
            // nonworking period after that start. A distance of 0 is ignored.
            if (logicalStartShifts && act.actualStart < Int32.MaxValue)
            {
              var nextJump = cal.GetRealTimeDistanceToNextNonworkingPeriod(logicalStart);
              if (nextJump > 0)
                minUntilNextPotentialIsShiftingChange_aux = Math.Min(minUntilNextPotentialIsShiftingChange_aux, nextJump);
            }

            // Shifting unfinished activities record how far their pushed dates are from the next
            // nonworking period. The start is recorded for every type except finish milestones,
            // and the finish for every type except start milestones.
            if (mayShift && act.actualFinish == Int32.MaxValue)
            {
              if (actType != Drarotro.ActivityType.FinishMilestone)
                minUntilNextStartJump_aux = Math.Min(minUntilNextStartJump_aux, cal.GetRealTimeDistanceToNextNonworkingPeriod(pushedStart));

              if (actType != Drarotro.ActivityType.StartMilestone)
                minUntilNextFinishJump_aux = Math.Min(minUntilNextFinishJump_aux, cal.GetRealTimeDistanceToNextNonworkingPeriod(pushedFinish));
            }

            (actStart, actFinish) = (pushedStart, pushedFinish);
          }

          // These dates, pushed or not, become the remaining early dates that successors read.
          remEarlyStarts.rawArrayUnsafe[act.id] = actStart;
          remEarlyFinishes.rawArrayUnsafe[act.id] = actFinish;

          // A completed activity extends the project finish by its actual finish, which, unlike
          // its reported dates, is not capped at the data date.
          if (act.actualFinish < Int32.MaxValue)
          {
            statuses.rawArrayUnsafe[act.id] = ActivityStatus.Completed;
            projFinish = Math.Max(projFinish, act.actualFinish);
          }
          else
          {
            statuses.rawArrayUnsafe[act.id] = act.actualStart < Int32.MaxValue ? ActivityStatus.InProgress : ActivityStatus.NotStarted;
            projFinish = Math.Max(projFinish, actFinish);
          }
        }
      }

      output.projectFinish = projFinish;

      // Without ALAP finalization, the post-ALAP finish equals the plain project finish.
      if (finalizeALAPs)
        doALAPFinalizationSDARetainedLogic(schedule, forwardImpulse, pseudoShiftingALAPActs, buffers, output);
      else output.postALAPProjectFinish = output.projectFinish;

      // The minima are published only for a forward impulse, and they stay Int32.MaxValue when
      // nothing contributed.
      if (forwardImpulse)
      {
        impulseData.minUntilNextPotentialIsShiftingChange = minUntilNextPotentialIsShiftingChange_aux;

        impulseData.minUntilNextStartJump = minUntilNextStartJump_aux;
        impulseData.minUntilNextFinishJump = minUntilNextFinishJump_aux;
      }
    }
  }
}
