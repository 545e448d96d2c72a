/*
 * Reads the projects of an XER file into Drarotro schedules, one Schedule per PROJECT row in file
 * order: PROJECT -> ProjectInfo, CALENDAR -> ProcessedCalendar (from clndr_data), PROJWBS ->
 * WbsNode, TASK -> Activity, TASKPRED -> Relationship, or ExternalRelationship when the predecessor
 * lies in another project. PROJECT and TASK must be there; a file without CALENDAR, or an activity
 * whose calendar is absent or unreadable, gives a schedule read without full calendar data
 * (Calendars = ValueNone). Errors come back as XerCatalogParser.ParseFileCatalogError values: the
 * file is opened and each table's %F line read by XerCatalogParser.openXerFile and readTableColumns.
 *
 * clndr_data is nested text, each node "(0||NAME(ATTRIBUTES)(CHILDREN))" with attributes as
 * "key|value|key|value", e.g.
 *     (0||CalendarData()((0||DaysOfWeek()((0||1()())(0||2()((0||0(s|08:00|f|12:00)())...))...))
 *       (0||Exceptions()((0||0(d|45300)())(0||1(d|45301)((0||0(s|08:00|f|12:00)())))))))
 * Days of the week are 1 (Sunday) to 7 (Saturday), each holding its working periods; an exception
 * day "d" counts days from 1899-12-30 and holds its own periods (none: a day off). A finish of
 * 00:00 is midnight at the end of the day.
 */
namespace Drarotro;

using System;
using System.Collections.Generic;
using System.Linq;
using Drarotro.Scheduling;
using Microsoft.FSharp.Core;
using UtilFs.Collections;
using static Drarotro.XerParsingHelpers;
using static Drarotro.XerCatalogParser;

/// <summary>
/// Reading runs in two stages: read makes one forward pass over the XER file into flat row lists
/// shared by all projects, then buildSchedule filters those lists per project and turns raw XER ids
/// into dense per-schedule indexes.
/// </summary>
public static class XerScheduleReader
{
    // An activity as read, with Id, CalendarId and WbsNodeId still to be given per schedule.
    sealed record TaskRow(int ProjId, int WbsId, int ClndrId, Activity Activity, FSharpValueOption<DateTime> RemStart);

    /// <summary>
    /// A TASKPRED row with the raw task and project ids of both ends; buildSchedule resolves TaskId
    /// and PredTaskId to activity indexes, and a row whose PredProjId differs from ProjId becomes
    /// an ExternalRelationship.
    /// </summary>
    sealed record PredRow(int TaskId, int PredTaskId, int ProjId, int PredProjId, RelationshipType RelType, int Lag);

    /// <summary>
    /// ParentWbsId is -1 when parent_wbs_id is not a number; parents are resolved to node indexes
    /// per project, so a parent that was skipped as the project node has no index and its child
    /// becomes a root.
    /// </summary>
    sealed record WbsRow(int WbsId, int ProjId, int ParentWbsId, string ShortCode, string Name);

    /// <summary>
    /// Reads every project of the XER file at path into a schedule. Times in the calendars are
    /// minutes from baseDate: pass the same baseDate to CalculationScheduleModule.create.
    /// </summary>
    public static FSharpResult<Schedule[], ParseFileCatalogError> readSchedules(string path, DateTime baseDate)
    {
        // Only ParseFileCatalogErrorException becomes an Error result; any other exception thrown
        // while reading passes through to the caller.
        try
        {
            return FSharpResult<Schedule[], ParseFileCatalogError>.NewOk(read(path, baseDate));
        }
        catch (ParseFileCatalogErrorException e)
        {
            // Data0 is the ParseFileCatalogError value that the exception carries.
            return FSharpResult<Schedule[], ParseFileCatalogError>.NewError(e.Data0);
        }
    }

    /// <summary>
    /// Each table branch consumes its own %R rows and stops with line already holding the first
    /// line after them. The outer loop then tests that line directly instead of reading again, so a
    /// table header right after another table's rows is not skipped.
    /// </summary>
    static Schedule[] read(string path, DateTime baseDate)
    {
        var encoding = xerEncoding;
        var projects = new List<ProjectInfo>();
        var calendars = new Dictionary<int, Calendars.ProcessedCalendar>(); // null: unreadable clndr_data
        var wbsRows = new List<WbsRow>();
        var taskRows = new List<TaskRow>();
        var predRows = new List<PredRow>();
        var sawProjectTable = false;
        var sawTaskTable = false;
        // One buffer is shared by every splitRow call in the pass; it is passed by ref so splitRow
        // can put another array in its place.
        var ranges = new Range[16];

        using (var reader = openXerFile(path))
        {
            // hasLine turns false at end of file, and the same flag is set by each row loop, so
            // the outer loop ends wherever the file runs out.
            var hasLine = reader.tryReadLine(out ReadOnlySpan<byte> line);
            while (hasLine)
            {
                // Lines that do not start a table, such as the header line and %F or %R lines of
                // tables handled by the else branch, are skipped one at a time.
                if (!tryGetTableName(line, out ReadOnlySpan<byte> tableName))
                {
                    hasLine = reader.tryReadLine(out line);
                    continue;
                }
                if (tableName.SequenceEqual("PROJECT"u8))
                {
                    // The flags record that the table was present even when it has no rows; they
                    // are checked only after the whole file has been read.
                    sawProjectTable = true;
                    // scd_end_date, the project's finish, may be absent (column -1)
                    var columns = readTableColumns(reader, "PROJECT", new[] { "proj_id", "proj_short_name", "last_recalc_date", "scd_end_date" },
                        FSharpFunc<KeyValuePair<string, int>, bool>.FromConverter(column => column.Value == -1 && column.Key != "scd_end_date"));
                    // The filter rejects any missing column except scd_end_date, so the
                    // columns["scd_end_date"] < 0 test below is the only place a -1 index can
                    // reach.
                    while ((hasLine = reader.tryReadLine(out line)) && line.StartsWith("%R\t"u8))
                    {
                        var row = splitRow(line, ref ranges);
                        // A PROJECT row whose proj_id is not a number is dropped, and with it
                        // every task that refers to it.
                        if (tryParseInt(row[columns["proj_id"]], out var projId))
                        {
                            projects.Add(new ProjectInfo(projId, encoding.GetString(row[columns["proj_short_name"]]), date(row[columns["last_recalc_date"]]), path,
                                columns["scd_end_date"] < 0 ? FSharpValueOption<DateTime>.ValueNone : date(row[columns["scd_end_date"]])));
                        }
                    }
                }
                else if (tableName.SequenceEqual("CALENDAR"u8))
                {
                    // readColumns treats any of the named columns being absent as an error.
                    var columns = readColumns(reader, "CALENDAR", new[] { "clndr_id", "clndr_data" });
                    while ((hasLine = reader.tryReadLine(out line)) && line.StartsWith("%R\t"u8))
                    {
                        var row = splitRow(line, ref ranges);
                        if (tryParseInt(row[columns["clndr_id"]], out var clndrId))
                        {
                            // A repeated clndr_id keeps the last row's calendar; a null from
                            // parseCalendar is stored as well, so the id still counts as present
                            // but unreadable.
                            calendars[clndrId] = parseCalendar(row[columns["clndr_data"]], baseDate);
                        }
                    }
                }
                else if (tableName.SequenceEqual("PROJWBS"u8))
                {
                    var columns = readColumns(reader, "PROJWBS", new[] { "wbs_id", "proj_id", "parent_wbs_id", "proj_node_flag", "wbs_short_name", "wbs_name" });
                    while ((hasLine = reader.tryReadLine(out line)) && line.StartsWith("%R\t"u8))
                    {
                        var row = splitRow(line, ref ranges);
                        // The project node stands for the project itself: its children are the roots.
                        if (tryParseInt(row[columns["wbs_id"]], out var wbsId) && tryParseInt(row[columns["proj_id"]], out var projId)
                            && !row[columns["proj_node_flag"]].SequenceEqual("Y"u8))
                        {
                            // An empty or non-numeric parent_wbs_id gives -1, which matches no
                            // wbs_id and so leaves the node without a parent.
                            var parentId = tryParseInt(row[columns["parent_wbs_id"]], out var parent) ? parent : -1;
                            wbsRows.Add(new WbsRow(wbsId, projId, parentId, encoding.GetString(row[columns["wbs_short_name"]]), encoding.GetString(row[columns["wbs_name"]])));
                        }
                    }
                }
                else if (tableName.SequenceEqual("TASK"u8))
                {
                    sawTaskTable = true;
                    var columns = readColumns(reader, "TASK", new[]
                    {
                        "task_id", "proj_id", "wbs_id", "clndr_id", "task_code", "task_name", "task_type", "remain_drtn_hr_cnt",
                        "act_start_date", "act_end_date", "restart_date", "reend_date", "cstr_type", "cstr_date", "cstr_type2", "cstr_date2",
                        "suspend_date", "resume_date",
                    });
                    while ((hasLine = reader.tryReadLine(out line)) && line.StartsWith("%R\t"u8))
                    {
                        var row = splitRow(line, ref ranges);
                        // Rows without a numeric task_id or proj_id are dropped, and relationships
                        // that point to them find no activity later.
                        if (!tryParseInt(row[columns["task_id"]], out var taskId) || !tryParseInt(row[columns["proj_id"]], out var projId))
                        {
                            continue;
                        }
                        // -1 marks a missing WBS; it matches no WbsRow, so the activity gets no
                        // WbsNodeId.
                        var wbsId = tryParseInt(row[columns["wbs_id"]], out var parsedWbsId) ? parsedWbsId : -1;
                        // A -1 calendar id is handled like any other id: it gets a calendar slot
                        // in buildSchedule and, having no CALENDAR row, makes that schedule's
                        // Calendars ValueNone.
                        var clndrId = tryParseInt(row[columns["clndr_id"]], out var parsedClndrId) ? parsedClndrId : -1;
                        tryParseHoursAsMinutes(row[columns["remain_drtn_hr_cnt"]], out var remaining);
                        var activity = new Activity(0, taskId, encoding.GetString(row[columns["task_code"]]), encoding.GetString(row[columns["task_name"]]),
                            activityType(row[columns["task_type"]]), 0, remaining,
                            date(row[columns["act_start_date"]]), date(row[columns["act_end_date"]]),
                            constraint(row[columns["cstr_type"]], row[columns["cstr_date"]], row[columns["cstr_type2"]], row[columns["cstr_date2"]]),
                            (date(row[columns["suspend_date"]]), date(row[columns["resume_date"]])),
                            FSharpValueOption<int>.ValueNone, date(row[columns["reend_date"]]));
                        // restart_date goes on the TaskRow and not into the Activity; it is read
                        // back only when this task is the predecessor of an external relationship.
                        taskRows.Add(new TaskRow(projId, wbsId, clndrId, activity, date(row[columns["restart_date"]])));
                    }
                }
                else if (tableName.SequenceEqual("TASKPRED"u8))
                {
                    var columns = readColumns(reader, "TASKPRED", new[] { "task_id", "pred_task_id", "proj_id", "pred_proj_id", "pred_type", "lag_hr_cnt" });
                    while ((hasLine = reader.tryReadLine(out line)) && line.StartsWith("%R\t"u8))
                    {
                        var row = splitRow(line, ref ranges);
                        // All four ids must parse; a link with any unreadable id is dropped before
                        // any project filtering.
                        if (tryParseInt(row[columns["task_id"]], out var taskId) && tryParseInt(row[columns["pred_task_id"]], out var predTaskId)
                            && tryParseInt(row[columns["proj_id"]], out var projId) && tryParseInt(row[columns["pred_proj_id"]], out var predProjId))
                        {
                            tryParseHoursAsMinutes(row[columns["lag_hr_cnt"]], out var lag);
                            predRows.Add(new PredRow(taskId, predTaskId, projId, predProjId, relationshipType(row[columns["pred_type"]]), lag));
                        }
                    }
                }
                else
                {
                    // PROJECT, TASK, CALENDAR, PROJWBS and TASKPRED tables are matched by name;
                    // every other table is passed over line by line through the skip at the top of
                    // the loop.
                    hasLine = reader.tryReadLine(out line);
                }
            }
        }

        // Checking after the pass lets the tables come in any order; an absent PROJECT or TASK
        // table is reported from requireProjectAndTaskTables.
        requireProjectAndTaskTables(sawProjectTable, sawTaskTable);
        // Each project filters the shared lists again, so rows whose proj_id matches no PROJECT
        // row end up in no schedule, and an empty PROJECT table gives an empty array.
        return projects.Select(project => buildSchedule(project, calendars, wbsRows, taskRows, predRows)).ToArray();
    }

    /// <summary>
    /// Builds one project's schedule. Activities, WBS nodes, relationships and calendars are
    /// numbered from 0 in the order they are met, and every cross-reference is translated through
    /// the dictionaries built here.
    /// </summary>
    static Schedule buildSchedule(ProjectInfo project, Dictionary<int, Calendars.ProcessedCalendar> calendars, List<WbsRow> wbsRows, List<TaskRow> taskRows, List<PredRow> predRows)
    {
        var projId = project.ProjectId;

        // A WBS node's index is its position among this project's PROJWBS rows in file order.
        var wbs = wbsRows.Where(row => row.ProjId == projId).ToArray();
        var wbsIndex = new Dictionary<int, int>();
        for (var i = 0; i < wbs.Length; i++)
        {
            // The index is complete before any parent is looked up, so a parent listed after its
            // child still resolves; a repeated wbs_id maps to its last row.
            wbsIndex[wbs[i].WbsId] = i;
        }
        var wbsNodes = wbs.Select((row, i) => new WbsNode(i, optionalIndex(wbsIndex, row.ParentWbsId), row.ShortCode, row.Name)).ToArray();

        // Calendar ids count from 0 in the order the activities first use them.
        var calendarIds = new Helpers.AutoIncrementDictionary<int>();
        var tasks = taskRows.Where(row => row.ProjId == projId).ToArray();
        var taskIndex = new Dictionary<int, int>();
        var activities = new Activity[tasks.Length];
        for (var i = 0; i < tasks.Length; i++)
        {
            // With a repeated task_id both activities are kept, but relationships resolve to the
            // later one.
            taskIndex[tasks[i].Activity.TaskId] = i;
            // The record is copied with the per-schedule ids filled in; the TaskRow's Activity
            // keeps its placeholders.
            activities[i] = tasks[i].Activity with
            {
                Id = i,
                CalendarId = calendarIds.GetOrIncrement(tasks[i].ClndrId),
                WbsNodeId = optionalIndex(wbsIndex, tasks[i].WbsId),
            };
        }
        // Slots follow the order in which calendar ids were first used. For activities on
        // calendars 500, 7 and 500, the ids become 500→0 and 7→1, and the array is [calendar 500,
        // calendar 7]; an id with no CALENDAR row gives null.
        var scheduleCalendars = calendarIds.OrderBy(kv => kv.Value).Select(kv => calendars.GetValueOrDefault(kv.Key)).ToArray();

        var relationships = new List<Relationship>();
        var externals = new List<ExternalRelationship>();
        foreach (var pred in predRows)
        {
            // Only links whose successor belongs to this project and is one of its activities are
            // kept.
            if (pred.ProjId != projId || !taskIndex.TryGetValue(pred.TaskId, out var succ))
            {
                continue;
            }
            if (pred.PredProjId == projId)
            {
                // A same-project link whose predecessor is not among the activities is dropped;
                // relationship ids are the running count, so they run 0..n-1 in the order added.
                if (taskIndex.TryGetValue(pred.PredTaskId, out var predAct))
                {
                    relationships.Add(new Relationship(relationships.Count, predAct, succ, pred.RelType, pred.Lag));
                }
            }
            else if (taskRows.Find(row => row.Activity.TaskId == pred.PredTaskId) is { } external)
            {
                // The predecessor's remaining finish, actual start and actual finish come from its
                // Activity, and its remaining start from the restart_date kept on its TaskRow.
                externals.Add(new ExternalRelationship(succ, pred.PredProjId, external.Activity.Code, external.Activity.Name,
                    external.RemStart, external.Activity.RemFinish, external.Activity.ActualStart, external.Activity.ActualFinish, pred.RelType, pred.Lag));
            }
            else
            {
                var none = FSharpValueOption<DateTime>.ValueNone;
                // With no task row found, the predecessor's task id stands as its code, its name
                // is empty and it has no dates.
                externals.Add(new ExternalRelationship(succ, pred.PredProjId, pred.PredTaskId.ToString(), "", none, none, none, none, pred.RelType, pred.Lag));
            }
        }

        // Any null slot, whether from unreadable clndr_data or an id with no CALENDAR row, drops
        // every calendar of the schedule; a project with no activities gets ValueSome of an empty
        // array.
        return new Schedule(project, new TypedIndexArray<Activity>(activities), new TypedIndexArray<Relationship>(relationships.ToArray()),
            new TypedIndexArray<WbsNode>(wbsNodes), externals.ToArray(),
            scheduleCalendars.Contains(null)
                ? FSharpValueOption<TypedIndexArray<Calendars.ProcessedCalendar>>.ValueNone
                : FSharpValueOption<TypedIndexArray<Calendars.ProcessedCalendar>>.NewValueSome(new TypedIndexArray<Calendars.ProcessedCalendar>(scheduleCalendars)));
    }

    /// <summary>
    /// Unlike the PROJECT read, every named field is required here.
    /// </summary>
    static Dictionary<string, int> readColumns(LineByLineFileStreamReader reader, string table, string[] fields) =>
        readTableColumns(reader, table, fields, FSharpFunc<KeyValuePair<string, int>, bool>.FromConverter(column => column.Value == -1));

    static FSharpValueOption<int> optionalIndex(Dictionary<int, int> index, int key) =>
        index.TryGetValue(key, out var i) ? FSharpValueOption<int>.NewValueSome(i) : FSharpValueOption<int>.ValueNone;

    /// <summary>
    /// An empty or unreadable date gives ValueNone instead of an error.
    /// </summary>
    static FSharpValueOption<DateTime> date(ReadOnlySpan<byte> value)
    {
        var parsed = ParsedDateTime.parse(value);
        return parsed.IsNone ? FSharpValueOption<DateTime>.ValueNone : FSharpValueOption<DateTime>.NewValueSome(parsed.dateTime);
    }

    /// <summary>
    /// Any other task_type, including an empty one, is read as TaskDependent.
    /// </summary>
    static ActivityType activityType(ReadOnlySpan<byte> value) =>
        value.SequenceEqual("TT_Mile"u8) ? ActivityType.StartMilestone
        : value.SequenceEqual("TT_FinMile"u8) ? ActivityType.FinishMilestone
        : value.SequenceEqual("TT_Rsrc"u8) ? ActivityType.ResourceDependent
        : value.SequenceEqual("TT_LOE"u8) ? ActivityType.LevelOfEffort
        : value.SequenceEqual("TT_WBS"u8) ? ActivityType.WbsSummary
        : ActivityType.TaskDependent;

    /// <summary>
    /// Any other pred_type, including an empty one, is read as FinishToStart.
    /// </summary>
    static RelationshipType relationshipType(ReadOnlySpan<byte> value) =>
        value.SequenceEqual("PR_SS"u8) ? RelationshipType.StartToStart
        : value.SequenceEqual("PR_FF"u8) ? RelationshipType.FinishToFinish
        : value.SequenceEqual("PR_SF"u8) ? RelationshipType.StartToFinish
        : RelationshipType.FinishToStart;

    /// <summary>
    /// The primary constraint (cstr_type, cstr_date) with the secondary one where the constraint
    /// can carry it: an early-date primary with a late-date secondary, or the reverse. A type
    /// without its date is as soon as possible.
    /// </summary>
    static ActivityConstraint constraint(ReadOnlySpan<byte> type, ReadOnlySpan<byte> dateValue, ReadOnlySpan<byte> type2, ReadOnlySpan<byte> dateValue2)
    {
        // As late as possible takes neither date nor secondary constraint into account.
        if (type.SequenceEqual("CS_ALAP"u8))
        {
            return ActivityConstraint.AsLateAsPossible;
        }
        var parsed = ParsedDateTime.parse(dateValue);
        // Any other type whose date is empty or unreadable, even a must-start-on, falls back to as
        // soon as possible.
        if (parsed.IsNone)
        {
            return ActivityConstraint.AsSoonAsPossible;
        }
        var constraintDate = parsed.dateTime;
        if (type.SequenceEqual("CS_MSO"u8)) return ActivityConstraint.NewStartOn(constraintDate);
        if (type.SequenceEqual("CS_MEO"u8)) return ActivityConstraint.NewFinishOn(constraintDate);
        if (type.SequenceEqual("CS_MANDSTART"u8)) return ActivityConstraint.NewMandatoryStart(constraintDate);
        if (type.SequenceEqual("CS_MANDFIN"u8)) return ActivityConstraint.NewMandatoryFinish(constraintDate);
        // A secondary constraint is kept only when it is of the opposite kind with a readable
        // date: CS_MSOA with CS_MEOB gives EarlyDate(StartOnOrAfter, Some FinishOnOrBefore), while
        // CS_MSOA with another CS_MEOA gives EarlyDate with ValueNone.
        var early = earlyConstraint(type, parsed);
        if (early != null)
        {
            var late2 = lateConstraint(type2, ParsedDateTime.parse(dateValue2));
            return ActivityConstraint.NewEarlyDate((early, late2 == null ? FSharpValueOption<LateDateConstraint>.ValueNone : FSharpValueOption<LateDateConstraint>.NewValueSome(late2)));
        }
        var late = lateConstraint(type, parsed);
        if (late != null)
        {
            var early2 = earlyConstraint(type2, ParsedDateTime.parse(dateValue2));
            return ActivityConstraint.NewLateDate((late, early2 == null ? FSharpValueOption<EarlyDateConstraint>.ValueNone : FSharpValueOption<EarlyDateConstraint>.NewValueSome(early2)));
        }
        // A type matched by none of the branches, but with a readable date, is also as soon as
        // possible.
        return ActivityConstraint.AsSoonAsPossible;
    }

    /// <summary>
    /// Null both for a missing date and for any type other than the two on-or-after types.
    /// </summary>
    static EarlyDateConstraint earlyConstraint(ReadOnlySpan<byte> type, ParsedDateTime date) =>
        date.IsNone ? null
        : type.SequenceEqual("CS_MSOA"u8) ? EarlyDateConstraint.NewStartOnOrAfter(date.dateTime)
        : type.SequenceEqual("CS_MEOA"u8) ? EarlyDateConstraint.NewFinishOnOrAfter(date.dateTime)
        : null;

    static LateDateConstraint lateConstraint(ReadOnlySpan<byte> type, ParsedDateTime date) =>
        date.IsNone ? null
        : type.SequenceEqual("CS_MSOB"u8) ? LateDateConstraint.NewStartOnOrBefore(date.dateTime)
        : type.SequenceEqual("CS_MEOB"u8) ? LateDateConstraint.NewFinishOnOrBefore(date.dateTime)
        : null;

    // ---- clndr_data ----

    sealed record CalendarNode(string Name, string[] Attributes, List<CalendarNode> Children)
    {
        /// <summary>
        /// Returns the first child with that name, or null when there is none.
        /// </summary>
        public CalendarNode Child(string name) => Children.FirstOrDefault(child => child.Name == name);

        /// <summary>
        /// Attributes are read as key and value pairs from the start; the first matching key wins,
        /// and an unpaired last element is ignored. An empty "()" splits to a single empty string,
        /// so no pair matches it.
        /// </summary>
        public string Attribute(string key)
        {
            for (var i = 0; i + 1 < Attributes.Length; i += 2)
            {
                if (Attributes[i] == key) return Attributes[i + 1];
            }
            return null;
        }
    }

    static readonly DateTime exceptionDayZero = new DateTime(1899, 12, 30);

    /// <summary>
    /// The calendar that clndr_data describes, its minutes counted from baseDate; null when the
    /// text can't be read or has no days of the week.
    /// </summary>
    static Calendars.ProcessedCalendar parseCalendar(ReadOnlySpan<byte> data, DateTime baseDate)
    {
        // Only the first node is parsed; any text after the root's closing bracket is ignored.
        var position = 0;
        var root = parseNode(data, ref position);
        var week = root?.Child("DaysOfWeek");
        if (week == null)
        {
            return null;
        }
        // Index 0 holds day node "1" (Sunday) and index 6 holds node "7".
        var weekly = new (int start, int finish)[7][];
        for (var day = 0; day < 7; day++)
        {
            var node = week.Child((day + 1).ToString());
            // A missing day node means no working time that day, but a day with any unreadable
            // time rejects the whole calendar.
            weekly[day] = node == null ? Array.Empty<(int, int)>() : periods(node);
            if (weekly[day] == null) return null;
        }
        var exceptions = new Dictionary<DateTime, (int start, int finish)[]>();
        // Without an Exceptions node the calendar has no exception days.
        foreach (var node in root.Child("Exceptions")?.Children ?? new List<CalendarNode>())
        {
            var dayPeriods = periods(node);
            // The upper bound keeps AddDays from going past DateTime.MaxValue; a negative or
            // non-numeric day rejects the calendar, and a repeated day keeps the last entry.
            if (!int.TryParse(node.Attribute("d"), out var dayNumber) || dayPeriods == null
                || dayNumber < 0 || dayNumber > (DateTime.MaxValue - exceptionDayZero).Days) return null;
            exceptions[exceptionDayZero.AddDays(dayNumber)] = dayPeriods;
        }
        return new Calendars.ProcessedCalendar(baseDate, weekly, exceptions);
    }

    // The working periods that are the children of a day node; null when a time can't be read.
    static (int start, int finish)[] periods(CalendarNode day)
    {
        // Start and finish are each checked on their own: a start after its finish is not rejected
        // here.
        var result = new (int start, int finish)[day.Children.Count];
        for (var i = 0; i < result.Length; i++)
        {
            var start = minuteOfDay(day.Children[i].Attribute("s"));
            var finish = minuteOfDay(day.Children[i].Attribute("f"));
            if (start < 0 || finish < 0) return null;
            // s 22:00 with f 00:00 gives (1320, 1440).
            result[i] = (start, finish == 0 ? 1440 : finish);
        }
        return result;
    }

    // "HH:mm" as minutes of the day; -1 when it isn't one.
    static int minuteOfDay(string time)
    {
        // A missing attribute gives null and so -1. "24:00" is 1440, while "24:30" passes the hour
        // and minute checks but fails the 1440 total.
        var parts = time?.Split(':');
        return parts is { Length: 2 } && int.TryParse(parts[0], out var hours) && int.TryParse(parts[1], out var minutes)
            && hours is >= 0 and <= 24 && minutes is >= 0 and < 60 && hours * 60 + minutes <= 1440
            ? hours * 60 + minutes
            : -1;
    }

    // A node "(flag||NAME(ATTRIBUTES)(CHILDREN))" at position, skipping blanks and control bytes
    // between the parts; null when the text does not have that form.
    static CalendarNode parseNode(ReadOnlySpan<byte> text, ref int position)
    {
        if (!expect(text, ref position, (byte)'('))
        {
            return null;
        }
        // The header runs up to the first '(', e.g. "0||DaysOfWeek"; the name is whatever follows
        // its last '|', here "DaysOfWeek".
        var headerEnd = text[position..].IndexOf((byte)'(');
        if (headerEnd < 0)
        {
            return null;
        }
        var header = xerEncoding.GetString(text.Slice(position, headerEnd));
        var name = header[(header.LastIndexOf('|') + 1)..].Trim();
        position += headerEnd + 1;
        // Attributes end at the first ')', so no attribute value can contain ')'.
        // "(s|08:00|f|12:00)" gives s, 08:00, f, 12:00.
        var attributesEnd = text[position..].IndexOf((byte)')');
        if (attributesEnd < 0)
        {
            return null;
        }
        var attributes = xerEncoding.GetString(text.Slice(position, attributesEnd)).Split('|').Select(part => part.Trim()).ToArray();
        position += attributesEnd + 1;
        if (!expect(text, ref position, (byte)'('))
        {
            return null;
        }
        var children = new List<CalendarNode>();
        // Each pass through the loop parses one child, which must begin with '('; the ')' that
        // ends the loop closes the child list. Recursion depth follows the nesting.
        while (!expect(text, ref position, (byte)')'))
        {
            var child = parseNode(text, ref position);
            if (child == null)
            {
                return null;
            }
            children.Add(child);
        }
        // The last ')' closes the node itself; text that runs out before it makes the whole parse
        // null.
        return expect(text, ref position, (byte)')') ? new CalendarNode(name, attributes, children) : null;
    }

    // Skips blanks and control bytes; true, and steps past it, when the next byte is b.
    static bool expect(ReadOnlySpan<byte> text, ref int position, byte b)
    {
        // Bytes up to the space and DEL are skipped, so line breaks and tabs between the parts are
        // allowed.
        while (position < text.Length && (text[position] <= (byte)' ' || text[position] == 0x7F))
        {
            position++;
        }
        if (position < text.Length && text[position] == b)
        {
            position++;
            return true;
        }
        return false;
    }
}
