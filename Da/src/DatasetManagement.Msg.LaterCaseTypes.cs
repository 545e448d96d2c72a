/*
 * Defines message cases for dataset management, each a sealed-style subclass of Msg that carries a
 * fixed integer tag passed to the Msg base constructor along with one or more readonly payload
 * values. Payloads are set once in internal constructors and read through public properties, so
 * only code in this assembly can create a case while any code can inspect one. Each case is linked
 * to a nested debug-view class through DebuggerTypeProxy, and those views read the cases' internal
 * fields directly. The debugger's summary line for each case comes from __DebugDisplay, shown
 * without quotes.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Da
{
    using static DatasetManagement;
    public static partial class DatasetManagement
    {
        public partial class Msg
        {
            public partial class SetSnapshotIsActive : Msg
            {
                /// <summary>
                /// Item1 and Item2 expose the item1 and item2 fields as read-only properties,
                /// matching the Item1 and Item2 shown by SetSnapshotIsActiveDebugView.
                /// </summary>
                public int Item1 => item1;

                public bool Item2 => item2;
            }

            /// <summary>
            /// The three attributes work together: the debugger shows the proxy's properties
            /// instead of the raw object, uses __DebugDisplay() for the summary line (nq drops the
            /// surrounding quotes), and Serializable allows the case to be serialized with its
            /// payload.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(OpenStoredDatasetDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class OpenStoredDataset : Msg
            {
                /// <summary>
                /// Hidden from the debugger's field list so the value appears only once, through
                /// the proxy's property.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int _id;

                /// <summary>
                /// The integer given to base is this case's tag; each case in this listing passes a
                /// different value, so changing one can make two cases share a tag.
                /// </summary>
                internal OpenStoredDataset(int _id) : base((12))
                {
                    this._id = _id;
                }

                /// <summary>
                /// Lower-case id mirrors the constructor parameter name, unlike cases whose single
                /// payload is exposed as Item.
                /// </summary>
                public int id => _id;
            }

            /// <summary>
            /// Carries one int, like OpenStoredDataset and RemoveStoredDatasetCompleted, but each
            /// uses its own tag, so they are told apart by type and tag rather than by payload.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(RemoveStoredDatasetDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class RemoveStoredDataset : Msg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item;

                /// <summary>
                /// Tag 14 here and 15 on RemoveStoredDatasetCompleted are adjacent values given to
                /// two separate cases.
                /// </summary>
                internal RemoveStoredDataset(int item) : base((14))
                {
                    this.item = item;
                }

                public int Item => item;
            }

            [Serializable]
            [DebuggerTypeProxy(typeof(RemoveStoredDatasetCompletedDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class RemoveStoredDatasetCompleted : Msg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item;

                internal RemoveStoredDatasetCompleted(int item) : base((15))
                {
                    this.item = item;
                }

                public int Item => item;
            }

            /// <summary>
            /// Carries a single string; nothing here checks it for null or empty, so the
            /// constructor stores whatever it is given.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(UpdateAnalysisSetNameDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class UpdateAnalysisSetName : Msg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string item;

                /// <summary>
                /// Takes tag 16; both tag 16 and tag 18 are fixed integers that must stay distinct
                /// from every other case's.
                /// </summary>
                internal UpdateAnalysisSetName(string item) : base((16))
                {
                    this.item = item;
                }

                public string Item => item;
            }

            /// <summary>
            /// Paired with LoadDatasetFailed: one carries a LoadedDataset, the other a
            /// LoadFailureInfo, and only one case object exists per message.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(LoadDatasetSucceededDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class LoadDatasetSucceeded : Msg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly DelayCalculation.LoadedDataset item;

                internal LoadDatasetSucceeded(DelayCalculation.LoadedDataset item) : base((18))
                {
                    this.item = item;
                }

                public DelayCalculation.LoadedDataset Item => item;
            }

            /// <summary>
            /// Stores the failure value unchanged; the constructor does no validation or wrapping.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(LoadDatasetFailedDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class LoadDatasetFailed : Msg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly DelayCalculation.LoadFailureInfo item;

                internal LoadDatasetFailed(DelayCalculation.LoadFailureInfo item) : base((19))
                {
                    this.item = item;
                }

                public DelayCalculation.LoadFailureInfo Item => item;
            }

            /// <summary>
            /// Bundles four values in one message so a handler receives the stored record, its
            /// name, the loaded data and the int-to-int-array mapping together.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(ShowUnalignedActivitiesDialogDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class ShowUnalignedActivitiesDialog : Msg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly StoredDataset _storedDataset;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string _datasetName;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly DelayCalculation.LoadedDataset _dataset;

                /// <summary>
                /// Readonly fixes only the reference; entries of the dictionary and elements of its
                /// arrays can still be changed by any code holding it, and the change is visible
                /// through this message.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly Dictionary<int, int[]> _unalignedActivities;

                /// <summary>
                /// Assigns all four fields in parameter order; no argument is checked, so null
                /// values pass straight through to the properties.
                /// </summary>
                internal ShowUnalignedActivitiesDialog(StoredDataset _storedDataset, string _datasetName, DelayCalculation.LoadedDataset _dataset, Dictionary<int, int[]> _unalignedActivities) : base((20))
                {
                    this._storedDataset = _storedDataset;
                    this._datasetName = _datasetName;
                    this._dataset = _dataset;
                    this._unalignedActivities = _unalignedActivities;
                }

                public StoredDataset storedDataset => _storedDataset;

                public string datasetName => _datasetName;

                public DelayCalculation.LoadedDataset dataset => _dataset;

                public Dictionary<int, int[]> unalignedActivities => _unalignedActivities;
            }

            /// <summary>
            /// Carries one bool; tag 21 distinguishes it from the other single-bool payload shapes.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(SetShouldAlignActivitiesDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class SetShouldAlignActivities : Msg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly bool _shouldAlign;

                internal SetShouldAlignActivities(bool _shouldAlign) : base((21))
                {
                    this._shouldAlign = _shouldAlign;
                }

                public bool shouldAlign => _shouldAlign;
            }

            /// <summary>
            /// Shares storedDataset and datasetName with ShowUnalignedActivitiesDialog but has no
            /// dictionary, and its third value is named item3 and exposed as Item3 rather than
            /// dataset.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(ShowRdaConversionDialogDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class ShowRdaConversionDialog : Msg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly StoredDataset _storedDataset;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string _datasetName;

                /// <summary>
                /// Named by position (item3) rather than by role, unlike the two fields before it.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly DelayCalculation.LoadedDataset item3;

                internal ShowRdaConversionDialog(StoredDataset _storedDataset, string _datasetName, DelayCalculation.LoadedDataset item3) : base((24))
                {
                    this._storedDataset = _storedDataset;
                    this._datasetName = _datasetName;
                    this.item3 = item3;
                }

                public StoredDataset storedDataset => _storedDataset;

                public string datasetName => _datasetName;

                public DelayCalculation.LoadedDataset Item3 => item3;
            }

            /// <summary>
            /// Holds an OpenProjectModel directly, whereas OperationCompletedOrCanceled wraps it in
            /// an option so the same message can carry an absent value.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(OperationCompletedDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class OperationCompleted : Msg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly OpenProjectModel item;

                internal OperationCompleted(OpenProjectModel item) : base((29))
                {
                    this.item = item;
                }

                public OpenProjectModel Item => item;
            }

            /// <summary>
            /// In .NET an F# option's None is represented as null, so code reading Item should test
            /// it with IsSome or IsNone from FSharp.Core rather than by dereferencing it.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(OperationCompletedOrCanceledDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class OperationCompletedOrCanceled : Msg
            {
                /// <summary>
                /// Same optional shape as the payload LoadDialogCompletedOrCanceledDebugView reads
                /// from its case.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly FSharpOption<OpenProjectModel> item;

                internal OperationCompletedOrCanceled(FSharpOption<OpenProjectModel> item) : base((30))
                {
                    this.item = item;
                }

                public FSharpOption<OpenProjectModel> Item => item;
            }

            /// <summary>
            /// Wraps an ExternalMsg inside a Msg under tag 31, so a value of that type can be
            /// passed wherever a Msg is expected.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(ExternalDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class External : Msg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly ExternalMsg item;

                internal External(ExternalMsg item) : base((31))
                {
                    this.item = item;
                }

                public ExternalMsg Item => item;
            }

            /// <summary>
            /// Each debug view takes the case object in its constructor and exposes that case's
            /// internal fields as public properties; the debugger instantiates it because of the
            /// matching DebuggerTypeProxy attribute.
            /// </summary>
            internal class LoadDialogCompletedOrCanceledDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal LoadDialogCompletedOrCanceled _obj;

                public LoadDialogCompletedOrCanceledDebugView(LoadDialogCompletedOrCanceled obj)
                {
                    _obj = obj;
                }

                /// <summary>
                /// Reads the internal field item directly, which works because the view is nested
                /// in Msg within the same assembly.
                /// </summary>
                public FSharpOption<OpenProjectModel> Item => _obj.item;
            }

            internal class BrowseForFilesCompletedDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal BrowseForFilesCompleted _obj;

                public BrowseForFilesCompletedDebugView(BrowseForFilesCompleted obj)
                {
                    _obj = obj;
                }

                /// <summary>
                /// FSharpOption of a string array: None (null) differs from Some of an empty array,
                /// and the view shows whichever is stored.
                /// </summary>
                public FSharpOption<string[]> Item => _obj.item;
            }

            internal class BrowseForFolderCompletedDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal BrowseForFolderCompleted _obj;

                public BrowseForFolderCompletedDebugView(BrowseForFolderCompleted obj)
                {
                    _obj = obj;
                }

                public FSharpOption<string> Item => _obj.item;
            }

            /// <summary>
            /// Unlike the browse views, the payload here is a plain string array with no option
            /// around it.
            /// </summary>
            internal class DropFilesDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal DropFiles _obj;

                public DropFilesDebugView(DropFiles obj)
                {
                    _obj = obj;
                }

                public string[] Item => _obj.item;
            }

            internal class RemoveNodeDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal RemoveNode _obj;

                public RemoveNodeDebugView(RemoveNode obj)
                {
                    _obj = obj;
                }

                public int Item => _obj.item;
            }

            /// <summary>
            /// Shows two values, item1 and item2, as Item1 and Item2, the same shape used for
            /// SetSnapshotIsActive.
            /// </summary>
            internal class SetNodeIsActiveDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal SetNodeIsActive _obj;

                public SetNodeIsActiveDebugView(SetNodeIsActive obj)
                {
                    _obj = obj;
                }

                public int Item1 => _obj.item1;

                public bool Item2 => _obj.item2;
            }

            internal partial class SetSnapshotIsActiveDebugView
            {
                /// <summary>
                /// Holds the SetSnapshotIsActive case being shown; the fields kept hidden here stop
                /// the debugger from listing the reference itself.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal SetSnapshotIsActive _obj;

                public SetSnapshotIsActiveDebugView(SetSnapshotIsActive obj)
                {
                    _obj = obj;
                }
            }
        }
    }
}
