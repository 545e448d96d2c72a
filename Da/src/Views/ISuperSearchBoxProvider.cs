/*
 * The contract of Da's search box: a provider gives, for a search text, the handles of what
 * matches (which a box then shows) and what kind of handles they are.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Da.Views
{
    public enum SuperSearchProvidedHandleTypes
    {
        /// <summary>Absolute row ids of a list box's nodes.</summary>
        IsNodeAbsoluteListBoxIds,
        /// <summary>Indices into a sorted list of milestone ids and names.</summary>
        Milestones,
    }

    public interface ISuperSearchBoxProvider
    {
        /// <summary>
        /// The matching handles, their count, their kind, and the search text and operation id
        /// handed in (so a box drops answers to searches it has moved past).
        /// </summary>
        ValueTask<(IEnumerable<int>, int, SuperSearchProvidedHandleTypes, string, TOperationId)> GetFilteredInHandles<TOperationId>(string searchText, TOperationId operationId);
    }
}
