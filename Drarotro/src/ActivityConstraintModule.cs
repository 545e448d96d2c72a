/*
 * Structural comparison, hashing and equality of ActivityConstraint, called from the union's
 * CompareTo / GetHashCode / Equals: cases order by tag, then by the case's item.
 */
using System.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Drarotro
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ActivityConstraintModule
    {
        /// <summary>The item a case carries, or null for AsSoonAsPossible / AsLateAsPossible.</summary>
        private static object Item(ActivityConstraint constraint) => constraint switch
        {
            ActivityConstraint.StartOn c => c.item,
            ActivityConstraint.FinishOn c => c.item,
            ActivityConstraint.MandatoryStart c => c.item,
            ActivityConstraint.MandatoryFinish c => c.item,
            ActivityConstraint.EarlyDate c => c.item,
            ActivityConstraint.LateDate c => c.item,
            _ => null,
        };

        /// <summary>
        /// Different cases order by tag alone and their items are never compared. Items of the same
        /// case go through F# generic comparison with comp.
        /// </summary>
        internal static int compare_with(IComparer comp, ActivityConstraint a, ActivityConstraint b, Unit unitVar) =>
            a.Tag != b.Tag ? a.Tag.CompareTo(b.Tag) : GenericComparisonWithComparerIntrinsic(comp, Item(a), Item(b));

        /// <summary>
        /// Uses F#'s LanguagePrimitives.GenericComparer.
        /// </summary>
        internal static int compare(ActivityConstraint a, ActivityConstraint b, Unit unitVar) =>
            compare_with(LanguagePrimitives.GenericComparer, a, b, unitVar);

        internal static int hash_with(IEqualityComparer comp, ActivityConstraint a, Unit unitVar)
        {
            object item = Item(a);
            int tag = a.Tag;
            // A case without an item hashes to its tag. Otherwise the tag is mixed in: for tag 2,
            // (2 << 6) + (2 >> 2) is 128, giving -1640531527 + itemHash + 128.
            return item == null ? tag : -1640531527 + (GenericHashWithComparerIntrinsic(comp, item) + ((tag << 6) + (tag >> 2)));
        }

        /// <summary>
        /// Tags must match before the items are compared with the given comparer.
        /// </summary>
        internal static bool equals_with(ActivityConstraint a, ActivityConstraint b, IEqualityComparer comp, Unit unitVar) =>
            a.Tag == b.Tag && GenericEqualityWithComparerIntrinsic(comp, Item(a), Item(b));

        /// <summary>
        /// Same test with F# ER equality and no comparer passed.
        /// </summary>
        internal static bool equals(ActivityConstraint a, ActivityConstraint b, Unit unitVar) =>
            a.Tag == b.Tag && GenericEqualityERIntrinsic(Item(a), Item(b));
    }
}
