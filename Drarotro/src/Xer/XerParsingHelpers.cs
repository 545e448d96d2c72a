/*
 * Byte-level helpers for the lines of an XER file (see LineByLineFileStreamReader): an ERMHDR
 * header line, then per table "%T\tNAME", "%F\tfield\tfield..." and "%R\tvalue\tvalue..." rows,
 * tab-separated, "%E" at the end. Columns are counted from 0 after the "%F"/"%R" token, so a
 * field's index in the %F line picks its value from every row of the table:
 *
 *     var columns = getColumnIndices(fieldsLine, new[] { "task_id", "task_code" }); // absent: -1
 *     var row = splitRow(rowLine, ref ranges);
 *     tryParseInt(row[columns["task_id"]], out var taskId);
 *
 * Values stay spans into the line; nothing is decoded to a string unless a caller asks.
 */
namespace Drarotro;

using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Text;

public static class XerParsingHelpers
{
    /// <summary>
    /// The encoding XER files are written in (Windows-1252).
    /// </summary>
    public static readonly Encoding xerEncoding = CodePagesEncodingProvider.Instance.GetEncoding(1252);

    /// <summary>
    /// For a "%T\tNAME" line gives NAME and true; false for any other line.
    /// </summary>
    public static bool tryGetTableName(ReadOnlySpan<byte> line, out ReadOnlySpan<byte> tableName)
    {
        if (line.StartsWith("%T\t"u8))
        {
            tableName = line[3..];
            return true;
        }
        tableName = default;
        return false;
    }

    /// <summary>
    /// Maps each of fieldNames to its column index in a "%F" line, or to -1 when the line lacks it.
    /// </summary>
    public static Dictionary<string, int> getColumnIndices(ReadOnlySpan<byte> fieldsLine, string[] fieldNames)
    {
        var indices = new Dictionary<string, int>(fieldNames.Length);
        foreach (var name in fieldNames)
        {
            indices[name] = -1;
        }
        var column = -1; // the "%F" token itself
        foreach (var range in fieldsLine.Split((byte)'\t'))
        {
            if (column >= 0)
            {
                var field = Encoding.ASCII.GetString(fieldsLine[range]);
                if (indices.TryGetValue(field, out var index) && index == -1)
                {
                    indices[field] = column;
                }
            }
            column++;
        }
        return indices;
    }

    /// <summary>
    /// The values of one "%R" line; a column past the row's end reads as empty.
    /// </summary>
    public readonly ref struct XerRow
    {
        readonly ReadOnlySpan<byte> line;
        readonly Range[] ranges;
        public readonly int count;

        internal XerRow(ReadOnlySpan<byte> line, Range[] ranges, int count)
        {
            this.line = line;
            this.ranges = ranges;
            this.count = count;
        }

        public ReadOnlySpan<byte> this[int column] => column < count ? line[ranges[column]] : default;
    }

    /// <summary>
    /// Cuts a "%R" line into its values. ranges is reused from row to row and grows when a row
    /// has more values than it holds.
    /// </summary>
    public static XerRow splitRow(ReadOnlySpan<byte> rowLine, ref Range[] ranges)
    {
        var count = -1; // the "%R" token itself
        foreach (var range in rowLine.Split((byte)'\t'))
        {
            if (count >= 0)
            {
                if (count == ranges.Length)
                {
                    Array.Resize(ref ranges, Math.Max(16, 2 * ranges.Length));
                }
                ranges[count] = range;
            }
            count++;
        }
        return new XerRow(rowLine, ranges, Math.Max(count, 0));
    }

    /// <summary>
    /// Reads a whole value as an int (XER ids); false when empty or not a number.
    /// </summary>
    public static bool tryParseInt(ReadOnlySpan<byte> value, out int result) =>
        Utf8Parser.TryParse(value, out result, out var consumed) && consumed == value.Length && value.Length > 0;

    /// <summary>
    /// Reads a whole value in hours, decimals allowed (XER durations and lags), as minutes rounded
    /// to the nearest whole minute; false when empty, not a number or past int minutes.
    /// </summary>
    public static bool tryParseHoursAsMinutes(ReadOnlySpan<byte> value, out int minutes)
    {
        var parsed = Utf8Parser.TryParse(value, out decimal hours, out var consumed) && consumed == value.Length && value.Length > 0
            && Math.Abs(hours) <= int.MaxValue / 60m;
        minutes = parsed ? (int)Math.Round(hours * 60m) : 0;
        return parsed;
    }
}
