/*
 * Reads the lines of an XER file from a stream, the file-stream sibling of
 * Drarotro.Cs.LineByLinePipeReader. An XER file is an ERMHDR header line, then per table a
 * "%T\tNAME" line, a "%F\tfield\tfield..." line and "%R\tvalue\tvalue..." rows, all
 * tab-separated, and "%E" at the end; XerParsingHelpers cuts those lines up.
 *
 * Bytes are read into one array and lines are cut from it without copying; the array only grows
 * when a line does not fit. A returned line excludes its "\n" and a "\r" before it, and stays
 * valid only until the next tryReadLine.
 */
namespace Drarotro;

using System;
using System.IO;

public sealed class LineByLineFileStreamReader : IDisposable
{
    readonly Stream stream;
    byte[] buffer = new byte[65536];
    int start;
    int end;
    bool isComplete;

    public LineByLineFileStreamReader(Stream stream)
    {
        this.stream = stream;
    }

    /// <summary>
    /// Number of the last line returned, counted from 0 (-1 before the first).
    /// </summary>
    public int currentLineNumber { get; private set; } = -1;

    public bool tryReadLine(out ReadOnlySpan<byte> line)
    {
        while (true)
        {
            var newLine = buffer.AsSpan(start, end - start).IndexOf((byte)'\n');
            if (newLine >= 0 || (isComplete && start < end))
            {
                var length = newLine >= 0 ? newLine : end - start;
                line = buffer.AsSpan(start, length);
                if (line.Length > 0 && line[^1] == (byte)'\r')
                {
                    line = line[..^1];
                }
                start += newLine >= 0 ? length + 1 : length;
                currentLineNumber++;
                return true;
            }

            if (isComplete)
            {
                line = default;
                return false;
            }

            // Move the unfinished line to the front, grow when it fills the whole array, and read more.
            Array.Copy(buffer, start, buffer, 0, end - start);
            end -= start;
            start = 0;
            if (end == buffer.Length)
            {
                Array.Resize(ref buffer, 2 * buffer.Length);
            }
            var read = stream.Read(buffer, end, buffer.Length - end);
            if (read == 0)
            {
                isComplete = true;
            }
            end += read;
        }
    }

    public void Dispose() => stream.Dispose();
}
