/*
 * Holds the stored-datasets dialog's state as immutable values. StoredDataset is one row of the
 * stored list: the id, path, name and load dates that Database.readDatasets returns, plus the id
 * of the list-box row that shows it. OpenProjectModel gathers the dialog's whole state: the opened
 * snapshot nodes, their errors, the stored datasets, and the list box and search provider that
 * show and filter those datasets. StoredDatasetsSearchProvider answers the search box by matching
 * names and returning the matching rows' list-box ids, which the list box maps directly to its
 * rows. StoredDataset compares, hashes and tests equality field by field, ordering by id first.
 * The controller and the provider are mutable objects, so a new model built with the same
 * references shares their state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Da
{
    public static partial class DatasetManagement
    {
        public sealed partial class NodeStats : IEquatable<Da.DatasetManagement.NodeStats>, IComparable<Da.DatasetManagement.NodeStats>, IComparable, IStructuralEquatable, IStructuralComparable
        {
            /// <summary>
            /// A null or non-NodeStats argument gives false without reaching the typed Equals; any
            /// other argument is passed to the typed comparison.
            /// </summary>
            public override sealed bool Equals(object obj)
            {
                var that = obj as Da.DatasetManagement.NodeStats;
                if (that != null) return this.Equals(that);
                return false;
            }
        }

        /// <summary>
        /// One stored dataset as listed in the dialog, immutable once constructed; listBoxId is the
        /// row id that the list box and the search provider use to refer to it.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class StoredDataset : IEquatable<Da.DatasetManagement.StoredDataset>, IComparable<Da.DatasetManagement.StoredDataset>, IComparable, IStructuralEquatable, IStructuralComparable
        {
            /// <summary>
            /// The backing fields are internal and hidden from the debugger; the search provider
            /// reads _name and _listBoxId directly rather than through the properties.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Guid _id;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int _listBoxId;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string _path;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string _name;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal System.DateTime _firstLoad;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal System.DateTime _lastLoad;
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public Guid id { [DebuggerNonUserCode] get { return this._id; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int listBoxId { [DebuggerNonUserCode] get { return this._listBoxId; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public string path { [DebuggerNonUserCode] get { return this._path; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public string name { [DebuggerNonUserCode] get { return this._name; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public DateTime firstLoad { [DebuggerNonUserCode] get { return this._firstLoad; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public DateTime lastLoad { [DebuggerNonUserCode] get { return this._lastLoad; } }
            
            /// <summary>
            /// All six values are stored as given, with no checks; a null path or name is kept and
            /// is treated as hash 0 by GetHashCode.
            /// </summary>
            public StoredDataset(Guid id, int listBoxId, string path, string name, DateTime firstLoad, DateTime lastLoad)
            {
                this._id = id; this._listBoxId = listBoxId; this._path = path; this._name = name; this._firstLoad = firstLoad; this._lastLoad = lastLoad;
            }
            
            public override string ToString()
            {
                // Formats the record with the "%+A" structured format, which prints each field
                // with its name.
                return PrintFormatToString(new PrintfFormat<FSharpFunc<Da.DatasetManagement.StoredDataset, string>, Unit, string, string, Da.DatasetManagement.StoredDataset>("%+A")).Invoke(this);
            }
            
            /// <summary>
            /// Orders by id first; only when two ids compare equal does the rest of the comparison
            /// go to CompareStoredDatasetRest. A null argument sorts before this instance, which
            /// returns 1.
            /// </summary>
            public int CompareTo(Da.DatasetManagement.StoredDataset obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // byId is returned as soon as it is non-zero, so the remaining fields
                        // affect order only among entries with the same Guid.
                        var byId = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Guid>(LanguagePrimitives.GenericComparer, _id, (obj)._id);
                        if (byId < 0) return byId; else if (byId > 0) return byId;
                        return DatasetManagement.CompareStoredDatasetRest(this, obj, null);
                    }
                    else return 1;
                }
                else
                {
                    // Compares two nulls as equal (0), and a null before any instance (-1).
                    if (obj != null) return -1; else return 0;
                }
            }
            
            /// <summary>
            /// A non-null argument that is not a StoredDataset makes the cast throw
            /// InvalidCastException; a null one goes through as null and gives 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((Da.DatasetManagement.StoredDataset)obj);
            }
            
            /// <summary>
            /// Same ordering as the typed CompareTo, except that the supplied comparer is used for
            /// the id comparison.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var that = (Da.DatasetManagement.StoredDataset)obj;
                if (this != null)
                {
                    if (that != null)
                    {
                        var byId = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Guid>(comp, _id, that._id);
                        if (byId < 0) return byId; else if (byId > 0) return byId;
                        // The comparer passed to CompareStoredDatasetRest is null here, as in the
                        // typed CompareTo, rather than comp.
                        return DatasetManagement.CompareStoredDatasetRest(this, that, null);
                    }
                    else return 1;
                }
                else
                {
                    if (that != null) return -1; else return 0;
                }
            }
            
            /// <summary>
            /// Mixes the fields from last to first (lastLoad, firstLoad, name, path, listBoxId,
            /// id). Each step adds the field's hash to (h &lt;&lt; 6) + (h &gt;&gt; 2) of the
            /// running value h and then adds the fixed constant; for example, a running value of
            /// 256 contributes 16384 + 64 = 16448 to the next step.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int hashCode = 0;
                    // The running hash starts at 0, so the first step is just the constant plus
                    // lastLoad's hash.
                    hashCode = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, _lastLoad) + (((hashCode << 6) + (hashCode >> 2))));
                    hashCode = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DateTime>(comp, _firstLoad) + (((hashCode << 6) + (hashCode >> 2))));
                    // A null name or path contributes 0, so a null string and any string whose
                    // hash is 0 mix the same way.
                    hashCode = -1640531527 + ((((_name == null)) ? (0) : (_name.GetHashCode())) + (((hashCode << 6) + (hashCode >> 2))));
                    hashCode = -1640531527 + ((((_path == null)) ? (0) : (_path.GetHashCode())) + (((hashCode << 6) + (hashCode >> 2))));
                    hashCode = -1640531527 + (_listBoxId + (((hashCode << 6) + (hashCode >> 2))));
                    // The id is mixed last, so its hash goes through no further shifting.
                    hashCode = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Guid>(comp, _id) + (((hashCode << 6) + (hashCode >> 2))));
                    return hashCode;
                }
                else return 0;
            }
            
            /// <summary>
            /// Uses the generic equality comparer, which is the default used by hashed collections.
            /// </summary>
            public override sealed int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            
            /// <summary>
            /// The supplied comparer is used only for the id; listBoxId, path, name and both load
            /// dates are always compared directly, ordinally and by DateTime value.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    var that = obj as Da.DatasetManagement.StoredDataset;
                    if (that != null)
                    {
                        // Checks fields in declaration order and stops at the first mismatch, so
                        // two rows with different ids never reach the string comparisons.
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Guid>(comp, _id, that._id))
                        {
                            if (_listBoxId == that._listBoxId)
                            {
                                // string.Equals on two nulls is true, so two datasets that both
                                // lack a path can still be equal.
                                if (string.Equals(_path, that._path))
                                {
                                    if (string.Equals(_name, that._name))
                                    {
                                        // DateTime.Equals compares ticks only, so two loads at the
                                        // same instant but with different Kind are equal.
                                        if (DateTime.Equals(_firstLoad, that._firstLoad))
                                        {
                                            if (DateTime.Equals(_lastLoad, that._lastLoad)) return true; else return false;
                                        }
                                        else return false;
                                    }
                                    else return false;
                                }
                                else return false;
                            }
                            else return false;
                        }
                        else return false;
                    }
                    else return false;
                }
                else return obj == null;
            }
            
            /// <summary>
            /// Equal only when all six fields match; ids are compared with ER semantics (no
            /// comparer), and the remaining fields are compared in the same way as the comparer
            /// overload.
            /// </summary>
            public bool Equals(Da.DatasetManagement.StoredDataset obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Guid>(_id, obj._id))
                        {
                            if (_listBoxId == obj._listBoxId)
                            {
                                if (string.Equals(_path, obj._path))
                                {
                                    if (string.Equals(_name, obj._name))
                                    {
                                        if (DateTime.Equals(_firstLoad, obj._firstLoad))
                                        {
                                            if (DateTime.Equals(_lastLoad, obj._lastLoad)) return true; else return false;
                                        }
                                        else return false;
                                    }
                                    else return false;
                                }
                                else return false;
                            }
                            else return false;
                        }
                        else return false;
                    }
                    else return false;
                }
                else return obj == null;
            }
            
            /// <summary>
            /// Routes untyped equality to the typed Equals; a null or a different type gives false.
            /// </summary>
            public override sealed bool Equals(object obj)
            {
                var that = obj as Da.DatasetManagement.StoredDataset;
                if (that != null) return this.Equals(that);
                return false;
            }
        }

        /// <summary>
        /// Filters the stored datasets for the search box by name.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        public class StoredDatasetsSearchProvider : Da.Views.ISuperSearchBoxProvider
        {
            /// <summary>
            /// The datasets searched; this is the same array the provider was built with, so it
            /// does not track later changes to the model's list unless a new provider is built.
            /// </summary>
            internal DatasetManagement.StoredDataset[] storedDatasets;
            /// <summary>
            /// One buffer reused by every search. Each call clears it and returns it as the result,
            /// so a result is valid only until the next search.
            /// </summary>
            internal List<int> resultsBuf;

            public StoredDatasetsSearchProvider(DatasetManagement.StoredDataset[] storedDatasets)
            {
                this.storedDatasets = storedDatasets;
                this.resultsBuf = new List<int>();
            }

            /// <summary>
            /// Runs synchronously and returns a completed task. searchText and operationId are
            /// passed back unchanged with the results.
            /// </summary>
            ValueTask<(IEnumerable<int>, int, Da.Views.SuperSearchProvidedHandleTypes, string, TOperationId)> Da.Views.ISuperSearchBoxProvider.GetFilteredInHandles<TOperationId>(string searchText, TOperationId operationId)
            {
                var datasets = this.storedDatasets;
                var resultsBuf = this.resultsBuf;
                // Clearing here drops the previous call's result, which is the same list object as
                // this call returns.
                resultsBuf.Clear();
                for (int i = 0; i < datasets.Length; i++)
                {
                    var dataset = datasets[i];
                    // Case-insensitive ordinal substring match. An empty searchText matches every
                    // dataset, so all rows are returned in array order; a null searchText makes
                    // Contains throw.
                    if (dataset._name.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                    {
                        // The row's list-box id is recorded, not its array index, so the list box
                        // can map the result to its rows without another lookup.
                        resultsBuf.Add(dataset._listBoxId);
                    }
                }

                // The tuple is the buffer, its count, the handle kind marking the ints as absolute
                // list-box ids, and the echoed searchText and operationId.
                return ValueTask.FromResult(((IEnumerable<int>)resultsBuf, resultsBuf.Count, Da.Views.SuperSearchProvidedHandleTypes.IsNodeAbsoluteListBoxIds, searchText, operationId));
            }
        }

        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed partial class OpenProjectModel : IEquatable<Da.DatasetManagement.OpenProjectModel>, IStructuralEquatable
        {
            /// <summary>
            /// The top-level nodes of the dataset being opened.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Shared.IOpenedDatasetNode[] _rootNodes;
            /// <summary>
            /// Ids of nodes that are switched off.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpSet<int> _inactiveNodes;
            /// <summary>
            /// The next id to hand out to a new node.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal int _nextNodeId;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool _alignActivities;
            /// <summary>
            /// Storage-side error text pairs keyed by node id; dataErrors keeps the data-side ones
            /// under the same keys.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpMap<int, Tuple<string, string>> _storageErrors;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpMap<int, Tuple<string, string>> _dataErrors;
            /// <summary>
            /// Whether the user has changed analysisSetName.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool _hasNameBeenEdited;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal string _analysisSetName;
            /// <summary>
            /// Busy flag, with processingMessage as the optional text shown meanwhile.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool _isBusy;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal bool _isQuickLoadRequested;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpOption<string> _processingMessage;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal DatasetManagement.NodeStats _nodeStats;
            /// <summary>
            /// The stored datasets, in the order the list shows them.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal DatasetManagement.StoredDataset[] _storedDatasets;
            /// <summary>
            /// Index into storedDatasets of the picked entry, if any; it is an array index, not a
            /// listBoxId.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpOption<int> _selectedStoredDatasetIdx;
            /// <summary>
            /// Mutable controller and provider; models that hold the same references see each
            /// other's changes to their rows and search buffer.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal Controls.SuperListBoxController _storedDatasetsListBoxController;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal DatasetManagement.StoredDatasetsSearchProvider _storedDatasetsSearchProvider;
            /// <summary>
            /// Once loaded: the stored entry, a string, and the loaded data.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpValueOption<Tuple<DatasetManagement.StoredDataset, string, DelayCalculation.LoadedDataset>> _loadedDataset;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpValueOption<Controls.SuperListBoxItem[]> _unalignedActivityItems;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpValueOption<Controls.SuperListBoxItem[]> _rdaConversionItems;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal FSharpValueOption<XerCatalog.ExportXerCatalogVM> _xerCatalogModel;
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public Shared.IOpenedDatasetNode[] rootNodes { [DebuggerNonUserCode] get { return this._rootNodes; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public FSharpSet<int> inactiveNodes { [DebuggerNonUserCode] get { return this._inactiveNodes; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int nextNodeId { [DebuggerNonUserCode] get { return this._nextNodeId; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public bool alignActivities { [DebuggerNonUserCode] get { return this._alignActivities; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public FSharpMap<int, Tuple<string, string>> storageErrors { [DebuggerNonUserCode] get { return this._storageErrors; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public FSharpMap<int, Tuple<string, string>> dataErrors { [DebuggerNonUserCode] get { return this._dataErrors; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public bool hasNameBeenEdited { [DebuggerNonUserCode] get { return this._hasNameBeenEdited; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public string analysisSetName { [DebuggerNonUserCode] get { return this._analysisSetName; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 8)]
            public bool isBusy { [DebuggerNonUserCode] get { return this._isBusy; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 9)]
            public bool isQuickLoadRequested { [DebuggerNonUserCode] get { return this._isQuickLoadRequested; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 10)]
            public FSharpOption<string> processingMessage { [DebuggerNonUserCode] get { return this._processingMessage; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 11)]
            public DatasetManagement.NodeStats nodeStats { [DebuggerNonUserCode] get { return this._nodeStats; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 12)]
            public DatasetManagement.StoredDataset[] storedDatasets { [DebuggerNonUserCode] get { return this._storedDatasets; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 13)]
            public FSharpOption<int> selectedStoredDatasetIdx { [DebuggerNonUserCode] get { return this._selectedStoredDatasetIdx; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 14)]
            public Controls.SuperListBoxController storedDatasetsListBoxController { [DebuggerNonUserCode] get { return this._storedDatasetsListBoxController; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 15)]
            public DatasetManagement.StoredDatasetsSearchProvider storedDatasetsSearchProvider { [DebuggerNonUserCode] get { return this._storedDatasetsSearchProvider; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 16)]
            public FSharpValueOption<Tuple<DatasetManagement.StoredDataset, string, DelayCalculation.LoadedDataset>> loadedDataset { [DebuggerNonUserCode] get { return this._loadedDataset; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 17)]
            public FSharpValueOption<Controls.SuperListBoxItem[]> unalignedActivityItems { [DebuggerNonUserCode] get { return this._unalignedActivityItems; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 18)]
            public FSharpValueOption<Controls.SuperListBoxItem[]> rdaConversionItems { [DebuggerNonUserCode] get { return this._rdaConversionItems; } }
            
            [CompilationMapping(SourceConstructFlags.Field, 19)]
            public FSharpValueOption<XerCatalog.ExportXerCatalogVM> xerCatalogModel { [DebuggerNonUserCode] get { return this._xerCatalogModel; } }
            
            /// <summary>
            /// Stores every argument as given, with no validation or copying of the arrays, sets or
            /// maps; the fields are read-only afterwards, so a change means building a new model.
            /// </summary>
            public OpenProjectModel(Da.Shared.IOpenedDatasetNode[] rootNodes, Microsoft.FSharp.Collections.FSharpSet<int> inactiveNodes, int nextNodeId, bool alignActivities, Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<string, string>> storageErrors, Microsoft.FSharp.Collections.FSharpMap<int, System.Tuple<string, string>> dataErrors, bool hasNameBeenEdited, string analysisSetName, bool isBusy, bool isQuickLoadRequested, Microsoft.FSharp.Core.FSharpOption<string> processingMessage, Da.DatasetManagement.NodeStats nodeStats, Da.DatasetManagement.StoredDataset[] storedDatasets, Microsoft.FSharp.Core.FSharpOption<int> selectedStoredDatasetIdx, Controls.SuperListBoxController storedDatasetsListBoxController, Da.DatasetManagement.StoredDatasetsSearchProvider storedDatasetsSearchProvider, Microsoft.FSharp.Core.FSharpValueOption<System.Tuple<Da.DatasetManagement.StoredDataset, string, DelayCalculation.LoadedDataset>> loadedDataset, Microsoft.FSharp.Core.FSharpValueOption<Controls.SuperListBoxItem[]> unalignedActivityItems, Microsoft.FSharp.Core.FSharpValueOption<Controls.SuperListBoxItem[]> rdaConversionItems, Microsoft.FSharp.Core.FSharpValueOption<XerCatalog.ExportXerCatalogVM> xerCatalogModel)
            {
                this._rootNodes = rootNodes; this._inactiveNodes = inactiveNodes; this._nextNodeId = nextNodeId; this._alignActivities = alignActivities; this._storageErrors = storageErrors; this._dataErrors = dataErrors; this._hasNameBeenEdited = hasNameBeenEdited; this._analysisSetName = analysisSetName; this._isBusy = isBusy; this._isQuickLoadRequested = isQuickLoadRequested; this._processingMessage = processingMessage; this._nodeStats = nodeStats; this._storedDatasets = storedDatasets; this._selectedStoredDatasetIdx = selectedStoredDatasetIdx; this._storedDatasetsListBoxController = storedDatasetsListBoxController; this._storedDatasetsSearchProvider = storedDatasetsSearchProvider; this._loadedDataset = loadedDataset; this._unalignedActivityItems = unalignedActivityItems; this._rdaConversionItems = rdaConversionItems; this._xerCatalogModel = xerCatalogModel;
            }
            
            public override string ToString()
            {
                // Prints every field by name with "%+A", including the nested arrays and the
                // controller objects.
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Da.DatasetManagement.OpenProjectModel, string>, Unit, string, string, Da.DatasetManagement.OpenProjectModel>("%+A")).Invoke(this);
            }
        }
    }
}
