/*
 * Splits the bytes from a PipeReader into lines ending in '\n' (the last one may end without it)
 * and hands them out one at a time
 * without allocating a new array for each line. Data read from the pipe is kept in buffer, and
 * lines are cut from its front. Only when no '\n' remains does the reader mark all examined bytes
 * and read more. A returned line is valid only until the next call to TryReadLine, because the
 * pipe memory it points to, or the shared consolidation array, is then released or reused.
 */
using System.Buffers;
using System.IO.Pipelines;

namespace Drarotro.Cs
{
    public class LineByLinePipeReader
    {
        readonly PipeReader reader;
        bool isComplete;
        bool haveCleanedUp;

        public int LastReadLineNumber => currentLine;

        public LineByLinePipeReader(PipeReader reader)
        {
            this.reader = reader;
        }

        byte[] consolidationBuffer = ArrayPool<byte>.Shared.Rent(0);
        ReadOnlySequence<byte> buffer = ReadOnlySequence<byte>.Empty;
        bool isInitial = true;
        /// <summary>
        /// Starts at -1 so the first line returned is number 0.
        /// </summary>
        int currentLine = -1;

        bool TryReadLineFromBuffer(out ReadOnlySequence<byte> line)
        {
            var foundPosOfLine = buffer.PositionOf((byte) '\n');
            if (foundPosOfLine != null)
            {
                var realFoundPosOfLine = foundPosOfLine.Value;
                // The line excludes the '\n' but keeps any '\r' that comes before it.
                line = buffer.Slice(0, realFoundPosOfLine);
                buffer = buffer.Slice(buffer.GetPosition(1, realFoundPosOfLine));
                ++currentLine;
                return true;
            }

            if (isComplete && !buffer.IsEmpty)
            {
                // The bytes after the last '\n' are the last line.
                line = buffer;
                buffer = buffer.Slice(buffer.End);
                ++currentLine;
                return true;
            }

            line = default;
            return false;
        }

        public async ValueTask<ReadOnlyMemory<byte>?> TryReadLine()
        {
            while (true)
            {
                // If this fails, then we need to read more data from the stream. This tries to pick every line one by
                // one, and if none are available, it'll read more
                if (TryReadLineFromBuffer(out var line))
                {
                    if (line.IsSingleSegment)
                    {
                        // This returns the pipe's own memory without copying it.
                        return line.First;
                    }

                    // A line that spans segments is copied into one pooled array, which grows only
                    // when a longer line appears and is reused afterwards.
                    var length = (int) line.Length;
                    if (length > consolidationBuffer.Length)
                    {
                        ArrayPool<byte>.Shared.Return(consolidationBuffer);
                        consolidationBuffer = ArrayPool<byte>.Shared.Rent(length);
                    }
                    line.CopyTo(consolidationBuffer);
                    return consolidationBuffer.AsMemory()[..length];
                }

                if (isComplete)
                {
                    // Completion and pool return happen only once, so every later call simply
                    // returns null.
                    if (!haveCleanedUp)
                    {
                        ArrayPool<byte>.Shared.Return(consolidationBuffer);
                        await reader.CompleteAsync().ConfigureAwait(false);
                        haveCleanedUp = true;
                    }
                    return null;
                }

                if (isInitial)
                {
                    isInitial = false;
                }
                else
                {
                    // This consumes everything before the unread remainder and marks the remainder
                    // as fully examined. As a result, the next ReadAsync waits for new bytes
                    // instead of returning the same incomplete line again.
                    reader.AdvanceTo(buffer.Start, buffer.End);
                }

                var result = await reader.ReadAsync().ConfigureAwait(false);
                buffer = result.Buffer;
                isComplete = result.IsCompleted;
            }
        }
    }
}
