/*
 * Defines message types nested in DatasetManagement, laid out as F# discriminated unions: the
 * FSharp.Core CompilationMapping attributes record which union case a class or member belongs to
 * and the position of each field within that case. ExternalMsg's cases are subclasses that carry
 * data. DatasetLoaded holds three values and ErrorOccurred holds one exception, and debugger proxy
 * classes repeat their fields for the debugger's view. Msg keeps its case number in a readonly
 * _tag. Cases without data are served from static readonly singletons built during type
 * initialization, while cases with data come from New... factory methods that allocate a fresh
 * subclass instance on every call. Callers test the case through the Is... properties, which
 * compare Tag with a fixed case number, before reading the data of the matching subclass.
 */
namespace Da

{
  public static partial class DatasetManagement
  {
    public abstract partial class ExternalMsg : global::System.IEquatable<DatasetManagement.ExternalMsg>, global::System.Collections.IStructuralEquatable
    {
      public partial class DatasetLoaded : DatasetManagement.ExternalMsg
      {
        /// <summary>
        /// The attribute's numbers (Field, 1, 0) mark this as field 0 of union case 1 of
        /// ExternalMsg. The property has only a getter, so once an instance exists, storedDataset
        /// cannot be changed through it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public DatasetManagement.StoredDataset storedDataset
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return this._storedDataset;
          }
        }

        /// <summary>
        /// Field 1 of case 1. The getter hands back the stored string unchanged, so nothing here
        /// turns a null or empty name into anything else; it is whatever the creator of the
        /// instance supplied.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string datasetName
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return this._datasetName;
          }
        }

        /// <summary>
        /// Third field of case 1 (sequence number 2), typed DelayCalculation.LoadedDataset, the
        /// same type that Msg.NewLoadDatasetSucceeded carries. The getter returns the field item3
        /// that DatasetLoadedDebugView also reads, so both always show the same object.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 2)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public DelayCalculation.LoadedDataset Item3
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return this.item3;
          }
        }
      }

      /// <summary>
      /// Case 2 of ExternalMsg. DebuggerTypeProxy routes the debugger's expanded view to
      /// ErrorOccurredDebugView, while DebuggerDisplay calls __DebugDisplay() for the one-line
      /// summary, and nq keeps that text from being shown in quotes.
      /// </summary>
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(DatasetManagement.ExternalMsg.ErrorOccurredDebugView))]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class ErrorOccurred : DatasetManagement.ExternalMsg
      {
        /// <summary>
        /// Hidden from the debugger so the exception is listed once, through Item or the proxy,
        /// rather than twice. Being readonly, it is written only by the constructor below.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.Exception item;

        /// <summary>
        /// The constructor is internal, so code outside this assembly cannot build an ErrorOccurred
        /// directly. It stores the exception exactly as passed, with no null check, so Item returns
        /// null if null was given.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ErrorOccurred(global::System.Exception item)
        {
          this.item = item;
        }

        /// <summary>
        /// Field 0 of case 2. The getter returns the same reference the constructor stored; it is
        /// never wrapped or copied here.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::System.Exception Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return this.item;
          }
        }
      }

      /// <summary>
      /// Debugger proxy built around a _CloseDialog. Its only field is marked DebuggerBrowsable
      /// Never, so the debugger lists no members when it expands an object through this view.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class CloseDialogDebugView
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal DatasetManagement.ExternalMsg._CloseDialog _obj;

        [global::System.Diagnostics.DebuggerNonUserCode]
        public CloseDialogDebugView(DatasetManagement.ExternalMsg._CloseDialog obj)
        {
          this._obj = obj;
        }
      }

      /// <summary>
      /// Debugger proxy for DatasetLoaded. Its properties read the backing fields of _obj directly
      /// rather than calling the public getters, and they mirror those getters name for name and
      /// position for position.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class DatasetLoadedDebugView
      {
        /// <summary>
        /// Hidden so the debugger shows the three field properties below instead of a nested copy
        /// of the whole object.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal DatasetManagement.ExternalMsg.DatasetLoaded _obj;

        [global::System.Diagnostics.DebuggerNonUserCode]
        public DatasetLoadedDebugView(DatasetManagement.ExternalMsg.DatasetLoaded obj)
        {
          this._obj = obj;
        }

        /// <summary>
        /// Carries the same CompilationMapping numbers (case 1, field 0) as
        /// DatasetLoaded.storedDataset, so the two views line up field by field.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public DatasetManagement.StoredDataset storedDataset
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return this._obj._storedDataset;
          }
        }

        /// <summary>
        /// Same numbering as DatasetLoaded.datasetName, field 1 of case 1.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string datasetName
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return this._obj._datasetName;
          }
        }

        /// <summary>
        /// Same numbering as DatasetLoaded.Item3. It reads item3, the field behind that property.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 2)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public DelayCalculation.LoadedDataset Item3
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return this._obj.item3;
          }
        }
      }

      /// <summary>
      /// The proxy named by the DebuggerTypeProxy attribute on ErrorOccurred, so expanding an
      /// ErrorOccurred in the debugger shows this class's Item rather than the raw item field.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class ErrorOccurredDebugView
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal DatasetManagement.ExternalMsg.ErrorOccurred _obj;

        [global::System.Diagnostics.DebuggerNonUserCode]
        public ErrorOccurredDebugView(DatasetManagement.ExternalMsg.ErrorOccurred obj)
        {
          this._obj = obj;
        }

        /// <summary>
        /// Returns _obj.item directly. A null exception stored by the constructor therefore shows
        /// here as null.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::System.Exception Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return this._obj.item;
          }
        }
      }
    }

    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public partial class Msg : global::System.IEquatable<DatasetManagement.Msg>, global::System.Collections.IStructuralEquatable
    {
      /// <summary>
      /// The case number for this instance, set once by the constructor. For example,
      /// _unique_CancelDialog holds 2, and IsCancelDialog tests for that same value.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly int _tag;

      /// <summary>
      /// The single shared instance for case 0. Every read of LoadDialog returns this same object,
      /// so two LoadDialog messages are one reference with tag 0, and IsLoadDialog is true for it.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_LoadDialog = new DatasetManagement.Msg(0);

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static DatasetManagement.Msg LoadDialog
      {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        get
        {
          return DatasetManagement.Msg._unique_LoadDialog;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsLoadDialog
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 0;
        }
      }

      /// <summary>
      /// Case 1 carries an FSharpOption&lt;OpenProjectModel&gt;. In F#, an option's None is a null
      /// reference at runtime, so item may legitimately be null here, meaning no model. Each call
      /// allocates a new LoadDialogCompletedOrCanceled.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      public static DatasetManagement.Msg NewLoadDialogCompletedOrCanceled(global::Microsoft.FSharp.Core.FSharpOption<DatasetManagement.OpenProjectModel> item)
      {
        return new DatasetManagement.Msg.LoadDialogCompletedOrCanceled(item);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsLoadDialogCompletedOrCanceled
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 1;
        }
      }

      /// <summary>
      /// Shared instance with tag 2, returned by CancelDialog below.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_CancelDialog = new DatasetManagement.Msg(2);

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static DatasetManagement.Msg CancelDialog
      {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
        get
        {
          return DatasetManagement.Msg._unique_CancelDialog;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsCancelDialog
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 2;
        }
      }

      /// <summary>
      /// Shared instance with tag 3. Unlike case 5, BrowseForFilesCompleted, it carries no data.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_BrowseForFiles = new DatasetManagement.Msg(3);

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static DatasetManagement.Msg BrowseForFiles
      {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
        get
        {
          return DatasetManagement.Msg._unique_BrowseForFiles;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsBrowseForFiles
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 3;
        }
      }

      /// <summary>
      /// Shared instance with tag 4, the data-free counterpart to case 6, BrowseForFolderCompleted.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_BrowseForFolder = new DatasetManagement.Msg(4);

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static DatasetManagement.Msg BrowseForFolder
      {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
        get
        {
          return DatasetManagement.Msg._unique_BrowseForFolder;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsBrowseForFolder
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 4;
        }
      }

      /// <summary>
      /// Case 5 wraps an optional string array. None (null) and Some of an empty array are
      /// different values: the first is no result at all, the second is a result holding zero
      /// paths.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)]
      public static DatasetManagement.Msg NewBrowseForFilesCompleted(global::Microsoft.FSharp.Core.FSharpOption<string[]> item)
      {
        return new DatasetManagement.Msg.BrowseForFilesCompleted(item);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsBrowseForFilesCompleted
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 5;
        }
      }

      /// <summary>
      /// Case 6 wraps an optional single string. As with case 5, None reaches this method as null.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6)]
      public static DatasetManagement.Msg NewBrowseForFolderCompleted(global::Microsoft.FSharp.Core.FSharpOption<string> item)
      {
        return new DatasetManagement.Msg.BrowseForFolderCompleted(item);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsBrowseForFolderCompleted
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 6;
        }
      }

      /// <summary>
      /// Case 7 takes a plain string array with no option around it. This method does not check for
      /// null or an empty array before storing it.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 7)]
      public static DatasetManagement.Msg NewDropFiles(string[] item)
      {
        return new DatasetManagement.Msg.DropFiles(item);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsDropFiles
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 7;
        }
      }

      /// <summary>
      /// Case 8 carries one int. Nothing here checks its range, so negative values are accepted as
      /// given.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 8)]
      public static DatasetManagement.Msg NewRemoveNode(int item)
      {
        return new DatasetManagement.Msg.RemoveNode(item);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsRemoveNode
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 8;
        }
      }

      /// <summary>
      /// Case 9 takes two values in order: the int as item1 and the bool as item2. Swapping call
      /// sites between this and case 10 compiles, because the shapes are identical.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 9)]
      public static DatasetManagement.Msg NewSetNodeIsActive(int item1, bool item2)
      {
        return new DatasetManagement.Msg.SetNodeIsActive(item1, item2);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsSetNodeIsActive
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 9;
        }
      }

      /// <summary>
      /// Case 10 has the same int and bool shape as case 9, but its tag is 10. A value built here
      /// gives false for IsSetNodeIsActive even with the same arguments, and structural equality
      /// between the two cases fails on the tag.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 10)]
      public static DatasetManagement.Msg NewSetSnapshotIsActive(int item1, bool item2)
      {
        return new DatasetManagement.Msg.SetSnapshotIsActive(item1, item2);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsSetSnapshotIsActive
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 10;
        }
      }

      /// <summary>
      /// Shared instance with tag 11, exposed as OpenNewDataset below.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_OpenNewDataset = new DatasetManagement.Msg(11);

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static DatasetManagement.Msg OpenNewDataset
      {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 11)]
        get
        {
          return DatasetManagement.Msg._unique_OpenNewDataset;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsOpenNewDataset
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 11;
        }
      }

      /// <summary>
      /// Case 12 takes a single int named _id, passed unchanged to the OpenStoredDataset
      /// constructor.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 12)]
      public static DatasetManagement.Msg NewOpenStoredDataset(int _id)
      {
        return new DatasetManagement.Msg.OpenStoredDataset(_id);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsOpenStoredDataset
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 12;
        }
      }

      /// <summary>
      /// Shared instance with tag 13, exposed as RequestQuickLoad.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_RequestQuickLoad = new DatasetManagement.Msg(13);

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static DatasetManagement.Msg RequestQuickLoad
      {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 13)]
        get
        {
          return DatasetManagement.Msg._unique_RequestQuickLoad;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsRequestQuickLoad
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 13;
        }
      }

      /// <summary>
      /// Case 14 carries an int, with the same shape as case 15. The two are told apart only by
      /// tag, 14 versus 15.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 14)]
      public static DatasetManagement.Msg NewRemoveStoredDataset(int item)
      {
        return new DatasetManagement.Msg.RemoveStoredDataset(item);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsRemoveStoredDataset
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 14;
        }
      }

      /// <summary>
      /// Case 15, RemoveStoredDatasetCompleted, also carries one int.
      /// IsRemoveStoredDatasetCompleted checks for 15, not 14.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 15)]
      public static DatasetManagement.Msg NewRemoveStoredDatasetCompleted(int item)
      {
        return new DatasetManagement.Msg.RemoveStoredDatasetCompleted(item);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsRemoveStoredDatasetCompleted
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 15;
        }
      }

      /// <summary>
      /// Case 16 carries a string, stored without trimming or a null check.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 16)]
      public static DatasetManagement.Msg NewUpdateAnalysisSetName(string item)
      {
        return new DatasetManagement.Msg.UpdateAnalysisSetName(item);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsUpdateAnalysisSetName
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 16;
        }
      }

      /// <summary>
      /// Shared instance with tag 17. The data-carrying outcomes of case 17 are cases 18 and 19,
      /// just below.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_LoadDataset = new DatasetManagement.Msg(17);

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public static DatasetManagement.Msg LoadDataset
      {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 17)]
        get
        {
          return DatasetManagement.Msg._unique_LoadDataset;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsLoadDataset
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 17;
        }
      }

      /// <summary>
      /// Case 18 carries a DelayCalculation.LoadedDataset, the same type held in
      /// ExternalMsg.DatasetLoaded.Item3.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 18)]
      public static DatasetManagement.Msg NewLoadDatasetSucceeded(DelayCalculation.LoadedDataset item)
      {
        return new DatasetManagement.Msg.LoadDatasetSucceeded(item);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsLoadDatasetSucceeded
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 18;
        }
      }

      /// <summary>
      /// Case 19 carries a DelayCalculation.LoadFailureInfo. Like every factory here, it returns a
      /// new object on each call.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 19)]
      public static DatasetManagement.Msg NewLoadDatasetFailed(DelayCalculation.LoadFailureInfo item)
      {
        return new DatasetManagement.Msg.LoadDatasetFailed(item);
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsLoadDatasetFailed
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.Tag == 19;
        }
      }

      /// <summary>
      /// Shared instance with tag 22, built once when the Msg type is initialized.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_CancelUnalignedActivities = new DatasetManagement.Msg(22);

      /// <summary>
      /// Shared instance with tag 23, also built at type initialization.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_SubmitUnalignedActivities = new DatasetManagement.Msg(23);

      /// <summary>
      /// Shared instance with tag 25.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_CancelRdaConversion = new DatasetManagement.Msg(25);

      /// <summary>
      /// Shared instance with tag 26.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_SubmitRdaConversion = new DatasetManagement.Msg(26);

      /// <summary>
      /// Shared instance with tag 27.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_ShowExportXerCatalogDialog = new DatasetManagement.Msg(27);

      /// <summary>
      /// Shared instance with tag 28.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_CloseExportXerCatalogDialog = new DatasetManagement.Msg(28);

      /// <summary>
      /// Shared instance with tag 32, the highest case number that appears in this file.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly DatasetManagement.Msg _unique_NoOp = new DatasetManagement.Msg(32);

      /// <summary>
      /// The internal constructor that the static singleton fields above use to fix each data-free
      /// case's number. It stores whatever int it receives with no range check, so the tag's
      /// meaning rests entirely on the number each caller passes.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Msg(int _tag)
      {
        this._tag = _tag;
      }
    }
  }
}
