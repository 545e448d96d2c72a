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
                    return this._tag;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
            internal object __DebugDisplay() {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Da.DatasetManagement.Msg,global::System.String>,global::Microsoft.FSharp.Core.Unit,global::System.String,global::System.String,global::System.String>("%+0.8A")).Invoke(this);
            }
            public override string ToString() {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Da.DatasetManagement.Msg,global::System.String>,global::Microsoft.FSharp.Core.Unit,global::System.String,global::System.String,global::Da.DatasetManagement.Msg>("%+A")).Invoke(this);
            }
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 20)]
            public static global::Da.DatasetManagement.Msg NewShowUnalignedActivitiesDialog(global::Da.DatasetManagement.StoredDataset _storedDataset, string _datasetName, global::Da.DelayCalculation.LoadedDataset _dataset, global::System.Collections.Generic.Dictionary<int, int[]> _unalignedActivities) {
                return new global::Da.DatasetManagement.Msg.ShowUnalignedActivitiesDialog(_storedDataset, _datasetName, _dataset, _unalignedActivities);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsShowUnalignedActivitiesDialog {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    return this.Tag == 20;
                }
            }
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 21)]
            public static global::Da.DatasetManagement.Msg NewSetShouldAlignActivities(bool _shouldAlign) {
                return new global::Da.DatasetManagement.Msg.SetShouldAlignActivities(_shouldAlign);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsSetShouldAlignActivities {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    return this.Tag == 21;
                }
            }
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
                    return this.Tag == 22;
                }
            }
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
                    return this.Tag == 23;
                }
            }
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 24)]
            public static global::Da.DatasetManagement.Msg NewShowRdaConversionDialog(global::Da.DatasetManagement.StoredDataset _storedDataset, string _datasetName, global::Da.DelayCalculation.LoadedDataset item3) {
                return new global::Da.DatasetManagement.Msg.ShowRdaConversionDialog(_storedDataset, _datasetName, item3);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsShowRdaConversionDialog {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    return this.Tag == 24;
                }
            }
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
                    return this.Tag == 25;
                }
            }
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
                    return this.Tag == 26;
                }
            }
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
                    return this.Tag == 27;
                }
            }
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
                    return this.Tag == 28;
                }
            }
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 29)]
            public static global::Da.DatasetManagement.Msg NewOperationCompleted(global::Da.DatasetManagement.OpenProjectModel item) {
                return new global::Da.DatasetManagement.Msg.OperationCompleted(item);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsOperationCompleted {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    return this.Tag == 29;
                }
            }
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 30)]
            public static global::Da.DatasetManagement.Msg NewOperationCompletedOrCanceled(global::Microsoft.FSharp.Core.FSharpOption<global::Da.DatasetManagement.OpenProjectModel> item) {
                return new global::Da.DatasetManagement.Msg.OperationCompletedOrCanceled(item);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsOperationCompletedOrCanceled {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    return this.Tag == 30;
                }
            }
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 31)]
            public static global::Da.DatasetManagement.Msg NewExternal(global::Da.DatasetManagement.ExternalMsg item) {
                return new global::Da.DatasetManagement.Msg.External(item);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsExternal {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    return this.Tag == 31;
                }
            }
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
                    return this.Tag == 32;
                }
            }
            public sealed override int GetHashCode() {
                return this.GetHashCode(((global::System.Collections.IEqualityComparer)(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)));
            }
            public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
                if ((this == null)) {
                    return 0;
                }
                else {
                    global::Da.DatasetManagement.Msg _unionEqualsTemp = this;
                    int tag1 = _unionEqualsTemp.Tag;
                    if ((tag1 == 1)) {
                        global::Da.DatasetManagement.Msg.LoadDialogCompletedOrCanceled _unionCaseTemp = ((global::Da.DatasetManagement.Msg.LoadDialogCompletedOrCanceled)(_unionEqualsTemp));
                        int num = 1;
                        num = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Da.DatasetManagement.OpenProjectModel>>(comp, _unionCaseTemp.item)) + ((num << 6) + (num >> 2)));
                        return num;
                    }
                    else {
                        if ((tag1 == 5)) {
                            global::Da.DatasetManagement.Msg.BrowseForFilesCompleted _unionCaseTemp = ((global::Da.DatasetManagement.Msg.BrowseForFilesCompleted)(_unionEqualsTemp));
                            int num = 5;
                            num = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string[]>>(comp, _unionCaseTemp.item)) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                        else {
                            if ((tag1 == 6)) {
                                global::Da.DatasetManagement.Msg.BrowseForFolderCompleted _unionCaseTemp = ((global::Da.DatasetManagement.Msg.BrowseForFolderCompleted)(_unionEqualsTemp));
                                int num = 6;
                                num = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, _unionCaseTemp.item)) + ((num << 6) + (num >> 2)));
                                return num;
                            }
                            else {
                                if ((tag1 == 7)) {
                                    global::Da.DatasetManagement.Msg.DropFiles _unionCaseTemp = ((global::Da.DatasetManagement.Msg.DropFiles)(_unionEqualsTemp));
                                    int num = 7;
                                    num = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, _unionCaseTemp.item)) + ((num << 6) + (num >> 2)));
                                    return num;
                                }
                                else {
                                    if ((tag1 == 8)) {
                                        global::Da.DatasetManagement.Msg.RemoveNode _unionCaseTemp = ((global::Da.DatasetManagement.Msg.RemoveNode)(_unionEqualsTemp));
                                        int num = 8;
                                        num = ((-1640531527 + _unionCaseTemp.item) + ((num << 6) + (num >> 2)));
                                        return num;
                                    }
                                    else {
                                        if ((tag1 == 9)) {
                                            global::Da.DatasetManagement.Msg.SetNodeIsActive _unionCaseTemp = ((global::Da.DatasetManagement.Msg.SetNodeIsActive)(_unionEqualsTemp));
                                            int num = 9;
                                            num = ((-1640531527 + (_unionCaseTemp.item2 ? 1 : 0)) + ((num << 6) + (num >> 2)));
                                            num = ((-1640531527 + _unionCaseTemp.item1) + ((num << 6) + (num >> 2)));
                                            return num;
                                        }
                                        else {
                                            if ((tag1 == 10)) {
                                                global::Da.DatasetManagement.Msg.SetSnapshotIsActive _unionCaseTemp = ((global::Da.DatasetManagement.Msg.SetSnapshotIsActive)(_unionEqualsTemp));
                                                int num = 10;
                                                num = ((-1640531527 + (_unionCaseTemp.item2 ? 1 : 0)) + ((num << 6) + (num >> 2)));
                                                num = ((-1640531527 + _unionCaseTemp.item1) + ((num << 6) + (num >> 2)));
                                                return num;
                                            }
                                            else {
                                                if ((tag1 == 12)) {
                                                    global::Da.DatasetManagement.Msg.OpenStoredDataset _unionCaseTemp = ((global::Da.DatasetManagement.Msg.OpenStoredDataset)(_unionEqualsTemp));
                                                    int num = 12;
                                                    num = ((-1640531527 + _unionCaseTemp._id) + ((num << 6) + (num >> 2)));
                                                    return num;
                                                }
                                                else {
                                                    if ((tag1 == 14)) {
                                                        global::Da.DatasetManagement.Msg.RemoveStoredDataset _unionCaseTemp = ((global::Da.DatasetManagement.Msg.RemoveStoredDataset)(_unionEqualsTemp));
                                                        int num = 14;
                                                        num = ((-1640531527 + _unionCaseTemp.item) + ((num << 6) + (num >> 2)));
                                                        return num;
                                                    }
                                                    else {
                                                        if ((tag1 == 15)) {
                                                            global::Da.DatasetManagement.Msg.RemoveStoredDatasetCompleted _unionCaseTemp = ((global::Da.DatasetManagement.Msg.RemoveStoredDatasetCompleted)(_unionEqualsTemp));
                                                            int num = 15;
                                                            num = ((-1640531527 + _unionCaseTemp.item) + ((num << 6) + (num >> 2)));
                                                            return num;
                                                        }
                                                        else {
                                                            if ((tag1 == 16)) {
                                                                global::Da.DatasetManagement.Msg.UpdateAnalysisSetName _unionCaseTemp = ((global::Da.DatasetManagement.Msg.UpdateAnalysisSetName)(_unionEqualsTemp));
                                                                int num = 16;
                                                                num = ((-1640531527 + (_unionCaseTemp.item == null ? 0 : _unionCaseTemp.item.GetHashCode())) + ((num << 6) + (num >> 2)));
                                                                return num;
                                                            }
                                                            else {
                                                                if ((tag1 == 18)) {
                                                                    global::Da.DatasetManagement.Msg.LoadDatasetSucceeded _unionCaseTemp = ((global::Da.DatasetManagement.Msg.LoadDatasetSucceeded)(_unionEqualsTemp));
                                                                    int num = 18;
                                                                    num = ((-1640531527 + _unionCaseTemp.item.GetHashCode(comp)) + ((num << 6) + (num >> 2)));
                                                                    return num;
                                                                }
                                                                else {
                                                                    if ((tag1 == 19)) {
                                                                        global::Da.DatasetManagement.Msg.LoadDatasetFailed _unionCaseTemp = ((global::Da.DatasetManagement.Msg.LoadDatasetFailed)(_unionEqualsTemp));
                                                                        int num = 19;
                                                                        num = ((-1640531527 + _unionCaseTemp.item.GetHashCode(comp)) + ((num << 6) + (num >> 2)));
                                                                        return num;
                                                                    }
                                                                    else {
                                                                        if ((tag1 == 20)) {
                                                                            global::Da.DatasetManagement.Msg.ShowUnalignedActivitiesDialog _unionCaseTemp = ((global::Da.DatasetManagement.Msg.ShowUnalignedActivitiesDialog)(_unionEqualsTemp));
                                                                            int num = 20;
                                                                            num = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Collections.Generic.Dictionary<int, int[]>>(comp, _unionCaseTemp._unalignedActivities)) + ((num << 6) + (num >> 2)));
                                                                            num = ((-1640531527 + _unionCaseTemp._dataset.GetHashCode(comp)) + ((num << 6) + (num >> 2)));
                                                                            num = ((-1640531527 + (_unionCaseTemp._datasetName == null ? 0 : _unionCaseTemp._datasetName.GetHashCode())) + ((num << 6) + (num >> 2)));
                                                                            num = ((-1640531527 + _unionCaseTemp._storedDataset.GetHashCode(comp)) + ((num << 6) + (num >> 2)));
                                                                            return num;
                                                                        }
                                                                        else {
                                                                            if ((tag1 == 21)) {
                                                                                global::Da.DatasetManagement.Msg.SetShouldAlignActivities _unionCaseTemp = ((global::Da.DatasetManagement.Msg.SetShouldAlignActivities)(_unionEqualsTemp));
                                                                                int num = 21;
                                                                                num = ((-1640531527 + (_unionCaseTemp._shouldAlign ? 1 : 0)) + ((num << 6) + (num >> 2)));
                                                                                return num;
                                                                            }
                                                                            else {
                                                                                if ((tag1 == 24)) {
                                                                                    global::Da.DatasetManagement.Msg.ShowRdaConversionDialog _unionCaseTemp = ((global::Da.DatasetManagement.Msg.ShowRdaConversionDialog)(_unionEqualsTemp));
                                                                                    int num = 24;
                                                                                    num = ((-1640531527 + _unionCaseTemp.item3.GetHashCode(comp)) + ((num << 6) + (num >> 2)));
                                                                                    num = ((-1640531527 + (_unionCaseTemp._datasetName == null ? 0 : _unionCaseTemp._datasetName.GetHashCode())) + ((num << 6) + (num >> 2)));
                                                                                    num = ((-1640531527 + _unionCaseTemp._storedDataset.GetHashCode(comp)) + ((num << 6) + (num >> 2)));
                                                                                    return num;
                                                                                }
                                                                                else {
                                                                                    if ((tag1 == 29)) {
                                                                                        global::Da.DatasetManagement.Msg.OperationCompleted _unionCaseTemp = ((global::Da.DatasetManagement.Msg.OperationCompleted)(_unionEqualsTemp));
                                                                                        int num = 29;
                                                                                        num = ((-1640531527 + _unionCaseTemp.item.GetHashCode(comp)) + ((num << 6) + (num >> 2)));
                                                                                        return num;
                                                                                    }
                                                                                    else {
                                                                                        if ((tag1 == 30)) {
                                                                                            global::Da.DatasetManagement.Msg.OperationCompletedOrCanceled _unionCaseTemp = ((global::Da.DatasetManagement.Msg.OperationCompletedOrCanceled)(_unionEqualsTemp));
                                                                                            int num = 30;
                                                                                            num = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Da.DatasetManagement.OpenProjectModel>>(comp, _unionCaseTemp.item)) + ((num << 6) + (num >> 2)));
                                                                                            return num;
                                                                                        }
                                                                                        else {
                                                                                            if ((tag1 == 31)) {
                                                                                                global::Da.DatasetManagement.Msg.External _unionCaseTemp = ((global::Da.DatasetManagement.Msg.External)(_unionEqualsTemp));
                                                                                                int num = 31;
                                                                                                num = ((-1640531527 + _unionCaseTemp.item.GetHashCode(comp)) + ((num << 6) + (num >> 2)));
                                                                                                return num;
                                                                                            }
                                                                                            else {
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
