/*
 * Assigns each distinct activity id a sequence number based on the order it was first added, so
 * later lookups by raw bytes return that number. Ids are stored one after another in one growable
 * byte buffer, and each dictionary key holds only an offset and length into it. Lookups copy the
 * probe bytes just past the stored data and let the content comparer match them. This works
 * because Add keeps at least 65536 spare bytes at the end of the buffer.
 */
using System.Runtime.InteropServices;

namespace Drarotro.Cs
{
    readonly record struct ActivityIdBytes(int bufferOffset, int length);

    /// <summary>
    /// This class accumulates activity ids ensuring no duplicate ids are tracked. To avoid creation of many immutable
    /// strings, and to improve visitation performance, each id is stored contiguously in one byte buffer. A dictionary
    /// is also built where each thing in the dictionary is the offset and length of an id into this contiguous byte
    /// buffer and the value of each thing is a unique sequence number.
    /// </summary>
    public class ActivityIdSet : IEqualityComparer<ActivityIdBytes>
    {
        readonly Dictionary<ActivityIdBytes, int> indices;
        byte[] buffer;
        int bufferOffset;
        const int BufferSizeIncrement = 65536;
        const int MaxBufferSize = 1_073_741_824;

        public ActivityIdSet()
        {
            indices = new Dictionary<ActivityIdBytes, int>(comparer: this);
            buffer = new byte[2 * BufferSizeIncrement];
            bufferOffset = 0;
        }

        public void Add(ReadOnlySpan<byte> id)
        {
            // Keeping 65536 bytes spare beyond the new id leaves the room that TryGetIndex writes
            // into without checking. The buffer starts at 131072 bytes and doubles up to 2^30, and
            // beyond that every Add throws.
            if (bufferOffset + id.Length + BufferSizeIncrement > buffer.Length)
            {
                if (2 * buffer.Length <= MaxBufferSize)
                {
                    Array.Resize(ref buffer, 2 * buffer.Length);
                }
                else
                {
                    throw new InvalidOperationException("out of space");
                }
            }

            // The copy comes before the duplicate check. A rejected id leaves bytes past
            // bufferOffset that the next write overwrites.
            id.CopyTo(buffer.AsSpan(bufferOffset));

            var key = new ActivityIdBytes(bufferOffset, id.Length);
            ref var index = ref CollectionsMarshal.GetValueRefOrAddDefault(indices, key, out var exists);

            if (exists)
            {
                throw new InvalidOperationException("cannot add the same id twice");
            }

            // The new key is already counted, so Count - 1 gives 0, 1, 2 and so on in insertion
            // order.
            index = indices.Count - 1;
            bufferOffset += id.Length;
        }

        public int Count => this.indices.Count;

        public int? TryGetIndex(ReadOnlySpan<byte> id)
        {
            // The probe is written at bufferOffset without advancing it, so it is temporary and is
            // replaced by the next Add or lookup.
            id.CopyTo(buffer.AsSpan(bufferOffset));
            var key = new ActivityIdBytes(bufferOffset, id.Length);
            return indices.TryGetValue(key, out var index) ? index : null;
        }

        bool IEqualityComparer<ActivityIdBytes>.Equals(ActivityIdBytes x, ActivityIdBytes y)
        {
            // Keys store offsets, not arrays, so they stay valid after Array.Resize replaces the
            // buffer.
            var xId = buffer.AsSpan(x.bufferOffset, x.length);
            var yId = buffer.AsSpan(y.bufferOffset, y.length);
            return xId.SequenceEqual(yId);
        }

        int IEqualityComparer<ActivityIdBytes>.GetHashCode(ActivityIdBytes obj)
        {
            var hc = new HashCode();
            var objId = buffer.AsSpan(obj.bufferOffset, obj.length);
            hc.AddBytes(objId);
            return hc.ToHashCode();
        }
    }
}
