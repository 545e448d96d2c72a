/*
 * Deduplicates activity id and name pairs case-insensitively for ASCII letters and counts how
 * often each pair is added. Each pair is written twice at the same offset: once lowercased in
 * buffers, which serve as the dictionary key content, and once with its original case in
 * casedBuffers, which are used for display. Both copies always share the same buffer index, offset
 * and length. Add writes the new bytes on approval past the end of the stored data and moves the
 * write position forward only when the dictionary had no equal entry. A repeated pair therefore
 * costs no storage and is overwritten by the next write. AddRange merges another set the same way,
 * and BuildSortedList takes a snapshot of the result.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Drarotro.Cs
{
    /// <summary>
    /// This class accumulates activity id's and counts occurrences of them. It also accumulates the assigned names and
    /// compacts them so that each distinct id and name pair is stored only once in this accumulator.
    /// This class will accumulate things into buffers that are allocated on-demand to avoid the LOH problem where some
    /// very large contiguous buffer needs to be pre-allocated. Once all activity id's and assigned names have been
    /// accumulated, call <see cref="BuildSortedList"/> to build an instance of <see cref="ActivityStringsSortedList"/>,
    /// which can then be considered as being immutable.
    /// </summary>
    public class ActivityStringsSet : IEqualityComparer<ActivityIdAndNameBytes>
    {
        /// <summary>
        /// Keys are compared by the bytes they point to, through this class's comparer, so two keys
        /// at different offsets are equal when their lowercased content matches.
        /// </summary>
        readonly Dictionary<ActivityIdAndNameBytes, int> counts;

        internal readonly byte[][] buffers;
        int currBufferIdx;
        byte[] currBuffer;
        /// <summary>
        /// The write position in the current buffer; bytes past it are scratch space.
        /// </summary>
        int currBufferOffset;

        /// <summary>
        /// Parallel to buffers. Each slot has the same length and offsets as the buffer in the same
        /// slot, but keeps the original letter case.
        /// </summary>
        internal readonly byte[][] casedBuffers;
        byte[] currCasedBuffer;

        const int InitialBufferSize = 65536;

        /// <summary>
        /// Equal to 2^28. A buffer doubles from 65536 up to this size, and after that a new
        /// 65536-byte buffer opens in the next slot.
        /// </summary>
        const int MaxBufferSize = 268435456;

        public ActivityStringsSet()
        {
            this.counts = new Dictionary<ActivityIdAndNameBytes, int>(this);
            this.buffers = new byte[256][];

            this.buffers[0] = new byte[InitialBufferSize];
            this.buffers[1] = new byte[InitialBufferSize];
            // Filling starts at slot 1, so no key ever refers to slot 0, and casedBuffers[0] stays
            // null.
            this.currBufferIdx = 1;
            this.currBuffer = this.buffers[1];
            this.currBufferOffset = 0;

            this.casedBuffers = new byte[256][];
            this.casedBuffers[1] = new byte[InitialBufferSize];
            this.currCasedBuffer = casedBuffers[1];
        }

        /// <summary>
        /// Adds a name, and constructs a properly case preserved key.
        /// </summary>
        /// <param name="id"/>
        /// <param name="name"/>
        public void Add(ReadOnlySpan<byte> id, ReadOnlySpan<byte> name)
        {
            // One extra byte is needed for the zero separator. For example, at offset 65530 an id
            // of 4 bytes and a name of 3 bytes need 65538 bytes, so a 65536-byte buffer doubles to
            // 131072.
            if (currBufferOffset + id.Length + name.Length + 1 > currBuffer.Length)
            {
                if (2 * currBuffer.Length <= MaxBufferSize)
                {
                    // Array.Resize keeps the stored bytes at the same offsets, so existing keys
                    // stay valid once the slot is updated. The cased buffer grows in step so its
                    // offsets match.
                    Array.Resize(ref currBuffer, 2 * currBuffer.Length);
                    buffers[currBufferIdx] = currBuffer;
                    Array.Resize(ref currCasedBuffer, 2 * currCasedBuffer.Length);
                    casedBuffers[currBufferIdx] = currCasedBuffer;
                }
                else
                {
                    this.currBuffer = new byte[InitialBufferSize];
                    this.currBufferIdx++;
                    this.buffers[currBufferIdx] = currBuffer;
                    currBufferOffset = 0;

                    this.currCasedBuffer = new byte[InitialBufferSize];
                    this.casedBuffers[currBufferIdx] = currCasedBuffer;
                }
            }

            var currBufferOffsetLocal = currBufferOffset;
            // Zero bytes are dropped so that the separator stays unique. This flag tells the cased
            // copy to drop them too, which keeps both copies the same length.
            var idHasZeroBytes = false;
            foreach (var b in id)
            {
                if (b > 0)
                {
                    currBuffer[currBufferOffsetLocal++] = b switch
                    {
                        >= (byte) 'A' and <= (byte) 'Z' => (byte) (b + 32),
                        var _ => b,
                    };
                }
                else
                {
                    idHasZeroBytes = true;
                }
            }
            currBuffer[currBufferOffsetLocal++] = 0;

            var nameHasZeroBytes = false;
            foreach (var b in name)
            {
                if (b > 0)
                {
                    currBuffer[currBufferOffsetLocal++] = b switch
                    {
                        >= (byte) 'A' and <= (byte) 'Z' => (byte) (b + 32),
                        var _ => b,
                    };
                }
                else
                {
                    nameHasZeroBytes = true;
                }
            }

            // The length counts only the bytes actually written. For example, an id "A1" with a
            // name "Pump" gives 2 + 1 + 4 = 7.
            var key = new ActivityIdAndNameBytes(currBufferOffset, (short) currBufferIdx, (short) (currBufferOffsetLocal - currBufferOffset));
            // If an equal pair already exists, the reference points at its count. The new key is
            // stored only when exists is false.
            ref var count = ref CollectionsMarshal.GetValueRefOrAddDefault(counts, key, out var exists);
            ++count;

            if (!exists)
            {
                // The cased copy is written only for a new pair, so the casing of the first
                // occurrence is the one kept. "ABC"/"Pump" followed by "abc"/"PUMP" keeps
                // "ABC"/"Pump" with a count of 2.
                currBufferOffsetLocal = currBufferOffset;
                if (idHasZeroBytes)
                {
                    foreach (var b in id)
                    {
                        if (b > 0)
                        {
                            currCasedBuffer[currBufferOffsetLocal++] = b;
                        }
                    }
                }
                else
                {
                    id.CopyTo(currCasedBuffer.AsSpan(currBufferOffsetLocal));
                    currBufferOffsetLocal += id.Length;
                }
                currCasedBuffer[currBufferOffsetLocal++] = 0;

                if (nameHasZeroBytes)
                {
                    foreach (var b in name)
                    {
                        if (b > 0)
                        {
                            currCasedBuffer[currBufferOffsetLocal++] = b;
                        }
                    }
                }
                else
                {
                    name.CopyTo(currCasedBuffer.AsSpan(currBufferOffsetLocal));
                }

                // Advancing only here leaves a duplicate's lowercased bytes as scratch space for
                // the next write.
                currBufferOffset += key.length;
            }
        }

        /// <summary>
        /// Stores an entry that is already encoded, with its separator, and adds count instead of
        /// 1. It uses the same approach as Add: write first, then commit only when the entry is
        /// new.
        /// </summary>
        void AddEncoded(ReadOnlySpan<byte> idAndName, ReadOnlySpan<byte> casedIdAndName, int count)
        {
            if (currBufferOffset + idAndName.Length > currBuffer.Length)
            {
                if (2 * currBuffer.Length <= MaxBufferSize)
                {
                    Array.Resize(ref currBuffer, 2 * currBuffer.Length);
                    buffers[currBufferIdx] = currBuffer;
                    Array.Resize(ref currCasedBuffer, 2 * currCasedBuffer.Length);
                    casedBuffers[currBufferIdx] = currCasedBuffer;
                }
                else
                {
                    this.currBuffer = new byte[InitialBufferSize];
                    this.currBufferIdx++;
                    this.buffers[currBufferIdx] = currBuffer;
                    currBufferOffset = 0;

                    this.currCasedBuffer = new byte[InitialBufferSize];
                    this.casedBuffers[currBufferIdx] = currCasedBuffer;
                }
            }

            idAndName.CopyTo(currBuffer.AsSpan(currBufferOffset));

            var key = new ActivityIdAndNameBytes(currBufferOffset, (short) currBufferIdx, (short) idAndName.Length);
            ref var tableCount = ref CollectionsMarshal.GetValueRefOrAddDefault(counts, key, out var exists);
            tableCount += count;

            if (!exists)
            {
                casedIdAndName.CopyTo(currCasedBuffer.AsSpan(currBufferOffset));
                currBufferOffset += key.length;
            }
        }

        public void AddRange(ActivityStringsSet other)
        {
            // The other set's keys are read through its own buffers. Pairs that match existing
            // entries only add their counts, and this set's casing wins.
            foreach (var (idAndName, count) in other.counts)
            {
                var (bufferOffset, bufferIdx, length) = idAndName;
                var idAndNameSpan = other.buffers[bufferIdx].AsSpan(bufferOffset, length);
                var casedIdAndNameSpan = other.casedBuffers[bufferIdx].AsSpan(bufferOffset, length);

                AddEncoded(idAndNameSpan, casedIdAndNameSpan, count);
            }
        }

        public ActivityStringsSortedList BuildSortedList(CancellationToken token, Encoding encoding, bool clearUnneededStorage)
        {
            token.ThrowIfCancellationRequested();

            var numItems = this.counts.Count;
            var idAndNameBytes = new ActivityIdAndNameBytes[numItems];
            var counts = new int[numItems];

            uint i = 0;
            // The position in this enumeration becomes the public index for each pair. The sorted
            // list and its callers depend on that index.
            foreach (var (idAndName, count) in this.counts)
            {
                idAndNameBytes[i] = idAndName;
                counts[i] = count;
                ++i;
            }

            // free up
            if (clearUnneededStorage)
            {
                // Only the dictionary is released. The buffers stay referenced because the
                // returned list reads them through this instance.
                this.counts.Clear();
            }

            var orderedIndices = new int[numItems];
            DataProcessing.FillIncreasing(orderedIndices, 0);

            var orderedByCount = new int[numItems];
            Array.Copy(counts, orderedByCount, counts.Length);
            token.ThrowIfCancellationRequested();
            // Array.Sort(keys, items) moves the indices along with their counts into ascending
            // order, and reversing then puts the highest count first. For example, counts 3, 1, 5
            // at indices 0, 1, 2 become 2, 0, 1. Ties come out in no defined order.
            Array.Sort(orderedByCount, orderedIndices);
            Array.Reverse(orderedIndices);

            return new ActivityStringsSortedList(encoding, this, idAndNameBytes, counts, orderedIndices);
        }

        bool IEqualityComparer<ActivityIdAndNameBytes>.Equals(ActivityIdAndNameBytes x, ActivityIdAndNameBytes y)
        {
            // Equality uses the lowercased copies, which is what makes deduplication ignore ASCII
            // case.
            var xIdAndName = buffers[x.bufferIdx].AsSpan(x.bufferOffset, x.length);
            var yIdAndName = buffers[y.bufferIdx].AsSpan(y.bufferOffset, y.length);
            return xIdAndName.SequenceEqual(yIdAndName);
        }

        int IEqualityComparer<ActivityIdAndNameBytes>.GetHashCode(ActivityIdAndNameBytes obj)
        {
            var hc = new HashCode();
            // The hash covers the same bytes that Equals compares, so equal keys always hash the
            // same.
            var objIdAndName = buffers[obj.bufferIdx].AsSpan(obj.bufferOffset, obj.length);
            hc.AddBytes(objIdAndName);
            return hc.ToHashCode();
        }
    }
}
