/*
 * DatasetManagement.Msg: the cases 20 to 32 (their constructors and Is* tests) and the union's hash.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Da;

namespace Da {
    using Microsoft.FSharp.Core;
    
    
    /// <summary>Values for managing Datasets in Model-View-Update</summary>
    public static partial class DatasetManagement {
        
        public partial class Msg : global::System.IEquatable<Msg>, global::System.Collections.IStructuralEquatable {
            
            /// <summary>Tag values.  Do not depend on the specific values, which may change.</summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Tag {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // Returns the tag fixed by the case constructor; every Is* test and every
                    // branch of GetHashCode(comp) keys off this value.
                    return this._tag;
                }
            }
            
            /// <summary>
            /// Renders the message with the F# %A structured formatter, using a different format
            /// string from ToString, so the two texts need not match.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
            internal object __DebugDisplay() {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Da.DatasetManagement.Msg,global::System.String>,global::Microsoft.FSharp.Core.Unit,global::System.String,global::System.String,global::System.String>("%+0.8A")).Invoke(this);
            }
            /// <summary>
            /// Formats through F# printf with %+A, which prints the case name followed by its
            /// fields.
            /// </summary>
            public override string ToString() {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Da.DatasetManagement.Msg,global::System.String>,global::Microsoft.FSharp.Core.Unit,global::System.String,global::System.String,global::Da.DatasetManagement.Msg>("%+A")).Invoke(this);
            }
            /// <summary>
            /// Builds case 20. The attribute number, the IsShowUnalignedActivitiesDialog test and
            /// the tag 20 branch of GetHashCode(comp) must all agree, because that branch casts any
            /// tag 20 value to ShowUnalignedActivitiesDialog.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 20)]
            public static global::Da.DatasetManagement.Msg NewShowUnalignedActivitiesDialog(global::Da.DatasetManagement.StoredDataset _storedDataset, string _datasetName, global::Da.DelayCalculation.LoadedDataset _dataset, global::System.Collections.Generic.Dictionary<int, int[]> _unalignedActivities) {
                return new global::Da.DatasetManagement.Msg.ShowUnalignedActivitiesDialog(_storedDataset, _datasetName, _dataset, _unalignedActivities);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsShowUnalignedActivitiesDialog {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // True only for tag 20; test this before casting to
                    // ShowUnalignedActivitiesDialog to read its four fields.
                    return this.Tag == 20;
                }
            }
            /// <summary>
            /// Builds case 21 from a single flag; the tag 21 hash branch gives true and false
            /// different values.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 21)]
            public static global::Da.DatasetManagement.Msg NewSetShouldAlignActivities(bool _shouldAlign) {
                return new global::Da.DatasetManagement.Msg.SetShouldAlignActivities(_shouldAlign);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsSetShouldAlignActivities {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // True only for tag 21. Worked hash for _shouldAlign = true: seed 21, 21 << 6
                    // = 1344, 21 >> 2 = 5, so -1640531527 + 1 + 1349 = -1640530177; false gives
                    // -1640530178.
                    return this.Tag == 21;
                }
            }
            /// <summary>
            /// Fieldless case 22, exposed as a property rather than a factory. It returns the
            /// instance stored in _unique_CancelUnalignedActivities instead of allocating one, so
            /// repeated reads give the same object while that field holds it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public static global::Da.DatasetManagement.Msg CancelUnalignedActivities {
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 22)]
                get {
                    return global::Da.DatasetManagement.Msg._unique_CancelUnalignedActivities;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsCancelUnalignedActivities {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // Tag 22 has no branch in GetHashCode(comp), so its hash is just 22. Equals
                    // falls to its default and returns true for any two tag 22 values.
                    return this.Tag == 22;
                }
            }
            /// <summary>
            /// Fieldless case 23, read from _unique_SubmitUnalignedActivities like the other cached
            /// cases.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public static global::Da.DatasetManagement.Msg SubmitUnalignedActivities {
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 23)]
                get {
                    return global::Da.DatasetManagement.Msg._unique_SubmitUnalignedActivities;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsSubmitUnalignedActivities {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // True only for tag 23. This case differs from CancelUnalignedActivities only
                    // by tag, so the two never compare equal, and they hash to 23 and 22.
                    return this.Tag == 23;
                }
            }
            /// <summary>
            /// Builds case 24 from three values. Its hash folds them in reverse order, item3 first,
            /// while Equals checks them in declaration order.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 24)]
            public static global::Da.DatasetManagement.Msg NewShowRdaConversionDialog(global::Da.DatasetManagement.StoredDataset _storedDataset, string _datasetName, global::Da.DelayCalculation.LoadedDataset item3) {
                return new global::Da.DatasetManagement.Msg.ShowRdaConversionDialog(_storedDataset, _datasetName, item3);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsShowRdaConversionDialog {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // True only for tag 24. The third field is named item3, unlike the
                    // underscore-prefixed first two, and both Equals and the hash read it under
                    // that name.
                    return this.Tag == 24;
                }
            }
            /// <summary>
            /// Fieldless case 25, returned from _unique_CancelRdaConversion without allocation.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public static global::Da.DatasetManagement.Msg CancelRdaConversion {
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 25)]
                get {
                    return global::Da.DatasetManagement.Msg._unique_CancelRdaConversion;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsCancelRdaConversion {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // True only for tag 25; equality and hash work as for the other fieldless
                    // cases, so the hash is 25.
                    return this.Tag == 25;
                }
            }
            /// <summary>
            /// Fieldless case 26, returned from _unique_SubmitRdaConversion.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public static global::Da.DatasetManagement.Msg SubmitRdaConversion {
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 26)]
                get {
                    return global::Da.DatasetManagement.Msg._unique_SubmitRdaConversion;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsSubmitRdaConversion {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // True only for tag 26, whose hash is 26.
                    return this.Tag == 26;
                }
            }
            /// <summary>
            /// Fieldless case 27, returned from _unique_ShowExportXerCatalogDialog.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public static global::Da.DatasetManagement.Msg ShowExportXerCatalogDialog {
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 27)]
                get {
                    return global::Da.DatasetManagement.Msg._unique_ShowExportXerCatalogDialog;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsShowExportXerCatalogDialog {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // True only for tag 27, whose hash is 27.
                    return this.Tag == 27;
                }
            }
            /// <summary>
            /// Fieldless case 28, returned from _unique_CloseExportXerCatalogDialog.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public static global::Da.DatasetManagement.Msg CloseExportXerCatalogDialog {
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 28)]
                get {
                    return global::Da.DatasetManagement.Msg._unique_CloseExportXerCatalogDialog;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsCloseExportXerCatalogDialog {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // True only for tag 28, whose hash is 28.
                    return this.Tag == 28;
                }
            }
            /// <summary>
            /// Builds case 29 around a non-optional OpenProjectModel. Case 30 below holds the same
            /// type wrapped in an option, and the two never compare equal because their tags
            /// differ.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 29)]
            public static global::Da.DatasetManagement.Msg NewOperationCompleted(global::Da.DatasetManagement.OpenProjectModel item) {
                return new global::Da.DatasetManagement.Msg.OperationCompleted(item);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsOperationCompleted {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // True only for tag 29.
                    return this.Tag == 29;
                }
            }
            /// <summary>
            /// Builds case 30, where a None payload is a valid value, unlike in case 29.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 30)]
            public static global::Da.DatasetManagement.Msg NewOperationCompletedOrCanceled(global::Microsoft.FSharp.Core.FSharpOption<global::Da.DatasetManagement.OpenProjectModel> item) {
                return new global::Da.DatasetManagement.Msg.OperationCompletedOrCanceled(item);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsOperationCompletedOrCanceled {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // True only for tag 30.
                    return this.Tag == 30;
                }
            }
            /// <summary>
            /// Builds case 31 wrapping an ExternalMsg; equality and hash defer to that type's own
            /// comparer-aware methods.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 31)]
            public static global::Da.DatasetManagement.Msg NewExternal(global::Da.DatasetManagement.ExternalMsg item) {
                return new global::Da.DatasetManagement.Msg.External(item);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsExternal {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // True only for tag 31.
                    return this.Tag == 31;
                }
            }
            /// <summary>
            /// Fieldless case 32, returned from _unique_NoOp.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public static global::Da.DatasetManagement.Msg NoOp {
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 32)]
                get {
                    return global::Da.DatasetManagement.Msg._unique_NoOp;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsNoOp {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // True only for tag 32; since this tag has no hash branch, NoOp hashes to 32.
                    return this.Tag == 32;
                }
            }
            /// <summary>
            /// Sealed, so case subclasses cannot override it. It runs the comparer-taking overload
            /// with F#'s GenericEqualityComparer, the path hashed containers take when they call
            /// GetHashCode().
            /// </summary>
            public sealed override int GetHashCode() {
                return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// Tests the tag in a fixed order. For a case with fields, it seeds hash with the tag
            /// and folds each field in with hash = -1640531527 + fieldHash + (hash &lt;&lt; 6) +
            /// (hash &gt;&gt; 2), going from the last field to the first. Only tags that carry
            /// fields have a branch here.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
                if ((this == null)) {
                    return 0;
                }
                else {
                    global::Da.DatasetManagement.Msg msg = this;
                    // The tag is read once into a local; each test below compares against it and
                    // then casts msg to the case type that owns that tag.
                    int tag = msg.Tag;
                    if ((tag == 1)) {
                        global::Da.DatasetManagement.Msg.LoadDialogCompletedOrCanceled msgCase = ((global::Da.DatasetManagement.Msg.LoadDialogCompletedOrCanceled)(msg));
                        int hash = 1;
                        // The option payload is hashed through comp, the same comparer that
                        // Equals(object, comp) passes to generic equality for this field.
                        hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Da.DatasetManagement.OpenProjectModel>>(comp, msgCase.item)) + ((hash << 6) + (hash >> 2)));
                        return hash;
                    }
                    else {
                        if ((tag == 5)) {
                            global::Da.DatasetManagement.Msg.BrowseForFilesCompleted msgCase = ((global::Da.DatasetManagement.Msg.BrowseForFilesCompleted)(msg));
                            int hash = 5;
                            hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string[]>>(comp, msgCase.item)) + ((hash << 6) + (hash >> 2)));
                            return hash;
                        }
                        else {
                            // Tag 6 uses the same single-field fold with seed 6, so
                            // BrowseForFilesCompleted and BrowseForFolderCompleted differ by both
                            // seed and payload type.
                            if ((tag == 6)) {
                                global::Da.DatasetManagement.Msg.BrowseForFolderCompleted msgCase = ((global::Da.DatasetManagement.Msg.BrowseForFolderCompleted)(msg));
                                int hash = 6;
                                hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, msgCase.item)) + ((hash << 6) + (hash >> 2)));
                                return hash;
                            }
                            else {
                                if ((tag == 7)) {
                                    global::Da.DatasetManagement.Msg.DropFiles msgCase = ((global::Da.DatasetManagement.Msg.DropFiles)(msg));
                                    int hash = 7;
                                    // The string array is hashed through F# generic hashing with
                                    // comp, in step with the generic array compare in Equals.
                                    hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, msgCase.item)) + ((hash << 6) + (hash >> 2)));
                                    return hash;
                                }
                                else {
                                    if ((tag == 8)) {
                                        global::Da.DatasetManagement.Msg.RemoveNode msgCase = ((global::Da.DatasetManagement.Msg.RemoveNode)(msg));
                                        int hash = 8;
                                        // An int payload is added as-is. Worked example for
                                        // RemoveNode(3): seed 8, 8 << 6 = 512, 8 >> 2 = 2, so
                                        // -1640531527 + 3 + 514 = -1640531010.
                                        hash = ((-1640531527 + msgCase.item) + ((hash << 6) + (hash >> 2)));
                                        return hash;
                                    }
                                    else {
                                        if ((tag == 9)) {
                                            global::Da.DatasetManagement.Msg.SetNodeIsActive msgCase = ((global::Da.DatasetManagement.Msg.SetNodeIsActive)(msg));
                                            int hash = 9;
                                            // item2 is folded first, as 1 or 0, and item1 second,
                                            // so reordering these lines changes every hash of this
                                            // case. The >> operator on a negative int keeps the
                                            // sign, and in an unchecked context the sums wrap on
                                            // overflow.
                                            hash = ((-1640531527 + (msgCase.item2 ? 1 : 0)) + ((hash << 6) + (hash >> 2)));
                                            hash = ((-1640531527 + msgCase.item1) + ((hash << 6) + (hash >> 2)));
                                            return hash;
                                        }
                                        else {
                                            if ((tag == 10)) {
                                                global::Da.DatasetManagement.Msg.SetSnapshotIsActive msgCase = ((global::Da.DatasetManagement.Msg.SetSnapshotIsActive)(msg));
                                                int hash = 10;
                                                // Same fold as tag 9, but seeded with 10 instead of
                                                // 9.
                                                hash = ((-1640531527 + (msgCase.item2 ? 1 : 0)) + ((hash << 6) + (hash >> 2)));
                                                hash = ((-1640531527 + msgCase.item1) + ((hash << 6) + (hash >> 2)));
                                                return hash;
                                            }
                                            else {
                                                // Tag 12 is tied to OpenStoredDataset by this cast,
                                                // and its _id is added directly, matching Equals,
                                                // which compares _id with ==.
                                                if ((tag == 12)) {
                                                    global::Da.DatasetManagement.Msg.OpenStoredDataset msgCase = ((global::Da.DatasetManagement.Msg.OpenStoredDataset)(msg));
                                                    int hash = 12;
                                                    hash = ((-1640531527 + msgCase._id) + ((hash << 6) + (hash >> 2)));
                                                    return hash;
                                                }
                                                else {
                                                    // Tags 14 and 15 hash their item fields the same
                                                    // way, so only the seed separates
                                                    // RemoveStoredDataset(n) from
                                                    // RemoveStoredDatasetCompleted(n).
                                                    if ((tag == 14)) {
                                                        global::Da.DatasetManagement.Msg.RemoveStoredDataset msgCase = ((global::Da.DatasetManagement.Msg.RemoveStoredDataset)(msg));
                                                        int hash = 14;
                                                        hash = ((-1640531527 + msgCase.item) + ((hash << 6) + (hash >> 2)));
                                                        return hash;
                                                    }
                                                    else {
                                                        if ((tag == 15)) {
                                                            global::Da.DatasetManagement.Msg.RemoveStoredDatasetCompleted msgCase = ((global::Da.DatasetManagement.Msg.RemoveStoredDatasetCompleted)(msg));
                                                            int hash = 15;
                                                            hash = ((-1640531527 + msgCase.item) + ((hash << 6) + (hash >> 2)));
                                                            return hash;
                                                        }
                                                        else {
                                                            if ((tag == 16)) {
                                                                global::Da.DatasetManagement.Msg.UpdateAnalysisSetName msgCase = ((global::Da.DatasetManagement.Msg.UpdateAnalysisSetName)(msg));
                                                                int hash = 16;
                                                                // A null name contributes 0 and a non-null one its
                                                                // string.GetHashCode. comp is not used for strings,
                                                                // which matches the ordinal string.Equals in both
                                                                // equality methods.
                                                                hash = ((-1640531527 + (msgCase.item == null ? 0 : msgCase.item.GetHashCode())) + ((hash << 6) + (hash >> 2)));
                                                                return hash;
                                                            }
                                                            else {
                                                                if ((tag == 18)) {
                                                                    global::Da.DatasetManagement.Msg.LoadDatasetSucceeded msgCase = ((global::Da.DatasetManagement.Msg.LoadDatasetSucceeded)(msg));
                                                                    int hash = 18;
                                                                    // Calls the payload's own GetHashCode(comp) so the
                                                                    // comparer reaches its nested fields, as the
                                                                    // matching Equals branch does.
                                                                    hash = ((-1640531527 + msgCase.item.GetHashCode(comp)) + ((hash << 6) + (hash >> 2)));
                                                                    return hash;
                                                                }
                                                                else {
                                                                    // Tag 19 mirrors tag 18: same fold and same comparer
                                                                    // hand-off, but a different seed.
                                                                    if ((tag == 19)) {
                                                                        global::Da.DatasetManagement.Msg.LoadDatasetFailed msgCase = ((global::Da.DatasetManagement.Msg.LoadDatasetFailed)(msg));
                                                                        int hash = 19;
                                                                        hash = ((-1640531527 + msgCase.item.GetHashCode(comp)) + ((hash << 6) + (hash >> 2)));
                                                                        return hash;
                                                                    }
                                                                    else {
                                                                        if ((tag == 20)) {
                                                                            global::Da.DatasetManagement.Msg.ShowUnalignedActivitiesDialog msgCase = ((global::Da.DatasetManagement.Msg.ShowUnalignedActivitiesDialog)(msg));
                                                                            int hash = 20;
                                                                            // Four fields are folded from last to first:
                                                                            // _unalignedActivities, _dataset, _datasetName, then
                                                                            // _storedDataset. Equals checks them in the opposite
                                                                            // order; what matters is that both cover the same
                                                                            // set of fields.
                                                                            hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Collections.Generic.Dictionary<int, int[]>>(comp, msgCase._unalignedActivities)) + ((hash << 6) + (hash >> 2)));
                                                                            hash = ((-1640531527 + msgCase._dataset.GetHashCode(comp)) + ((hash << 6) + (hash >> 2)));
                                                                            hash = ((-1640531527 + (msgCase._datasetName == null ? 0 : msgCase._datasetName.GetHashCode())) + ((hash << 6) + (hash >> 2)));
                                                                            hash = ((-1640531527 + msgCase._storedDataset.GetHashCode(comp)) + ((hash << 6) + (hash >> 2)));
                                                                            return hash;
                                                                        }
                                                                        else {
                                                                            if ((tag == 21)) {
                                                                                global::Da.DatasetManagement.Msg.SetShouldAlignActivities msgCase = ((global::Da.DatasetManagement.Msg.SetShouldAlignActivities)(msg));
                                                                                int hash = 21;
                                                                                // The single bool is folded as 1 or 0.
                                                                                hash = ((-1640531527 + (msgCase._shouldAlign ? 1 : 0)) + ((hash << 6) + (hash >> 2)));
                                                                                return hash;
                                                                            }
                                                                            else {
                                                                                if ((tag == 24)) {
                                                                                    global::Da.DatasetManagement.Msg.ShowRdaConversionDialog msgCase = ((global::Da.DatasetManagement.Msg.ShowRdaConversionDialog)(msg));
                                                                                    int hash = 24;
                                                                                    // Three fields are folded from item3 back to
                                                                                    // _storedDataset, the reverse of the factory's
                                                                                    // parameter order.
                                                                                    hash = ((-1640531527 + msgCase.item3.GetHashCode(comp)) + ((hash << 6) + (hash >> 2)));
                                                                                    hash = ((-1640531527 + (msgCase._datasetName == null ? 0 : msgCase._datasetName.GetHashCode())) + ((hash << 6) + (hash >> 2)));
                                                                                    hash = ((-1640531527 + msgCase._storedDataset.GetHashCode(comp)) + ((hash << 6) + (hash >> 2)));
                                                                                    return hash;
                                                                                }
                                                                                else {
                                                                                    if ((tag == 29)) {
                                                                                        global::Da.DatasetManagement.Msg.OperationCompleted msgCase = ((global::Da.DatasetManagement.Msg.OperationCompleted)(msg));
                                                                                        int hash = 29;
                                                                                        // Tag 29's OpenProjectModel is hashed by its own
                                                                                        // method, while tag 30 below hashes its optional one
                                                                                        // through F# generic hashing.
                                                                                        hash = ((-1640531527 + msgCase.item.GetHashCode(comp)) + ((hash << 6) + (hash >> 2)));
                                                                                        return hash;
                                                                                    }
                                                                                    else {
                                                                                        if ((tag == 30)) {
                                                                                            global::Da.DatasetManagement.Msg.OperationCompletedOrCanceled msgCase = ((global::Da.DatasetManagement.Msg.OperationCompletedOrCanceled)(msg));
                                                                                            int hash = 30;
                                                                                            // Hashed the same way as tag 1's option payload but
                                                                                            // seeded with 30; the two cases still compare
                                                                                            // unequal through their tags.
                                                                                            hash = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Da.DatasetManagement.OpenProjectModel>>(comp, msgCase.item)) + ((hash << 6) + (hash >> 2)));
                                                                                            return hash;
                                                                                        }
                                                                                        else {
                                                                                            if ((tag == 31)) {
                                                                                                global::Da.DatasetManagement.Msg.External msgCase = ((global::Da.DatasetManagement.Msg.External)(msg));
                                                                                                int hash = 31;
                                                                                                // Defers to ExternalMsg's own comparer-aware hash.
                                                                                                hash = ((-1640531527 + msgCase.item.GetHashCode(comp)) + ((hash << 6) + (hash >> 2)));
                                                                                                return hash;
                                                                                            }
                                                                                            else {
                                                                                                // Any tag without a branch above, among them the
                                                                                                // fieldless 22, 23, 25 to 28 and 32, hashes to the
                                                                                                // tag alone. This agrees with the default in Equals,
                                                                                                // which treats two values with the same such tag as
                                                                                                // equal.
                                                                                                return this._tag;
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
