/*
 * The members of DatasetManagement's records and unions that DatasetManagement.Model.cs,
 * DatasetManagement.ExternalMsgAndMsgCases.cs and DatasetManagement.Msg.*.cs name and leave out: NodeStats, the stored datasets'
 * order, OpenProjectModel's equality, ExternalMsg and the Msg cases' debugger views.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Da
{
    public static partial class DatasetManagement
    {
        /// <summary>How many files and snapshots the dialog's nodes hold, and how many snapshots are active.</summary>
        public sealed partial class NodeStats
        {
            /// <summary>
            /// Gives the dialog's records and unions their equality, hashing and ordering, and
            /// gives the Msg cases their debugger views. NodeStats and OpenProjectModel compare by
            /// packing their fields into a tuple or an object array and comparing those.
            /// ExternalMsg compares its case tag first and its case's fields second, so messages of
            /// different cases never match. Stored datasets are ordered key by key, and each key is
            /// looked at only when all earlier keys tie.
            /// </summary>
            public int numFiles { get; }
            public int numSnapshots { get; }
            public int numActiveSnapshots { get; }

            public NodeStats(int numFiles, int numSnapshots, int numActiveSnapshots)
            {
                this.numFiles = numFiles;
                this.numSnapshots = numSnapshots;
                this.numActiveSnapshots = numActiveSnapshots;
            }

            (int, int, int) fields => (numFiles, numSnapshots, numActiveSnapshots);

            /// <summary>
            /// Value-tuple == compares the three counts pair by pair, so two separate instances
            /// with the same counts are equal; a null argument is never equal.
            /// </summary>
            public bool Equals(NodeStats obj) => obj != null && fields == obj.fields;
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
            /// <summary>
            /// Hashes the same tuple that equality compares, so stats that are equal also hash
            /// equal.
            /// </summary>
            public override int GetHashCode() => fields.GetHashCode();
            public int GetHashCode(IEqualityComparer comp) => GetHashCode();
            /// <summary>
            /// Compares the counts in order: files first, then snapshots, then active snapshots.
            /// For example, (2, 5, 3) against (2, 4, 9) is positive, because 5 &gt; 4 decides
            /// before 3 and 9 are compared. Any stats sort after null.
            /// </summary>
            public int CompareTo(NodeStats obj) => obj == null ? 1 : fields.CompareTo(obj.fields);
            /// <summary>
            /// The cast throws InvalidCastException for an object of another type; a null object
            /// casts to null and so compares as 1.
            /// </summary>
            public int CompareTo(object obj) => CompareTo((NodeStats)obj);
            public int CompareTo(object obj, IComparer comp) => CompareTo((NodeStats)obj);
        }

        /// <summary>Orders stored datasets by the fields after the id: list id, path, name, first and last load.</summary>
        internal static int CompareStoredDatasetRest(StoredDataset @this, StoredDataset that, Unit unitVar)
        {
            // Each later key is compared only when every earlier key ties; for example, two
            // datasets with equal list box ids and paths are ordered by name.
            var byListBoxId = @this._listBoxId.CompareTo(that._listBoxId);
            if (byListBoxId != 0) return byListBoxId;
            // Ordinal comparison orders by character codes and ignores culture, so "B" sorts
            // before "a".
            var byPath = string.CompareOrdinal(@this._path, that._path);
            if (byPath != 0) return byPath;
            var byName = string.CompareOrdinal(@this._name, that._name);
            if (byName != 0) return byName;
            var byFirstLoad = @this._firstLoad.CompareTo(that._firstLoad);
            return byFirstLoad != 0 ? byFirstLoad : @this._lastLoad.CompareTo(that._lastLoad);
        }

        public sealed partial class OpenProjectModel
        {
            /// <summary>
            /// Builds a new array on every access, with all twenty fields in a fixed order.
            /// Equality and hashing both go through this array, so a field added to the model must
            /// also be added here, or both will ignore it.
            /// </summary>
            object[] fields => new object[]
            {
                _rootNodes, _inactiveNodes, _nextNodeId, _alignActivities, _storageErrors, _dataErrors, _hasNameBeenEdited,
                _analysisSetName, _isBusy, _isQuickLoadRequested, _processingMessage, _nodeStats, _storedDatasets,
                _selectedStoredDatasetIdx, _storedDatasetsListBoxController, _storedDatasetsSearchProvider, _loadedDataset,
                _unalignedActivityItems, _rdaConversionItems, _xerCatalogModel,
            };

            /// <summary>
            /// F#'s generic structural equality walks the two arrays element by element, so nested
            /// arrays, maps and sets are compared by content and not by reference.
            /// </summary>
            public bool Equals(OpenProjectModel obj) => obj != null && GenericEqualityERIntrinsic(fields, obj.fields);
            /// <summary>
            /// Gives false for null or for any object that is not an OpenProjectModel.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) => obj is OpenProjectModel that && GenericEqualityWithComparerIntrinsic(comp, fields, that.fields);
            public override bool Equals(object obj) => Equals(obj as OpenProjectModel);
            public int GetHashCode(IEqualityComparer comp) => GenericHashWithComparerIntrinsic(comp, fields);
            /// <summary>
            /// Goes through F#'s generic equality comparer, so the plain hash agrees with the
            /// structural Equals above.
            /// </summary>
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>What the dialog asks of the program: close it, take a loaded dataset, show an error.</summary>
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract partial class ExternalMsg
        {
            /// <summary>
            /// ErrorOccurred, and any other subclass, gets 2; equality checks the tag before the
            /// fields, so cases whose payloads have the same shape stay apart.
            /// </summary>
            public int Tag => this switch { _CloseDialog => 0, DatasetLoaded => 1, _ => 2 };

            /// <summary>
            /// One shared instance with no fields; every CloseDialog equals every other one by tag
            /// alone.
            /// </summary>
            public static ExternalMsg CloseDialog { get; } = new _CloseDialog();

            public static ExternalMsg NewDatasetLoaded(StoredDataset storedDataset, string datasetName, DelayCalculation.LoadedDataset item3) =>
                new DatasetLoaded(storedDataset, datasetName, item3);

            public static ExternalMsg NewErrorOccurred(Exception item) => new ErrorOccurred(item);

            [DebuggerTypeProxy(typeof(CloseDialogDebugView))]
            public class _CloseDialog : ExternalMsg
            {
                internal _CloseDialog() { }
            }

            [DebuggerTypeProxy(typeof(DatasetLoadedDebugView))]
            public partial class DatasetLoaded
            {
                internal readonly StoredDataset _storedDataset;
                internal readonly string _datasetName;
                internal readonly DelayCalculation.LoadedDataset item3;

                internal DatasetLoaded(StoredDataset storedDataset, string datasetName, DelayCalculation.LoadedDataset item3)
                {
                    _storedDataset = storedDataset;
                    _datasetName = datasetName;
                    this.item3 = item3;
                }
            }

            /// <summary>
            /// Each case's payload as an array; CloseDialog gives an empty array.
            /// </summary>
            object[] fields => this switch
            {
                DatasetLoaded loaded => new object[] { loaded._storedDataset, loaded._datasetName, loaded.item3 },
                ErrorOccurred error => new object[] { error.item },
                _ => Array.Empty<object>(),
            };

            /// <summary>
            /// Two messages are equal only when their tags match and their payload arrays are
            /// structurally equal.
            /// </summary>
            public bool Equals(ExternalMsg obj) => obj != null && Tag == obj.Tag && GenericEqualityERIntrinsic(fields, obj.fields);
            public bool Equals(object obj, IEqualityComparer comp) => obj is ExternalMsg that && Tag == that.Tag && GenericEqualityWithComparerIntrinsic(comp, fields, that.fields);
            public override bool Equals(object obj) => Equals(obj as ExternalMsg);
            /// <summary>
            /// Adds the tag to the payload hash, so a CloseDialog hashes as the empty array's hash
            /// plus 0.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) => Tag + GenericHashWithComparerIntrinsic(comp, fields);
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public partial class Msg
        {
            /// <summary>
            /// Each view wraps one Msg case and shows its payload under a readable property name
            /// when the debugger displays that case.
            /// </summary>
            internal class OpenStoredDatasetDebugView(OpenStoredDataset obj) { public int id => obj._id; }
            internal class RemoveStoredDatasetDebugView(RemoveStoredDataset obj) { public int Item => obj.item; }
            internal class RemoveStoredDatasetCompletedDebugView(RemoveStoredDatasetCompleted obj) { public int Item => obj.item; }
            internal class UpdateAnalysisSetNameDebugView(UpdateAnalysisSetName obj) { public string Item => obj.item; }
            internal class LoadDatasetSucceededDebugView(LoadDatasetSucceeded obj) { public DelayCalculation.LoadedDataset Item => obj.item; }
            internal class LoadDatasetFailedDebugView(LoadDatasetFailed obj) { public DelayCalculation.LoadFailureInfo Item => obj.item; }
            internal class ShowUnalignedActivitiesDialogDebugView(ShowUnalignedActivitiesDialog obj) { public string datasetName => obj._datasetName; }
            internal class SetShouldAlignActivitiesDebugView(SetShouldAlignActivities obj) { public bool shouldAlign => obj._shouldAlign; }
            internal class ShowRdaConversionDialogDebugView(ShowRdaConversionDialog obj) { public string datasetName => obj._datasetName; }
            internal class OperationCompletedDebugView(OperationCompleted obj) { public OpenProjectModel Item => obj.item; }
            internal class OperationCompletedOrCanceledDebugView(OperationCompletedOrCanceled obj) { public FSharpOption<OpenProjectModel> Item => obj.item; }
            internal class ExternalDebugView(External obj) { public ExternalMsg Item => obj.item; }
        }
    }
}
