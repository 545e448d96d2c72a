/*
 * The unified schedule: the activities, relationships, WBS and calendars of all the snapshots of
 * a dataset under one set of ids (activities by code, relationships by predecessor, successor and
 * type, WBS nodes by full code, calendars by their index in each snapshot), and Cancellable, the
 * result of a job that can be cancelled.
 */
using System.Collections.Generic;
using Drarotro.Scheduling;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Types
{
    /// <summary>A snapshot's calendar: its index in the snapshot (calendarId) and its place in the processed calendars.</summary>
    public sealed record UnifiedCalendarVersion(int id, int calendarId, int snapshotIndex, int processedCalendarId);

    /// <summary>The calendar of one index across the snapshots: its version in each (-1 where the snapshot has none).</summary>
    public sealed record UnifiedCalendar(int id, TypedIndexArray<int> versionIdsBySnapshot);

    /// <summary>
    /// The activities (codes, and the names each had, names indexed by name id) and their
    /// relationships: rels and predRels are the same array, ordered by successor, each rel at its
    /// id; succRels holds them ordered by predecessor; the handles give each activity's block.
    /// </summary>
    public sealed record UnifiedNetwork(
        TypedIndexArray<string> activityCodes,
        TypedIndexArray<string> names,
        TypedIndexArray<RelsHandle> predHandles,
        TypedIndexArray<UnifiedRel> predRels,
        TypedIndexArray<RelsHandle> succHandles,
        UnifiedRel[] succRels)
    {
        public TypedIndexArray<UnifiedRel> rels => predRels;
    }

    /// <summary>
    /// The network, the WBS nodes by id (with their names by name id), each activity's WBS node
    /// and unified calendar (from the last snapshot holding it), the calendars and their versions,
    /// and each snapshot's external predecessors (the activity they drive and the relationship).
    /// </summary>
    public sealed record UnifiedScheduleData(
        UnifiedNetwork network,
        TypedIndexArray<UnifiedWbsNode> wbsNodes,
        TypedIndexArray<string> wbsNodeNames,
        TypedIndexArray<int> activityWbsNodeIds,
        TypedIndexArray<int> activityCalendarIds,
        TypedIndexArray<UnifiedCalendar> calendars,
        TypedIndexArray<UnifiedCalendarVersion> calendarVersions,
        TypedIndexArray<(int activityId, ExternalRelationshipWithDrivingDate rel)[]> externalRelationshipsBySnapshot);

    /// <summary>The unified data and the processed calendars its versions point at.</summary>
    public sealed record UnifiedSchedule<TCalendar>(UnifiedScheduleData data, TypedIndexArray<TCalendar> processedCalendars);

    /// <summary>A job's result, or Canceled when its token was cancelled.</summary>
    public abstract class Cancellable<T>
    {
        public static Cancellable<T> Canceled { get; } = new _Canceled();

        public static Cancellable<T> NewComplete(T item) => new Complete(item);

        public bool IsCanceled => this is _Canceled;

        public sealed class Complete(T item) : Cancellable<T>
        {
            public T Item => item;
        }

        sealed class _Canceled : Cancellable<T>;
    }
}
