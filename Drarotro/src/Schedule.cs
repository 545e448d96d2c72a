/*
 * The Drarotro domain records: one project's schedule as read from an XER file (its project
 * info, activities, relationships, WBS nodes, external relationships and calendars). Ids are
 * positions in the schedule's arrays; durations and lags are in minutes.
 */
using System;
using Microsoft.FSharp.Core;
using UtilFs.Collections;

namespace Drarotro
{
    /// <summary>Values fixed by the engine: 1 and 2 are the milestones.</summary>
    public enum ActivityType
    {
        TaskDependent = 0,
        StartMilestone = 1,
        FinishMilestone = 2,
        ResourceDependent = 3,
        LevelOfEffort = 4,
        WbsSummary = 5,
    }

    public enum RelationshipType
    {
        FinishToStart = 0,
        StartToStart = 1,
        FinishToFinish = 2,
        StartToFinish = 3,
    }

    /// <summary>The project of a schedule; SourceFilePath is the XER file it was read from; CurrentFinish is the finish the file gives (scd_end_date).</summary>
    public sealed record ProjectInfo(int ProjectId, string ProjectName, FSharpValueOption<DateTime> DataDate, string SourceFilePath, FSharpValueOption<DateTime> CurrentFinish = default);

    public sealed record WbsNode(int Id, FSharpValueOption<int> ParentNodeId, string ShortCode, string Name);

    /// <summary>
    /// An activity; TaskId is its id in the source file. ActualStart/ActualFinish are ValueNone
    /// when the activity has no actual date; SuspendResume holds the suspend and resume dates;
    /// RemFinish is the remaining finish the file gives (reend_date).
    /// </summary>
    public sealed record Activity(
        int Id,
        int TaskId,
        string Code,
        string Name,
        ActivityType ActivityType,
        int CalendarId,
        int RemainingDuration,
        FSharpValueOption<DateTime> ActualStart,
        FSharpValueOption<DateTime> ActualFinish,
        ActivityConstraint ActivityConstraint,
        ValueTuple<FSharpValueOption<DateTime>, FSharpValueOption<DateTime>> SuspendResume,
        FSharpValueOption<int> WbsNodeId,
        FSharpValueOption<DateTime> RemFinish = default);

    public sealed record Relationship(int Id, int PredActId, int SuccActId, RelationshipType RelType, int Lag);

    /// <summary>
    /// A predecessor in another project (ExternalProjectId) of the activity SuccActId, with that
    /// activity's dates where the file holds them.
    /// </summary>
    public sealed record ExternalRelationship(
        int SuccActId,
        int ExternalProjectId,
        string externalActivityId,
        string externalActivityName,
        FSharpValueOption<DateTime> externalActivityRemStart,
        FSharpValueOption<DateTime> externalActivityRemFinish,
        FSharpValueOption<DateTime> externalActivityActualStart,
        FSharpValueOption<DateTime> externalActivityActualFinish,
        RelationshipType relType,
        int lag);

    /// <summary>
    /// A schedule. Calendars is ValueNone when the file was read without full calendar data.
    /// Predecessors and Successors list, per activity id, the relationships into and out of it;
    /// they are computed when the record is built, so a `with` that changes Activities' length
    /// or Relationships must build a new Schedule instead.
    /// </summary>
    public sealed record Schedule(
        ProjectInfo Project,
        TypedIndexArray<Activity> Activities,
        TypedIndexArray<Relationship> Relationships,
        TypedIndexArray<WbsNode> WbsNodes,
        ExternalRelationship[] ExternalRelationships,
        FSharpValueOption<TypedIndexArray<Drarotro.Scheduling.Calendars.ProcessedCalendar>> Calendars)
    {
        public TypedIndexArray<Relationship[]> Predecessors { get; } = GroupBy(Activities, Relationships, rel => rel.SuccActId);

        public TypedIndexArray<Relationship[]> Successors { get; } = GroupBy(Activities, Relationships, rel => rel.PredActId);

        private static TypedIndexArray<Relationship[]> GroupBy(TypedIndexArray<Activity> activities, TypedIndexArray<Relationship> relationships, Func<Relationship, int> key)
        {
            var lists = new System.Collections.Generic.List<Relationship>[activities.rawArrayUnsafe.Length];
            for (int i = 0; i < lists.Length; i++)
                lists[i] = new System.Collections.Generic.List<Relationship>();
            foreach (var rel in relationships.rawArrayUnsafe)
                lists[key(rel)].Add(rel);
            return new TypedIndexArray<Relationship[]>(Array.ConvertAll(lists, list => list.ToArray()));
        }
    }
}
