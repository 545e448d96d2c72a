/*
 * Turns the set of unique, counted id and name pairs into an indexed view that code can rank and
 * search. ActivityStringsSet builds an instance, and this view keeps using that set's byte
 * buffers: the lowercased copy is used for searching, and the copy that keeps the original case is
 * used for decoding. An index runs from 0 to the number of distinct pairs minus one and is the
 * same in the idAndNameBytes, counts and OrderedIndices arrays.
 */
using System.Text;

namespace Drarotro.Cs
{
    /// <summary>
    /// Locates one stored entry: the id bytes, a zero byte, then the name bytes, at bufferOffset
    /// within buffer number bufferIdx. The length includes the separator.
    /// </summary>
    readonly record struct ActivityIdAndNameBytes(int bufferOffset, short bufferIdx, short length);

    public class ActivityStringsSortedList
    {
        readonly Encoding encoding;
        readonly ActivityStringsSet set;
        readonly ActivityIdAndNameBytes[] idAndNameBytes;
        readonly int[] counts;
        /// <summary>
        /// Holds every index ordered from the highest count to the lowest.
        /// </summary>
        readonly int[] orderedIndices;

        internal ActivityStringsSortedList(Encoding encoding, ActivityStringsSet set, ActivityIdAndNameBytes[] idAndNameBytes, int[] counts, int[] orderedIndices)
        {
            this.encoding = encoding;
            this.set = set;
            this.idAndNameBytes = idAndNameBytes;
            this.counts = counts;
            this.orderedIndices = orderedIndices;
        }

        public IEnumerable<int> OrderedIndices => orderedIndices;

        public string AllocateActivityId(int index)
        {
            var (bufferOffset, bufferIdx, itemLength) = idAndNameBytes[index];
            var item = set.casedBuffers[bufferIdx].AsSpan(bufferOffset, itemLength);
            // The first zero byte is always the separator, because Add drops zero bytes from both
            // the id and the name before storing them.
            var middle = item.IndexOf((byte) 0);
            return encoding.GetString(item[..middle]);
        }

        public string AllocateActivityName(int index)
        {
            var (bufferOffset, bufferIdx, itemLength) = idAndNameBytes[index];
            var item = set.casedBuffers[bufferIdx].AsSpan(bufferOffset, itemLength);
            var middle = item.IndexOf((byte) 0);
            // Skips the separator. A pair whose name is empty decodes to an empty string.
            return encoding.GetString(item[(middle + 1)..]);
        }

        public int GetCount(int index) => counts[index];

        /// <summary>
        /// Invokes <paramref name="foundIndices"/>.<see cref="List{T}.Add"/> on each index that passes the search. Only
        /// UTF 8 encoded ASCII alphabetical characters are searched against (and the comparison is case insensitive).
        /// This choice is made to constraint which letters can be found - but searching becomes easier.
        /// </summary>
        /// <param name="searchText">The text to search for</param>
        /// <param name="foundIndices">where the indices that are found get passed to</param>
        public void Search(string searchText, List<int> foundIndices)
        {
            var asBytes = encoding.GetBytes(searchText);

            // lowercase it
            for (var i = 0; i < asBytes.Length; i++)
            {
                var val = asBytes[i];
                // The unsigned cast makes bytes below 'A' wrap to large values, so a single
                // comparison tests the range A to Z. For example, "Ab" becomes "ab" because 65
                // maps to 97, and '@' (64) wraps and is left unchanged.
                if ((uint) (val - 'A') <= 'Z' - 'A')
                {
                    asBytes[i] = (byte) (val + 32);
                }
            }

            for (var i = 0; i < idAndNameBytes.Length; i++)
            {
                var (bufferOffset, bufferIdx, itemLength) = idAndNameBytes[i];
                // This scans the lowercased buffers in storage order, not in count order. A match
                // can span the zero separator only if the search bytes contain a zero.
                var idAndName = set.buffers[bufferIdx].AsSpan(bufferOffset, itemLength);
                if (idAndName.IndexOf(asBytes) >= 0)
                {
                    foundIndices.Add(i);
                }
            }
        }
    }
}
