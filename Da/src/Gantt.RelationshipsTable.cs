/*
 * Fills a relationship table for one chosen activity, then mirrors its rows into a slim Gantt
 * control. SetRowsForSelectedActivity copies the activity's predecessor or successor relationships
 * from the unified network into a reusable buffer and sorts them by the first schedule's activity
 * ordinals. It writes one row per relationship, plus an int.MinValue row for the selected activity
 * itself, and repeat links to the same activity get negated ids. UpdateGanttSlimControlRows must
 * run after it, because it reads currentActId and turns each row id back into an activity id, or
 * into the activity's Gantt row id when isUsingWbs is set, keeping the sign. ReadOnlyHashSet wraps a
 * HashSet and returns a fresh copy on every change, and BuiltInActivityFilter is a fieldless union
 * of nine filter cases.
 */
using Controls;
using Da.Views;
using Microsoft.FSharp.Core;
using Drarotro;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Xml.Linq;

namespace Da {
    public static partial class Gantt {
        public partial class RelationshipsTableManager : ISuperGridBoxDataSource {
            /// <summary>
            /// Rebuilds the table rows for actId and records actId for UpdateGanttSlimControlRows.
            /// isShowingPreds chooses between predecessors and successors. Each row id is the
            /// relationship's id, which UpdateGanttSlimControlRows uses as an index into
            /// network.rels. The selected activity's own row carries int.MinValue and goes last
            /// when showing predecessors and first when showing successors, so the activity's row
            /// follows its predecessors and precedes its successors.
            /// </summary>
            public void SetRowsForSelectedActivity(int actId) {
                // All three buffers are shared fields reused on every call, so they are cleared
                // first; otherwise rows and the repeat check would carry over from the previously
                // selected activity.
                relsSortBuf.Clear();
                controllerRowsBuf.Clear();
                relatedActIdsWithRow.Clear();

                // Without a dataset the method throws below, after the buffers are cleared but
                // before the controller's rows are touched, so the table keeps its previous rows.
                if (partitionedDataset.IsSome) {
                    var dataset = partitionedDataset.Value;
                    var network = dataset.dataset.schedule.data.network;
                    // Sorting uses the activity ordinals of the first schedule in the set, indexed
                    // by activity id.
                    var ordinals = dataset.dataset.snapshots.rawArrayUnsafe[0].activityOrdinals;

                    if (isShowingPreds) {
                        // The handle for actId gives the start and count of this activity's block
                        // of predecessor relationships inside predRels.
                        var handle = network.predHandles.rawArrayUnsafe[actId];
                        var rels = network.predRels.rawArrayUnsafe.AsSpan();
                        var slice = rels.Slice(handle.start, handle.count);

                        for (int i = 0; i < slice.Length; i++) {
                            var rel = slice[i];
                            relsSortBuf.Add(rel);
                        }

                        // Orders by the predecessor's ordinal, then its id, then relType, using
                        // tuple CompareTo. Example: a link to activity 40 (ordinal 3) and two
                        // links to activity 12 (ordinal 7) come out with 40 first, then both links
                        // to 12 side by side in relType order.
                        relsSortBuf.Sort(
                            (rel1, rel2) => {
                                (int ordinal, int id, RelationshipType ty) comp1 = (ordinals.rawArrayUnsafe[rel1.predId], rel1.predId, rel1.relType);
                                (int ordinal, int id, RelationshipType ty) comp2 = (ordinals.rawArrayUnsafe[rel2.predId], rel2.predId, rel2.relType);
                                return comp1.CompareTo(comp2);
                            }
                        );

                        foreach (var rel in relsSortBuf) {
                            // relatedActIdsWithRow.Add returning false means this predecessor already has
                            // a row. Because of the sort, the first link to an activity keeps a
                            // positive id and every later link to it is negated. Example: sorted
                            // relationship ids 5, 9, 2, where 9 and 2 both point at activity 12,
                            // give rows 5, 9, -2.
                            bool isRepeatLink = !relatedActIdsWithRow.Add(rel.predId);
                            int idSign = isRepeatLink ? -1 : 1;
                            int rowId = idSign * rel.id;

                            // Only the first constructor argument varies per row; it is the signed
                            // id that UpdateGanttSlimControlRows decodes.
                            controllerRowsBuf.Add(
                                new SuperListBoxItem(rowId, "", -1, 0, false, false, false, false, false)
                            );
                        }

                        // Marker row for the selected activity, placed after all its predecessors.
                        controllerRowsBuf.Add(
                            new SuperListBoxItem(int.MinValue, "", -1, 0, false, false, false, false, false)
                        );
                    } else {
                        // In successor mode the marker row goes first, above the successors.
                        controllerRowsBuf.Add(
                            new SuperListBoxItem(int.MinValue, "", -1, 0, false, false, false, false, false)
                        );

                        // Same steps as the predecessor branch, but reading succHandles and
                        // succRels.
                        var handle = network.succHandles.rawArrayUnsafe[actId];
                        var rels = network.succRels.AsSpan();
                        var slice = rels.Slice(handle.start, handle.count);

                        for (int i = 0; i < slice.Length; i++) {
                            var rel = slice[i];
                            relsSortBuf.Add(rel);
                        }

                        // Orders by the successor's ordinal, then its id, then relType.
                        relsSortBuf.Sort(
                            (rel1, rel2) => {
                                (int ordinal, int id, RelationshipType ty) comp1 = (ordinals.rawArrayUnsafe[rel1.succId], rel1.succId, rel1.relType);
                                (int ordinal, int id, RelationshipType ty) comp2 = (ordinals.rawArrayUnsafe[rel2.succId], rel2.succId, rel2.relType);
                                return comp1.CompareTo(comp2);
                            }
                        );

                        foreach (var rel in relsSortBuf) {
                            // Repeat detection is keyed on succId here, so a second link to the
                            // same successor gets a negated id.
                            bool isRepeatLink = !relatedActIdsWithRow.Add(rel.succId);
                            int idSign = isRepeatLink ? -1 : 1;
                            int rowId = idSign * rel.id;

                            controllerRowsBuf.Add(
                                new SuperListBoxItem(rowId, "", -1, 0, false, false, false, false, false)
                            );
                        }
                    }
                } else {
                    // Callers must set partitionedDataset before selecting an activity.
                    throw new Exception("can't call this before setting dataset");
                }

                // The controller's rows are replaced in one pass, only after the whole buffer is
                // built.
                this.controller.Rows.Clear();
                this.controller.Rows.AddRange(controllerRowsBuf);
                // Stored so UpdateGanttSlimControlRows knows which activity the int.MinValue row
                // stands for.
                this.currentActId = FSharpValueOption<int>.NewValueSome(actId);
            }

            /// <summary>
            /// Rebuilds the slim Gantt from the table's current rows, so it must follow
            /// SetRowsForSelectedActivity, and it throws if either the dataset or the selected
            /// activity is missing. Each row id becomes an activity id, or its Gantt row id when
            /// isUsingWbs is set. The sign is kept, so repeat rows stay negative in the Gantt too.
            /// </summary>
            public void UpdateGanttSlimControlRows() {
                if (partitionedDataset.IsSome && currentActId.IsSome) {
                    var partitioned = partitionedDataset.Value;
                    var actId = currentActId.Value;
                    // Both lookups come from wbsUnificationTree. An activity's segment gives in Item1
                    // the index of its first row id in the flattened activity row ids.
                    var activityRowIds = wbsUnificationTree.flattenedActivityRowIds;
                    var activitySegments = wbsUnificationTree.activityRowSegments;

                    // This is the rels array whose indexes SetRowsForSelectedActivity stored as
                    // row ids. Positive rows index it directly, and negative rows index it by
                    // their negation.
                    var rels = partitioned.dataset.schedule.data.network.rels;
                    ganttRowIds.Clear();
                    tableRowIds.Clear();
                    // tableRowIds receives the controller's row ids, and ganttRowIds receives the
                    // mapped values, one per row in the same order.
                    controller.Rows.CollectOrderedIds(tableRowIds);

                    if (isShowingPreds) {
                        foreach (var row in tableRowIds) {
                            // The int.MinValue arms must come before the < 0 arms. int.MinValue is
                            // also negative, and negating it overflows back to int.MinValue, which
                            // cannot serve as an index. Example without WBS: rows 5, 9, -2,
                            // int.MinValue, with rels[5] pointing at 40, rels[9] and rels[2] both
                            // pointing at 12, and actId 30, give 40, 12, -12, 30.
                            ganttRowIds.Add(
                                row switch {
                                    int.MinValue when isUsingWbs =>
                                        activityRowIds[activitySegments.rawArrayUnsafe[actId].Item1],
                                    int.MinValue =>
                                        actId,
                                    >= 0 when isUsingWbs =>
                                        activityRowIds[activitySegments.rawArrayUnsafe[rels.rawArrayUnsafe[row].predId].Item1],
                                    >= 0 =>
                                        rels.rawArrayUnsafe[row].predId,
                                    < 0 when isUsingWbs =>
                                        -1 * activityRowIds[activitySegments.rawArrayUnsafe[rels.rawArrayUnsafe[-row].predId].Item1],
                                    < 0 =>
                                        -1 * rels.rawArrayUnsafe[-row].predId
                                }
                            );
                        }
                    } else {
                        // Mirror of the predecessor mapping, reading succId instead of predId,
                        // with the same arm order for the same reason.
                        foreach (var row in tableRowIds) {
                            ganttRowIds.Add(
                                row switch {
                                    int.MinValue when isUsingWbs =>
                                        activityRowIds[activitySegments.rawArrayUnsafe[actId].Item1],
                                    int.MinValue =>
                                        actId,
                                    >= 0 when isUsingWbs =>
                                        activityRowIds[activitySegments.rawArrayUnsafe[rels.rawArrayUnsafe[row].succId].Item1],
                                    >= 0 =>
                                        rels.rawArrayUnsafe[row].succId,
                                    < 0 when isUsingWbs =>
                                        -1 * activityRowIds[activitySegments.rawArrayUnsafe[rels.rawArrayUnsafe[-row].succId].Item1],
                                    < 0 =>
                                        -1 * rels.rawArrayUnsafe[-row].succId
                                }
                            );
                        }
                    }
                    // Old rows are cleared before the new ones are added. The table's viewport top
                    // is copied across so the Gantt starts at the same vertical offset as the
                    // table.
                    ganttSlimController.ClearRows();
                    ganttSlimController.SetViewportTopY(controller.Rows.ViewportTopY);
                    ganttSlimController.AddRows(ganttRowIds);
                } else {
                    throw new Exception("cannot call when either partitionedDataset or currentActId is missing");
                }
            }

            /// <summary>
            /// Only forwards to the table controller's Refresh; the Gantt rows are not recomputed
            /// here.
            /// </summary>
            public void Refresh() {
                this.controller.Refresh();
            }
        }

        [Serializable]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
        public partial class ReadOnlyHashSet<T>
            : IEquatable<ReadOnlyHashSet<T>>, System.Collections.Generic.IEnumerable<T> {
            /// <summary>
            /// Backing set. The members shown only read it, and Add and Remove work on copies.
            /// </summary>
            internal System.Collections.Generic.HashSet<T> inner;
            internal System.Collections.Generic.HashSet<T> Inner => inner;

            /// <summary>
            /// Copies the whole inner set, adds to the copy and wraps it, so each call costs time
            /// proportional to the set size and leaves this instance unchanged. Adding an item that
            /// is already present still returns a new wrapper with equal contents.
            /// </summary>
            public ReadOnlyHashSet<T> Add(T item) {
                HashSet<T> copy = new HashSet<T>(this.inner);
                _ = copy.Add(item);
                return new ReadOnlyHashSet<T>(copy);
            }

            /// <summary>
            /// Uses the same copy-then-change pattern as Add; removing an absent item yields an
            /// equal copy.
            /// </summary>
            public ReadOnlyHashSet<T> Remove(T item) {
                var copy = new HashSet<T>(this.inner);
                _ = copy.Remove(item);
                return new ReadOnlyHashSet<T>(copy);
            }

            public bool Contains(T item) {
                return inner.Contains(item);
            }

            public int Count => inner.Count;

            /// <summary>
            /// Any object that is not a ReadOnlyHashSet of the same element type, including null,
            /// compares unequal.
            /// </summary>
            public override bool Equals(object other) {
                if (other is ReadOnlyHashSet<T> rohs) {
                    return ((IEquatable<ReadOnlyHashSet<T>>)this).Equals(rohs);
                }

                return false;
            }

            /// <summary>
            /// Always throws, so instances cannot be Dictionary keys or HashSet elements, and
            /// anything else that asks for a hash code fails too.
            /// </summary>
            public override int GetHashCode() {
                throw new Exception("don't use hash code");
            }

            /// <summary>
            /// Enumeration goes straight to the inner set, so the order is whatever HashSet yields.
            /// </summary>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() =>
                inner.GetEnumerator();

            System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator() =>
                inner.GetEnumerator();

            /// <summary>
            /// Two sets are equal when they have the same count and every element of this set is
            /// found in the other. With equal counts that means the same contents, as judged by the
            /// other set's comparer.
            /// </summary>
            bool IEquatable<ReadOnlyHashSet<T>>.Equals(ReadOnlyHashSet<T> other) {
                var us = Inner;
                var them = other.Inner;

                if (us.Count != them.Count) {
                    return false;
                }

                bool allFound = true;
                foreach (var item in us)
                    if (them.Contains(item)) {

                    } else {
                        allFound = false;
                    }

                return allFound;
            }
        }

        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        [Microsoft.FSharp.Core.RequireQualifiedAccess]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public sealed partial class BuiltInActivityFilter : System.IEquatable<BuiltInActivityFilter>, System.IComparable, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable, System.IComparable<BuiltInActivityFilter> {
            /// <summary>
            /// Follows the FSharp.Core layout for a union with nine fieldless cases, as its
            /// CompilationMapping attributes mark. Each case is a cached instance created with a
            /// tag from 0 to 8, and the constructor only stores that tag.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            internal BuiltInActivityFilter(int _tag) {
                this._tag = _tag;
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int _tag;
            /// <summary>
            /// Each case has a static cached instance whose tag matches the UnionCase index on its
            /// getter, and the getter returns that same instance every time.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly BuiltInActivityFilter _unique_DrivingPath = new BuiltInActivityFilter(0);
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static BuiltInActivityFilter DrivingPath {
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
                get {
                    return _unique_DrivingPath;
                }
            }
            /// <summary>
            /// The case tests compare Tag to the case number, from 0 for DrivingPath up to 8 for
            /// Complete.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsDrivingPath {
                [System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.Tag == 0;
                }
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly BuiltInActivityFilter _unique_DrivingPathFromPeriod = new BuiltInActivityFilter(1);
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static BuiltInActivityFilter DrivingPathFromPeriod {
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
                get {
                    return _unique_DrivingPathFromPeriod;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsDrivingPathFromPeriod {
                [System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.Tag == 1;
                }
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly BuiltInActivityFilter _unique_DrivingPathFromAllPeriods = new BuiltInActivityFilter(2);
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static BuiltInActivityFilter DrivingPathFromAllPeriods {
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
                get {
                    return _unique_DrivingPathFromAllPeriods;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsDrivingPathFromAllPeriods {
                [System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.Tag == 2;
                }
            }

            /// <summary>
            /// Critical, NearCritical and NonCritical take tags 3 to 5.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly BuiltInActivityFilter _unique_Critical = new BuiltInActivityFilter(3);
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static BuiltInActivityFilter Critical {
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
                get {
                    return _unique_Critical;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsCritical {
                [System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.Tag == 3;
                }
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly BuiltInActivityFilter _unique_NearCritical = new BuiltInActivityFilter(4);
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static BuiltInActivityFilter NearCritical {
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
                get {
                    return _unique_NearCritical;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsNearCritical {
                [System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.Tag == 4;
                }
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly BuiltInActivityFilter _unique_NonCritical = new BuiltInActivityFilter(5);
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static BuiltInActivityFilter NonCritical {
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)]
                get {
                    return _unique_NonCritical;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsNonCritical {
                [System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.Tag == 5;
                }
            }

            /// <summary>
            /// Unstarted, InProgress and Complete take tags 6 to 8.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly BuiltInActivityFilter _unique_Unstarted = new BuiltInActivityFilter(6);
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static BuiltInActivityFilter Unstarted {
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6)]
                get {
                    return _unique_Unstarted;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsUnstarted {
                [System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.Tag == 6;
                }
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly BuiltInActivityFilter _unique_InProgress = new BuiltInActivityFilter(7);
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static BuiltInActivityFilter InProgress {
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 7)]
                get {
                    return _unique_InProgress;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsInProgress {
                [System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.Tag == 7;
                }
            }

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly BuiltInActivityFilter _unique_Complete = new BuiltInActivityFilter(8);
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static BuiltInActivityFilter Complete {
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 8)]
                get {
                    return _unique_Complete;
                }
            }
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsComplete {
                [System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.Tag == 8;
                }
            }

            /// <summary>
            /// Exposes _tag. Every Is property reads through it, so each case needs its own tag
            /// number and a matching test.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Tag {
                [System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this._tag;
                }
            }

            /// <summary>
            /// Feeds the DebuggerDisplay attribute on the class by rendering the value through
            /// FSharp.Core printf structured formatting.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            [System.Runtime.CompilerServices.SpecialName]
            internal object __DebugDisplay() {
                Microsoft.FSharp.Core.FSharpFunc<BuiltInActivityFilter, string> formatter =
                    Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
                        Microsoft.FSharp.Core.FSharpFunc<BuiltInActivityFilter, string>
                    >(
                        new Microsoft.FSharp.Core.PrintfFormat<
                            Microsoft.FSharp.Core.FSharpFunc<BuiltInActivityFilter, string>,
                            Microsoft.FSharp.Core.Unit,
                            string,
                            string,
                            string>
                        ("%+0.8A")
                    );
                return formatter.Invoke(this);
            }
        }

    }
}
