using System;
using System.Linq;
using UtilFs;
using UtilFs.Collections;

using Drarotro;
using static Drarotro.Scheduling.Calendars;

/// Functions for computing logical dates in imported and simulated schedules.
namespace Drarotro.Scheduling
{
    public static partial class Engine
    {
        /// <summary>
        /// Compute the "remaining lag" of a predecessor relationship, given the status of
        /// the predecessor and successor activities at the data date.  When not applicable
        /// (such as for a missing relationship or a relationship with zero lag), returns zero.
        /// 
        /// For relationships driven by the predecessor's finish (FS, FF) the predecessor's actual
        /// finish is used; for relationships driven by the predecessor's start (SS, SF) its actual start.
        /// If that actual date exists and the successor is finished, the remaining lag is zero.
        /// If that actual date is on or before the data date, the remaining lag is the lag minus the
        /// working minutes (in the predecessor calendar) between the actual date and the data date,
        /// and never less than zero.  Otherwise the full lag remains.
        /// </summary>
        public static int computeRemainingLag(
            int dataDate, RelationshipType relType, bool relExists,
            int lag, ProcessedCalendar predCalendar, int predActualStart, int predActualFinish, bool succIsFinished)
        {
            if (lag == 0 || !relExists)
            {
                return 0;
            }

            bool predIsStarted = predActualStart < Int32.MaxValue;
            bool predIsFinished = predActualFinish < Int32.MaxValue;

            switch (relType)
            {
                case RelationshipType.FinishToStart:
                case RelationshipType.FinishToFinish: {
                    if (predIsFinished && succIsFinished)
                    {
                        return 0;
                    }
                    if (predActualFinish <= dataDate)
                    {
                        // See similar code below in `computeLogicalDatesP6ProgressOverride`
                        int remLag = lag - predCalendar.GetWorkingMinutesBetween(predActualFinish, dataDate); 
                        return remLag > 0 ? remLag : 0;
                    }
                    else
                    {
                        return lag;
                    }
                }
                case RelationshipType.StartToStart:
                case RelationshipType.StartToFinish: {
                    if (predIsStarted && succIsFinished)
                    {
                        return 0;
                    }
                    if (predActualStart <= dataDate)
                    {
                        // See similar code below in `computeLogicalDatesP6ProgressOverride`
                        int remLag = lag - predCalendar.GetWorkingMinutesBetween(predActualStart, dataDate);
                        return remLag > 0 ? remLag : 0;
                    }
                    else
                    {
                        return lag;
                    }
                }
                default:
                    throw new Exception("impossible");
            }
        }

        /// <summary>
        /// Compute the remaining lag value for a predecessor relationship,
        /// or zero if the relationship does not exist, is ignored, or has no lag.
        /// See remarks for 'computeRemainingLag'.
        /// </summary>
        public static int computeRemainingLagWithInputs<T>(ScheduleInputs<T> schedule,
            ActivityInputs activity, RelationshipInputs predRelationship)
        {
            if ((predRelationship.exists_ignored_hasLag_unused_isFinal_relType_id & (-(1 << 30)))
                != Int32.MinValue
                || (predRelationship.exists_ignored_hasLag_unused_isFinal_relType_id & (1 << 29)) == 0)
            {
                return 0;
            }

            return ComputeRemainingLagForRelationship(schedule, activity, predRelationship);

            static int ComputeRemainingLagForRelationship(
            ScheduleInputs<T> schedule, ActivityInputs activity, RelationshipInputs predRelationship)
            {
                var predActivity = schedule.activities[predRelationship.relatedId];
                var lag = schedule.lags[predRelationship.Id];
                var predCalendar = schedule.calendars[predActivity.calendarId];

                var relType = predRelationship.RelType;
                if (relType == RelationshipType.FinishToStart)
                {
                    if (activity.actualFinish < Int32.MaxValue && predActivity.actualFinish < Int32.MaxValue)
                    {
                        return 0;
                    }
                    else if (predActivity.actualFinish < Int32.MaxValue && predActivity.actualFinish <= schedule.dataDate)
                    {
                        // See similar code below in `computeLogicalDatesP6ProgressOverride`
                        int remLag = lag - predCalendar.GetWorkingMinutesBetween(
                            predActivity.actualFinish, schedule.dataDate);
                        return remLag > 0 ? remLag : 0;
                    }
                    else
                    {
                        return lag;
                    }
                }
                else if (relType == RelationshipType.StartToStart)
                {
                    if (activity.actualFinish < Int32.MaxValue && predActivity.actualStart < Int32.MaxValue)
                    {
                        return 0;
                    }
                    else if (predActivity.actualStart < Int32.MaxValue && predActivity.actualStart <= schedule.dataDate)
                    {
                        // See similar code below in `computeLogicalDatesP6ProgressOverride`
                        int remLag = lag - predCalendar.GetWorkingMinutesBetween(
                            predActivity.actualStart, schedule.dataDate);
                        return remLag > 0 ? remLag : 0;
                    }
                    else
                    {
                        return lag;
                    }
                }
                else
                {
                    return computeRemainingLag(schedule.dataDate, relType,
                        true, lag, predCalendar, predActivity.actualStart,
                        predActivity.actualFinish, activity.actualFinish < Int32.MaxValue);
                }
            }
        }


        internal static (int, int) coerceAndStoreLogicalDates(
            ForwardPassOutput output, ActivityInputs activity, int logicalStart, int logicalFinish)
        {
            int minEarlyStart;
            // NOTE: We don't actually store the logical early finishes.
            switch ((activity.predsOffset_activityType & 7) - 1)
            {
                // StartMilestone
                case 0:
                {
                    minEarlyStart = logicalStart < logicalFinish ? logicalFinish : logicalStart ;
                    logicalFinish = Int32.MinValue;
                    break;
                }
                // FinishMilestone
                case 1:
                {
                    minEarlyStart = Int32.MinValue;
                    logicalFinish = logicalStart < logicalFinish ? logicalFinish : logicalStart;
                    break;
                }
                default:
                {
                    minEarlyStart = logicalStart;
                    break;
                }
            }

            output.actLogicalEarlyStarts.rawArrayUnsafe[activity.id] = minEarlyStart;

            return (minEarlyStart, logicalFinish);
        }



        /// <summary>
        /// Compute the logical early start and finish of an activity from its incoming relationships,
        /// in the "progress override" mode.
        /// 
        /// Each active relationship is scored with a driving date: the predecessor's remaining early
        /// finish (FS, FF) or its start (SS, SF; the actual start, capped at the data date, when started),
        /// moved by the lag when the relationship has one.  The driving date, whether it is actively
        /// scheduled, and the remaining lag are stored per relationship.
        /// Relationships into the successor's start (FS, SS) give the logical early start via max,
        /// those into its finish (FF, SF) the logical early finish.
        /// External early start dates and resume dates also push the logical early start.
        /// </summary>
        /// <param name="schedule">Reference to a scheduling object with the immutable schedule input from Drarotro.</param>
        /// <param name="activity">Reference to the specific activity currently scheduled.</param>
        /// <param name="output">A mutable object used in the scheduling process to store computed output values.</param>
        internal static (int, int) computeLogicalDatesP6ProgressOverride<T>(
            ScheduleInputs<T> schedule, ActivityInputs activity, ForwardPassOutput output)
        {
            var retainedFlags = default(ActivityRetainedAncestorFlags);

            // Collect the maximum driving early-start and early-finish dates from among all incoming relationships.
            int drivingEarlyStart = Int32.MinValue, drivingEarlyFinish = Int32.MinValue;
            int dataDate = output.inputDataDate;
            var relRemainingLag = schedule.remLags;
            var relDrivingDates = output.relDrivingDates;
            var relDrivingDateIsActive = output.relDrivingDateIsActive;
            int i = activity.predsOffset_activityType >> 3;
            bool hasMorePreds = i >= 0;
            while (hasMorePreds)
            {
                var relationship = schedule.predecessorRelationships[i];
                i++;
                hasMorePreds = (relationship.exists_ignored_hasLag_unused_isFinal_relType_id & (1 << 27)) == 0;
                int iRel = relationship.Id;
                if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & (-(1 << 30))) != Int32.MinValue)
                {
                    relDrivingDates.rawArrayUnsafe[iRel] = Int32.MinValue; // only for debugging
                    relDrivingDateIsActive.rawArrayUnsafe[iRel] = false;
                    relRemainingLag.rawArrayUnsafe[iRel] = 0;
                    continue; // skip relationships marked as "ignored"
                }

                var predIndex = relationship.relatedId;
                var relType = relationship.RelType;
                var pred = schedule.activities[predIndex];

                int relDrivingDate;
                bool relDrivingDateActivelyScheduled;
                int relRemLag;
                switch (relType)
                {
                    case RelationshipType.FinishToStart:
                    case RelationshipType.FinishToFinish:
                        {
                            var predRemEarlyFinish = output.actRemEarlyFinishes.rawArrayUnsafe[predIndex];
                            if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & (1 << 29)) != 0)
                            {
                                var predCalendar = schedule.calendars[pred.calendarId];
                                var lag = schedule.lags[iRel];
                                var lagEarlyFinish = applyLag(predRemEarlyFinish, lag, predCalendar);

                                var lagRemLag = pred.actualFinish < Int32.MaxValue && activity.actualFinish < Int32.MaxValue
                                    ? 0
                                    : (pred.actualFinish <= dataDate
                                        ? Math.Max(0, lag - predCalendar.GetWorkingMinutesBetween(pred.actualFinish, dataDate))
                                        : lag);
                                relDrivingDate = lagEarlyFinish;
                                relDrivingDateActivelyScheduled = pred.actualFinish >= Int32.MaxValue || lagEarlyFinish > dataDate;
                                relRemLag = lagRemLag;
                            }
                            else
                            {
                                relRemLag = 0;
                                relDrivingDate = predRemEarlyFinish;
                                relDrivingDateActivelyScheduled = pred.actualFinish >= Int32.MaxValue;
                            }
                            break;
                        }
                    case RelationshipType.StartToStart:
                    case RelationshipType.StartToFinish:
                    default:
                        {
                            int predRemEarlyStart;
                            if (pred.actualStart < Int32.MaxValue)
                            {
                                var actualStart = pred.actualStart;
                                predRemEarlyStart = Math.Min(dataDate, actualStart);
                            }
                            else
                            {
                                predRemEarlyStart = output.actRemEarlyStarts.rawArrayUnsafe[predIndex];
                            }
                            if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & (1 << 29)) != 0)
                            {
                                var predCalendar = schedule.calendars[pred.calendarId];
                                var lag = schedule.lags[iRel];
                                var lagEarlyStart = applyLag(predRemEarlyStart, lag, predCalendar);

                                var lagRemLag = activity.actualFinish < Int32.MaxValue && pred.actualStart < Int32.MaxValue
                                    ? 0
                                    : (pred.actualStart <= dataDate
                                        ? Math.Max(0, lag - predCalendar.GetWorkingMinutesBetween(pred.actualStart, dataDate))
                                        : lag);
                                relDrivingDate = lagEarlyStart;
                                relDrivingDateActivelyScheduled = pred.actualStart >= Int32.MaxValue || lagEarlyStart > dataDate;
                                relRemLag = lagRemLag;
                            }
                            else if (pred.actualStart < Int32.MaxValue)
                            {
                                relRemLag = 0;
                                relDrivingDate = predRemEarlyStart;
                                relDrivingDateActivelyScheduled = false;
                            }
                            else
                            {
                                relRemLag = 0;
                                relDrivingDate = predRemEarlyStart;
                                relDrivingDateActivelyScheduled = true;
                            }
                            break;
                        }
                }

                relDrivingDates.rawArrayUnsafe[iRel] = relDrivingDate;
                relDrivingDateIsActive.rawArrayUnsafe[iRel] = relDrivingDateActivelyScheduled;
                relRemainingLag.rawArrayUnsafe[iRel] = relRemLag;

                if (relType == RelationshipType.FinishToStart || relType == RelationshipType.StartToStart)
                {
                    drivingEarlyStart = Math.Max(drivingEarlyStart, relDrivingDate);
                }
                else
                {
                    drivingEarlyFinish = Math.Max(drivingEarlyFinish, relDrivingDate);
                }
            }

            // An external early start date acts like a driving predecessor of the start.
            if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 2) != 0)
            {
                var externalES = schedule.activityExternalEarlyStarts[activity.id];
                var externalESDate = externalES.Date;
                drivingEarlyStart = Math.Max(drivingEarlyStart, externalESDate);
            }

            // Each #SuspendDate or #ResumeDate value acts like a causal/contributing predecessor.
            if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 1) != 0)
            {
                var suspendResumeDates = schedule.activitySuspendResumeDates[activity.id];
                var suspendResumeDate = suspendResumeDates.Item2;
                drivingEarlyStart = Math.Max(drivingEarlyStart, suspendResumeDate);
            }

            output.actRetainedAncestorFlags.rawArrayUnsafe[activity.id] = retainedFlags;
            return coerceAndStoreLogicalDates(output, activity, drivingEarlyStart, drivingEarlyFinish);
        }

        /// <summary>
        /// Compute the logical early start and finish of an activity in the "retained logic" mode.
        /// See remarks for `computeLogicalDatesP6ProgressOverride`.
        /// Here the remaining lag is applied from the data date onward, and a relationship whose
        /// predecessor is already completed counts as actively scheduled if the predecessor itself
        /// has retained logic.
        /// </summary>
        internal static (int, int) computeLogicalDatesP6RetainedLogic<T>(
            ScheduleInputs<T> schedule, ActivityInputs activity, ForwardPassOutput output)
        {
            // Collect the maximum driving early-start and early-finish dates from among all incoming relationships.
            int drivingEarlyStart = Int32.MinValue, drivingEarlyFinish = Int32.MinValue;
            bool drivingEarlyStartActivelyScheduled = false;
            bool drivingEarlyFinishActivelyScheduled = false;
            int dataDate = output.inputDataDate;
            var relRemainingLag = schedule.remLags;
            var relDrivingDates = output.relDrivingDates;
            var retainedFlagsArray = output.actRetainedAncestorFlags;
            var relDrivingDateIsActive = output.relDrivingDateIsActive;
            int i = activity.predsOffset_activityType >> 3;
            bool hasMorePreds = i >= 0;
            while (hasMorePreds)
            {
                var relationship = schedule.predecessorRelationships[i];
                i++;
                hasMorePreds = (relationship.exists_ignored_hasLag_unused_isFinal_relType_id & (1 << 27)) == 0;
                int iRel = relationship.Id;
                if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & (-(1 << 30))) != Int32.MinValue)
                {
                    relDrivingDates.rawArrayUnsafe[iRel] = Int32.MinValue; // only for debugging
                    relDrivingDateIsActive.rawArrayUnsafe[iRel] = false;
                    relRemainingLag.rawArrayUnsafe[iRel] = 0;
                    continue; // skip relationships marked as "ignored"
                }

                var predIndex = relationship.relatedId;
                var relType = relationship.RelType;
                var pred = schedule.activities[predIndex];

                int relDrivingDate;
                bool relDrivingDateActivelyScheduled;
                int relRemLag;
                if (relType == RelationshipType.FinishToStart || relType == RelationshipType.FinishToFinish)
                {
                    // N.B. Differs from `computeLogicalDatesP6ProgressOverride`
                    var predRemEarlyFinish = output.actRemEarlyFinishes.rawArrayUnsafe[predIndex];
                    if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & (1 << 29)) != 0)
                    {
                        // Apply the remaining lag from the data date onward.
                        var predCalendar = schedule.calendars[pred.calendarId];
                        var lag = schedule.lags[iRel];

                        var lagRemLag = pred.actualFinish < Int32.MaxValue && activity.actualFinish < Int32.MaxValue
                            ? 0
                            : (pred.actualFinish <= dataDate
                                ? Math.Max(0, lag - predCalendar.GetWorkingMinutesBetween(pred.actualFinish, dataDate))
                                : lag);
                        relDrivingDate = lagRemLag == 0 ? predRemEarlyFinish : applyLag(Math.Max(dataDate, predRemEarlyFinish), lagRemLag, predCalendar);
                        relDrivingDateActivelyScheduled = pred.actualFinish >= Int32.MaxValue || relDrivingDate > dataDate
                            || retainedFlagsArray.rawArrayUnsafe[predIndex].HasRetainedFinishPred;
                        relRemLag = lagRemLag;
                    }
                    else
                    {
                        relRemLag = 0;
                        relDrivingDate = predRemEarlyFinish;
                        relDrivingDateActivelyScheduled = pred.actualFinish >= Int32.MaxValue
                            || retainedFlagsArray.rawArrayUnsafe[predIndex].HasRetainedFinishPred;
                    }
                }
                else if (relType == RelationshipType.StartToStart
                    && schedule.ignoreRetainedLogicForStartToStart && pred.actualStart < Int32.MaxValue)
                {
                    // A started predecessor of a start-to-start relationship drives from its actual start.
                    if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & (1 << 29)) != 0)
                    {
                        var predCalendar = schedule.calendars[pred.calendarId];
                        var lag = schedule.lags[iRel];
                        var predActStart = pred.actualStart;
                        var lagEarlyStart = applyLag(Math.Min(dataDate, predActStart), lag, predCalendar);
                        // See similar code to 'remLag' above.
                        var lagRemLag = activity.actualFinish < Int32.MaxValue && pred.actualStart < Int32.MaxValue
                            ? 0
                            : (pred.actualStart <= dataDate
                                ? Math.Max(0, lag - predCalendar.GetWorkingMinutesBetween(pred.actualStart, dataDate))
                                : lag);

                        relDrivingDate = lagEarlyStart;
                        relDrivingDateActivelyScheduled = lagEarlyStart > dataDate;
                        relRemLag = lagRemLag;
                    }
                    else
                    {
                        var predActStart = pred.actualStart;
                        var lagEarlyStart = Math.Min(dataDate, predActStart);

                        relRemLag = 0;
                        relDrivingDate = lagEarlyStart;
                        relDrivingDateActivelyScheduled = false;
                    }
                }
                else
                {
                    var predRemEarlyStart = output.actRemEarlyStarts.rawArrayUnsafe[predIndex];
                    if ((relationship.exists_ignored_hasLag_unused_isFinal_relType_id & (1 << 29)) != 0)
                    {
                        // Apply the remaining lag from the data date onward.
                        var predCalendar = schedule.calendars[pred.calendarId];
                        var lag = schedule.lags[iRel];

                        var lagRemLag = activity.actualFinish < Int32.MaxValue && pred.actualStart < Int32.MaxValue
                            ? 0
                            : (pred.actualStart <= dataDate
                                ? Math.Max(0, lag - predCalendar.GetWorkingMinutesBetween(pred.actualStart, dataDate))
                                : lag);
                        relDrivingDate = lagRemLag == 0 ? predRemEarlyStart : applyLag(Math.Max(dataDate, predRemEarlyStart), lagRemLag, predCalendar);
                        relDrivingDateActivelyScheduled = pred.actualFinish >= Int32.MaxValue || relDrivingDate > dataDate
                            || retainedFlagsArray.rawArrayUnsafe[predIndex].HasRetainedStartPred;
                        relRemLag = lagRemLag;
                    }
                    else
                    {
                        relRemLag = 0;
                        relDrivingDate = predRemEarlyStart;
                        relDrivingDateActivelyScheduled = pred.actualFinish >= Int32.MaxValue
                            || retainedFlagsArray.rawArrayUnsafe[predIndex].HasRetainedStartPred;
                    }
                }

                relDrivingDates.rawArrayUnsafe[iRel] = relDrivingDate;
                relDrivingDateIsActive.rawArrayUnsafe[iRel] = relDrivingDateActivelyScheduled;
                relRemainingLag.rawArrayUnsafe[iRel] = relRemLag;

                if (relType == RelationshipType.FinishToStart || relType == RelationshipType.StartToStart)
                {
                    drivingEarlyStart = Math.Max(drivingEarlyStart, relDrivingDate);
                    drivingEarlyStartActivelyScheduled |= relDrivingDateActivelyScheduled;
                }
                else
                {
                    drivingEarlyFinish = Math.Max(drivingEarlyFinish, relDrivingDate);
                    drivingEarlyFinishActivelyScheduled |= relDrivingDateActivelyScheduled;
                }
            }

            // An external early start date acts like a driving predecessor of the start.
            if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 2) != 0)
            {
                var externalES = schedule.activityExternalEarlyStarts[activity.id];
                var externalESDate = externalES.Date;
                drivingEarlyStart = Math.Max(drivingEarlyStart, externalESDate);
                drivingEarlyStartActivelyScheduled |= externalESDate > dataDate;
            }

            // Each #SuspendDate or #ResumeDate value acts like a causal/contributing predecessor.
            if ((activity.hasSuspension_hasExternalEarlyStart_isConstrained & 1) != 0)
            {
                var suspendResumeDates = schedule.activitySuspendResumeDates[activity.id];
                var suspendResumeDate = suspendResumeDates.Item2;
                drivingEarlyStart = Math.Max(drivingEarlyStart, suspendResumeDate);
                drivingEarlyStartActivelyScheduled |= suspendResumeDate > dataDate;
            }

            // N.B. Here, we store 'retained logic' in the production environment.
            bool anyActivelyScheduled = drivingEarlyStartActivelyScheduled || drivingEarlyFinishActivelyScheduled;
            retainedFlagsArray.rawArrayUnsafe[activity.id] =
                new ActivityRetainedAncestorFlags(
                    (byte)((drivingEarlyStartActivelyScheduled ? 2 : 0) | (anyActivelyScheduled ? 1 : 0)));
            return coerceAndStoreLogicalDates(output, activity, drivingEarlyStart, drivingEarlyFinish);
        }
    }
}
