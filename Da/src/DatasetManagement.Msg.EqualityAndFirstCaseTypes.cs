/*
 * Gives the Msg union structural equality and declares its first seven case types. Each case type
 * is a subclass that keeps its payload in readonly fields and passes a fixed tag to the base
 * constructor. Both equality methods first reject a null or differently tagged argument, then
 * switch on the runtime case and compare only that case's fields. One method threads a supplied
 * IEqualityComparer into nested values, and the other uses F# generic equality directly. The
 * object override routes through the typed overload.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Da {
  public static partial class DatasetManagement {

    public partial class Msg : IEquatable<Msg>, IStructuralEquatable {

      /// <summary>
      /// Entry point for IStructuralEquatable. The tag test below is what lets the casts of other
      /// succeed: each case constructor passes its own fixed tag, so once the tags match, other has
      /// the same case type as this. Nested options, arrays and payload types go through comp.
      /// Ints, bools and strings are compared directly, so comp has no say over them.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
          // A null obj, or one that is not a Msg, becomes null here and fails the test below.
          var other = obj as Msg;
          // Different tags mean different cases, so no field is looked at. For example, RemoveNode
          // (tag 8) against DropFiles (tag 7) is false at once.
          if (other == null || _tag != other._tag) {
              return false;
          }
          // Matches on the runtime case of this, and each branch casts other to the same case type
          // on the strength of the tag check above.
          switch (this) {
              case LoadDialogCompletedOrCanceled self:
                  // Option payloads are compared by F# generic equality with comp, so None equals
                  // None and two Some values compare their contents.
                  return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self.item, ((LoadDialogCompletedOrCanceled)other).item);
              case BrowseForFilesCompleted self:
                  return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self.item, ((BrowseForFilesCompleted)other).item);
              case BrowseForFolderCompleted self:
                  return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self.item, ((BrowseForFolderCompleted)other).item);
              case DropFiles self:
                  // The string array goes through F# generic equality with comp rather than a
                  // plain reference compare.
                  return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self.item, ((DropFiles)other).item);
              case RemoveNode self:
                  return self.item == ((RemoveNode)other).item;
              case SetNodeIsActive self: {
                  var that = (SetNodeIsActive)other;
                  // Both fields must match, so SetNodeIsActive(3, true) and SetNodeIsActive(3,
                  // false) are unequal.
                  return self.item1 == that.item1 && self.item2 == that.item2;
              }
              case SetSnapshotIsActive self: {
                  var that = (SetSnapshotIsActive)other;
                  return self.item1 == that.item1 && self.item2 == that.item2;
              }
              case OpenStoredDataset self:
                  return self._id == ((OpenStoredDataset)other)._id;
              case RemoveStoredDataset self:
                  return self.item == ((RemoveStoredDataset)other).item;
              case RemoveStoredDatasetCompleted self:
                  return self.item == ((RemoveStoredDatasetCompleted)other).item;
              case UpdateAnalysisSetName self:
                  // Static string.Equals is ordinal and treats two nulls as equal; the hash maps a
                  // null name to 0, so the two stay consistent.
                  return string.Equals(self.item, ((UpdateAnalysisSetName)other).item);
              case LoadDatasetSucceeded self:
                  // Hands comp to the payload's own comparer-aware Equals, so the comparer also
                  // reaches the payload's nested fields.
                  return self.item.Equals(((LoadDatasetSucceeded)other).item, comp);
              case LoadDatasetFailed self:
                  return self.item.Equals(((LoadDatasetFailed)other).item, comp);
              case ShowUnalignedActivitiesDialog self: {
                  var that = (ShowUnalignedActivitiesDialog)other;
                  // All four fields must match, checked in declaration order; the && chain stops
                  // at the first mismatch.
                  return self._storedDataset.Equals(that._storedDataset, comp)
                      && string.Equals(self._datasetName, that._datasetName)
                      && self._dataset.Equals(that._dataset, comp)
                      && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self._unalignedActivities, that._unalignedActivities);
              }
              case SetShouldAlignActivities self:
                  return self._shouldAlign == ((SetShouldAlignActivities)other)._shouldAlign;
              case ShowRdaConversionDialog self: {
                  var that = (ShowRdaConversionDialog)other;
                  return self._storedDataset.Equals(that._storedDataset, comp)
                      && string.Equals(self._datasetName, that._datasetName)
                      && self.item3.Equals(that.item3, comp);
              }
              case OperationCompleted self:
                  return self.item.Equals(((OperationCompleted)other).item, comp);
              case OperationCompletedOrCanceled self:
                  return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self.item, ((OperationCompletedOrCanceled)other).item);
              case External self:
                  return self.item.Equals(((External)other).item, comp);
              // Any case not matched above, such as a fieldless one, equals every value with the
              // same tag, since it has no field left to compare.
              default:
                  return true;
          }
      }

      /// <summary>
      /// Typed equality used by IEquatable&lt;Msg&gt; and by the object override. It has the same
      /// shape as the comparer overload. However, nested values use the ER form of F# generic
      /// equality instead of a passed comparer, and payload types are asked through their
      /// one-argument Equals.
      /// </summary>
      public bool Equals(Msg obj)
      {
          if (obj == null || _tag != obj._tag) {
              return false;
          }
          switch (this) {
              case LoadDialogCompletedOrCanceled self:
                  return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.item, ((LoadDialogCompletedOrCanceled)obj).item);
              case BrowseForFilesCompleted self:
                  return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.item, ((BrowseForFilesCompleted)obj).item);
              case BrowseForFolderCompleted self:
                  return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.item, ((BrowseForFolderCompleted)obj).item);
              case DropFiles self:
                  return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.item, ((DropFiles)obj).item);
              case RemoveNode self:
                  return self.item == ((RemoveNode)obj).item;
              case SetNodeIsActive self: {
                  var that = (SetNodeIsActive)obj;
                  return self.item1 == that.item1 && self.item2 == that.item2;
              }
              case SetSnapshotIsActive self: {
                  var that = (SetSnapshotIsActive)obj;
                  return self.item1 == that.item1 && self.item2 == that.item2;
              }
              case OpenStoredDataset self:
                  return self._id == ((OpenStoredDataset)obj)._id;
              case RemoveStoredDataset self:
                  return self.item == ((RemoveStoredDataset)obj).item;
              case RemoveStoredDatasetCompleted self:
                  return self.item == ((RemoveStoredDatasetCompleted)obj).item;
              case UpdateAnalysisSetName self:
                  return string.Equals(self.item, ((UpdateAnalysisSetName)obj).item);
              case LoadDatasetSucceeded self:
                  return self.item.Equals(((LoadDatasetSucceeded)obj).item);
              case LoadDatasetFailed self:
                  return self.item.Equals(((LoadDatasetFailed)obj).item);
              case ShowUnalignedActivitiesDialog self: {
                  var that = (ShowUnalignedActivitiesDialog)obj;
                  return self._storedDataset.Equals(that._storedDataset)
                      && string.Equals(self._datasetName, that._datasetName)
                      && self._dataset.Equals(that._dataset)
                      && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self._unalignedActivities, that._unalignedActivities);
              }
              case SetShouldAlignActivities self:
                  return self._shouldAlign == ((SetShouldAlignActivities)obj)._shouldAlign;
              case ShowRdaConversionDialog self: {
                  var that = (ShowRdaConversionDialog)obj;
                  return self._storedDataset.Equals(that._storedDataset)
                      && string.Equals(self._datasetName, that._datasetName)
                      && self.item3.Equals(that.item3);
              }
              case OperationCompleted self:
                  return self.item.Equals(((OperationCompleted)obj).item);
              case OperationCompletedOrCanceled self:
                  return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self.item, ((OperationCompletedOrCanceled)obj).item);
              case External self:
                  return self.item.Equals(((External)obj).item);
              default:
                  return true;
          }
      }

      /// <summary>
      /// Sealed, so no case subclass can replace it. A null obj, or one that is not a Msg, gives
      /// false; anything else goes to Equals(Msg).
      /// </summary>
      public sealed override bool Equals(object obj)
      {
          var other = obj as Msg;
          if (other != null) {
              return Equals(other);
          }
          return false;
      }

      /// <summary>
      /// Case with tag 1 holding an optional OpenProjectModel; both equality methods and the hash
      /// read item directly.
      /// </summary>
      public class LoadDialogCompletedOrCanceled : Msg {
          internal readonly FSharpOption<OpenProjectModel> item;

          /// <summary>
          /// Internal, so only code in this assembly can call it; tag 1 must match the tag 1 branch
          /// in GetHashCode(comp), which casts to this type.
          /// </summary>
          internal LoadDialogCompletedOrCanceled(FSharpOption<OpenProjectModel> item) : base(1)
          {
              this.item = item;
          }

          public FSharpOption<OpenProjectModel> Item => item;
      }

      /// <summary>
      /// Case with tag 5 holding an optional array of paths; the hash branch for tag 5 casts to
      /// this type, so the two numbers must stay in step.
      /// </summary>
      public class BrowseForFilesCompleted : Msg {
          internal readonly FSharpOption<string[]> item;

          internal BrowseForFilesCompleted(FSharpOption<string[]> item) : base(5)
          {
              this.item = item;
          }

          public FSharpOption<string[]> Item => item;
      }

      /// <summary>
      /// Case with tag 6 holding an optional single string.
      /// </summary>
      public class BrowseForFolderCompleted : Msg {
          internal readonly FSharpOption<string> item;

          internal BrowseForFolderCompleted(FSharpOption<string> item) : base(6)
          {
              this.item = item;
          }

          public FSharpOption<string> Item => item;
      }

      /// <summary>
      /// Case with tag 7 holding a bare string array rather than an option. The array reference is
      /// stored as given, so later changes to the caller's array show through Item and affect
      /// equality.
      /// </summary>
      public class DropFiles : Msg {
          internal readonly string[] item;

          internal DropFiles(string[] item) : base(7)
          {
              this.item = item;
          }

          public string[] Item => item;
      }

      /// <summary>
      /// Case with tag 8 holding one int, compared with == and added as-is into the hash.
      /// </summary>
      public class RemoveNode : Msg {
          internal readonly int item;

          internal RemoveNode(int item) : base(8)
          {
              this.item = item;
          }

          public int Item => item;
      }

      /// <summary>
      /// Case with tag 9 holding an int and a bool; equality needs both to match.
      /// </summary>
      public class SetNodeIsActive : Msg {
          internal readonly int item1;
          internal readonly bool item2;

          internal SetNodeIsActive(int item1, bool item2) : base(9)
          {
              this.item1 = item1;
              this.item2 = item2;
          }

          public int Item1 => item1;

          public bool Item2 => item2;
      }

      public partial class SetSnapshotIsActive : Msg {
          /// <summary>
          /// Case with tag 10 that has the same int/bool shape as SetNodeIsActive; the separate tag
          /// keeps the two from comparing equal even when their fields match.
          /// </summary>
          internal readonly int item1;
          internal readonly bool item2;

          internal SetSnapshotIsActive(int item1, bool item2) : base(10)
          {
              this.item1 = item1;
              this.item2 = item2;
          }
      }
    }
  }
}
