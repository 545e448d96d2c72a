/*
 * UtilFs.Collections.TypedIndexArray: an array indexed by one kind of id (activity, relationship,
 * calendar, ...). rawArrayUnsafe is the array itself, shared, not copied; equality is structural.
 */
using System.Collections;
using Microsoft.FSharp.Core;

namespace UtilFs.Collections
{
    /// <summary>
    /// Equality compares element by element through F#'s generic equality, so two instances over
    /// distinct arrays with equal contents are equal and hash alike.
    /// </summary>
    public sealed class TypedIndexArray<T> : System.IEquatable<TypedIndexArray<T>>, IStructuralEquatable
    {
        /// <summary>
        /// Writes through this field or the indexer change the very array the constructor received,
        /// so every holder of that array sees them.
        /// </summary>
        public readonly T[] rawArrayUnsafe;

        public TypedIndexArray(T[] array)
        {
            rawArrayUnsafe = array;
        }

        /// <summary>
        /// One shared instance per T; its zero-length array makes any index throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static TypedIndexArray<T> Empty { get; } = new TypedIndexArray<T>(System.Array.Empty<T>());

        public T this[int index]
        {
            get => rawArrayUnsafe[index];
            set => rawArrayUnsafe[index] = value;
        }

        public bool Equals(object other, IEqualityComparer comparer) =>
            other is TypedIndexArray<T> that && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comparer, rawArrayUnsafe, that.rawArrayUnsafe);

        public int GetHashCode(IEqualityComparer comparer) =>
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comparer, rawArrayUnsafe);

        /// <summary>
        /// Uses F#'s equivalence-relation equality, under which NaN elements equal themselves.
        /// </summary>
        public bool Equals(TypedIndexArray<T> other) =>
            other is not null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(rawArrayUnsafe, other.rawArrayUnsafe);

        public override bool Equals(object obj) => obj is TypedIndexArray<T> that && Equals(that);

        /// <summary>
        /// Hashes with F#'s default generic comparer so instances that Equals calls equal get equal
        /// codes.
        /// </summary>
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
}
