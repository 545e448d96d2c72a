/*
 * The early-date constraint of an activity (start or finish on or after a date), the sibling of
 * LateDateConstraint; ActivityConstraint.EarlyDate and LateDate carry it.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Drarotro
{
    public abstract record EarlyDateConstraint : IComparable<EarlyDateConstraint>, IComparable, IStructuralComparable
    {
        public sealed record StartOnOrAfter(DateTime Item) : EarlyDateConstraint;

        public sealed record FinishOnOrAfter(DateTime Item) : EarlyDateConstraint;

        public static EarlyDateConstraint NewStartOnOrAfter(DateTime item) => new StartOnOrAfter(item);

        public static EarlyDateConstraint NewFinishOnOrAfter(DateTime item) => new FinishOnOrAfter(item);

        /// <summary>
        /// StartOnOrAfter is 0 and FinishOnOrAfter is 1.
        /// </summary>
        public int Tag => this is FinishOnOrAfter ? 1 : 0;

        internal DateTime Date => this switch
        {
            StartOnOrAfter s => s.Item,
            FinishOnOrAfter f => f.Item,
            _ => throw new InvalidOperationException("unknown case"),
        };

        /// <summary>
        /// A null other sorts first. The tag decides before the date, so every StartOnOrAfter
        /// precedes every FinishOnOrAfter whatever its date.
        /// </summary>
        public int CompareTo(EarlyDateConstraint other) =>
            other is null ? 1 : Tag != other.Tag ? Tag.CompareTo(other.Tag) : Date.CompareTo(other.Date);

        public int CompareTo(object obj) => CompareTo((EarlyDateConstraint)obj);

        /// <summary>
        /// The comparer is ignored. A non-EarlyDateConstraint obj throws on the cast; a null obj
        /// compares as null and gives 1.
        /// </summary>
        public int CompareTo(object obj, IComparer comparer) => CompareTo((EarlyDateConstraint)obj);
    }
}
