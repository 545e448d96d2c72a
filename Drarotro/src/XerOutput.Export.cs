/*
 * The body of XerOutput.exportModifiedSchedule: copies a project's source XER file to the export
 * path line by line, at byte level (see XerParsingHelpers), and rewrites only:
 *  - the project's PROJECT row: last_recalc_date (data date) from currentSchedule.dataDate;
 *  - the project's TASK rows named in modifiedActs (task_id -> index of the activity in
 *    currentSchedule): actual start/finish, remaining duration (minutes -> hours) and status.
 * Rows of projects other than the project and externalProjects are dropped from every table that
 * has a proj_id column (TASKPRED rows also by pred_proj_id). Every other line is copied as it is,
 * with the file's own line ending.
 */
namespace Drarotro;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Drarotro.Scheduling;
using static XerParsingHelpers;

public static partial class XerOutput
{
    enum ExportTable
    {
        Other,
        Project,
        Task,
        TaskPred,
    }

    internal static void exportModifiedScheduleInternal<T>(
        CancellationToken token,
        ProjectInfo project,
        int[] externalProjects,
        Dictionary<int, int> modifiedActs,
        DateTime baseDate,
        ScheduleInputs<T> currentSchedule,
        string exportPath
    )
    {
        var keptProjects = new HashSet<int>(externalProjects) { project.ProjectId };
        var dataDate = Encoding.ASCII.GetBytes(formatMinutes(baseDate, currentSchedule.dataDate));
        var ranges = new Range[64];

        using var reader = openSourceFile(project.SourceFilePath, out var newLine, out var endsWithNewLine);
        if (!reader.tryReadLine(out var line) || !line.StartsWith("ERMHDR"u8))
        {
            throw new ExportScheduleErrorException(ExportScheduleError.InvalidHeaderLine);
        }
        using var output = createExportFile(exportPath);
        output.Write(line);

        var table = ExportTable.Other;
        var columns = new Dictionary<string, int>();
        while (reader.tryReadLine(out line))
        {
            if ((reader.currentLineNumber & LineCheckMask) == 0)
            {
                token.ThrowIfCancellationRequested();
            }

            if (tryGetTableName(line, out var tableName))
            {
                table = tableName.SequenceEqual("PROJECT"u8) ? ExportTable.Project
                    : tableName.SequenceEqual("TASK"u8) ? ExportTable.Task
                    : tableName.SequenceEqual("TASKPRED"u8) ? ExportTable.TaskPred
                    : ExportTable.Other;
                columns = new Dictionary<string, int>();
            }
            else if (line.StartsWith("%F\t"u8))
            {
                columns = tableColumns(table, line);
            }
            else if (line.StartsWith("%R\t"u8) && columns.Count > 0)
            {
                var row = splitRow(line, ref ranges);
                var projectId = rowProjectId(row, columns);
                if (projectId.HasValue && !keptProjects.Contains(projectId.Value)
                    || table == ExportTable.TaskPred && tryParseInt(row[columns["pred_proj_id"]], out var predProjectId) && !keptProjects.Contains(predProjectId))
                {
                    continue;
                }

                if (table == ExportTable.Project && projectId == project.ProjectId)
                {
                    output.Write(newLine);
                    writeRow(output, row, replacing(columns["last_recalc_date"], dataDate));
                    continue;
                }
                if (table == ExportTable.Task && projectId == project.ProjectId
                    && tryParseInt(row[columns["task_id"]], out var taskId) && modifiedActs.TryGetValue(taskId, out var actIndex))
                {
                    output.Write(newLine);
                    writeRow(output, row, taskValues(columns, baseDate, currentSchedule.activities.rawArrayUnsafe[actIndex]));
                    continue;
                }
            }

            output.Write(newLine);
            output.Write(line);
        }
        if (endsWithNewLine)
        {
            output.Write(newLine);
        }
    }

    /// <summary>
    /// Opens the source XER file and finds its line ending ("\r\n" or "\n", from the first line)
    /// and whether its last line ends with one.
    /// </summary>
    static LineByLineFileStreamReader openSourceFile(string path, out byte[] newLine, out bool endsWithNewLine)
    {
        FileStream stream;
        try
        {
            stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.SequentialScan);
        }
        catch (Exception e) when (e is FileNotFoundException or DirectoryNotFoundException)
        {
            throw new ExportScheduleErrorException(ExportScheduleError.NewInputFileNotFound(e));
        }
        catch (Exception e)
        {
            throw new ExportScheduleErrorException(ExportScheduleError.NewInputFileOpenUnknown(e));
        }

        try
        {
            var start = new byte[4096];
            var read = stream.Read(start, 0, start.Length);
            var firstNewLine = Array.IndexOf(start, (byte)'\n', 0, read);
            newLine = firstNewLine > 0 && start[firstNewLine - 1] == (byte)'\r' || firstNewLine < 0 ? "\r\n"u8.ToArray() : "\n"u8.ToArray();
            endsWithNewLine = false;
            if (stream.Length > 0)
            {
                stream.Seek(-1, SeekOrigin.End);
                endsWithNewLine = stream.ReadByte() == '\n';
            }
            stream.Seek(0, SeekOrigin.Begin);
            return new LineByLineFileStreamReader(stream);
        }
        catch
        {
            stream.Dispose();
            throw;
        }
    }

    static FileStream createExportFile(string path)
    {
        try
        {
            return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 65536);
        }
        catch (Exception e)
        {
            throw new ExportScheduleErrorException(ExportScheduleError.NewOutputFileCreateUnknown(e));
        }
    }

    /// <summary>
    /// The columns a table's "%F" line gives for the fields the export reads. A PROJECT, TASK or
    /// TASKPRED table without them cannot be exported (InvalidHeaderLine); another table without
    /// proj_id is copied whole.
    /// </summary>
    static Dictionary<string, int> tableColumns(ExportTable table, ReadOnlySpan<byte> fieldsLine)
    {
        var fields = table switch
        {
            ExportTable.Project => new[] { "proj_id", "last_recalc_date" },
            ExportTable.Task => new[] { "task_id", "proj_id", "status_code", "act_start_date", "act_end_date", "remain_drtn_hr_cnt" },
            ExportTable.TaskPred => new[] { "proj_id", "pred_proj_id" },
            _ => new[] { "proj_id" },
        };
        FSharpFunc<KeyValuePair<string, int>, bool> missingFilter = table switch
        {
            ExportTable.Project => MissingProjectFieldFilter.Instance,
            ExportTable.Task => MissingTaskFieldFilter.Instance,
            ExportTable.TaskPred => MissingTaskPredFieldFilter.Instance,
            _ => MissingOtherTableFieldFilter.Instance,
        };
        var columns = getColumnIndices(fieldsLine, fields);
        if (SeqModule.Exists(missingFilter, columns))
        {
            if (table != ExportTable.Other)
            {
                throw new ExportScheduleErrorException(ExportScheduleError.InvalidHeaderLine);
            }
            columns.Clear();
        }
        return columns;
    }

    /// <summary>
    /// The proj_id of a row, or null when its table has no such column or the value is no number.
    /// </summary>
    static int? rowProjectId(XerRow row, Dictionary<string, int> columns) =>
        columns.TryGetValue("proj_id", out var column) && tryParseInt(row[column], out var projectId) ? projectId : null;

    /// <summary>
    /// The new values of a modified TASK row: actual dates (empty where there is none), remaining
    /// duration in hours and the status they give.
    /// </summary>
    static byte[][] taskValues(Dictionary<string, int> columns, DateTime baseDate, ActivityInputs activity)
    {
        var status = activity.actualFinish != int.MaxValue ? "TK_Complete"
            : activity.actualStart != int.MaxValue ? "TK_Active"
            : "TK_NotStart";
        var values = replacing(columns["status_code"], Encoding.ASCII.GetBytes(status));
        values = replacing(columns["act_start_date"], Encoding.ASCII.GetBytes(formatMinutes(baseDate, activity.actualStart)), values);
        values = replacing(columns["act_end_date"], Encoding.ASCII.GetBytes(formatMinutes(baseDate, activity.actualFinish)), values);
        var hours = (activity.remainingDuration / 60.0).ToString("0.####", CultureInfo.InvariantCulture);
        return replacing(columns["remain_drtn_hr_cnt"], Encoding.ASCII.GetBytes(hours), values);
    }

    /// <summary>
    /// A date in minutes from baseDate as an XER date; empty for int.MaxValue (no actual date).
    /// </summary>
    static string formatMinutes(DateTime baseDate, int minutes) =>
        minutes == int.MaxValue ? "" : baseDate.AddMinutes(minutes).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

    /// <summary>
    /// Per column, the value that replaces the row's own (null: keep it); grows values to hold column.
    /// </summary>
    static byte[][] replacing(int column, byte[] value, byte[][] values = null)
    {
        values ??= Array.Empty<byte[]>();
        if (column >= values.Length)
        {
            Array.Resize(ref values, column + 1);
        }
        values[column] = value;
        return values;
    }

    static void writeRow(Stream output, XerRow row, byte[][] values)
    {
        output.Write("%R"u8);
        for (var column = 0; column < Math.Max(row.count, values.Length); column++)
        {
            output.WriteByte((byte)'\t');
            output.Write(column < values.Length && values[column] is not null ? values[column] : row[column]);
        }
    }
}
