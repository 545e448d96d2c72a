/*
 * Gives each Msg case a hash built from its tag and its fields: the running value starts at the
 * case's tag, and each field is folded in with one mixing step. Fields that are F# values go
 * through their own GetHashCode(comp) or through LanguagePrimitives' generic hashing with the
 * supplied comparer, while bools become 0 or 1, ints and enums are added as numbers and strings
 * use their own GetHashCode. The parameterless override hands in GenericEqualityComparer, the same
 * comparer the parameterless Equals uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Da.Shared;
using Annotations;

namespace Da
{
  public static partial class Program
  {
    public partial class Msg : System.IEquatable<Msg>, IStructuralEquatable
    {
      /// <summary>
      /// The switch on Tag decides which subclass this is cast to, so each branch's tag must match
      /// the base(n) value that class's constructor passes.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        if (this is Msg msg) {
          int hashCode = 0;
          switch (Tag) {
            case 4: {
                var self = (DatasetManagement)this;
                // Each step computes (-1640531527 + f) + ((h << 6) + (h >> 2)) from the running
                // value h and the field hash f; in the default unchecked context the sums wrap on
                // overflow instead of throwing.
                hashCode = 4;
                // The nested message's hash takes the same comparer, so its own fields count too.
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 5: {
                var self = (DatasetInitialized)this;
                hashCode = 5;
                // Fields go in from item5 down to item1; swapping two steps changes the result,
                // because each step shifts the running value before adding the next field.
                hashCode = (-1640531527 + self.item5.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                hashCode = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DelayCalculation.ScheduleInputsOutputsCache>(comp, self.item4)) + ((hashCode << 6) + (hashCode >> 2));
                // A null string contributes 0; otherwise the string's own GetHashCode is used
                // rather than comp.
                hashCode = (-1640531527 + (((object)self.item3 == null) ? 0 : (((object)self.item3)?.GetHashCode() ?? 0))) + ((hashCode << 6) + (hashCode >> 2));
                hashCode = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Guid>(comp, self.item2)) + ((hashCode << 6) + (hashCode >> 2));
                hashCode = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TimeSpan>(comp, self.item1)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 6: {
                var self = (CancelDatasetProcessing)this;
                hashCode = 6;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 7: {
                var self = (SelectTimelineNode)this;
                hashCode = 7;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 8: {
                var self = (SelectActivity)this;
                hashCode = 8;
                hashCode = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<SelectActivityArgs>(comp, self.item)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 9: {
                var self = (FindActivity)this;
                hashCode = 9;
                hashCode = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FindActivityArgs>(comp, self.item)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 10: {
                var self = (SelectScreen)this;
                hashCode = 10;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 11: {
                var self = (GoToReportSection)this;
                hashCode = 11;
                // The int field is added as it is, with no hash call of its own.
                hashCode = (-1640531527 + self._sectionId) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 14: {
                var self = (OnReportExportComplete)this;
                hashCode = 14;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 17: {
                var self = (GanttSelectRow)this;
                hashCode = 17;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 20: {
                var self = (GanttChangeSelectedActivitySubView)this;
                hashCode = 20;
                // The enum contributes its underlying int value.
                hashCode = (-1640531527 + (int)self.item) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 21: {
                var self = (SetGanttSortField)this;
                hashCode = 21;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 22: {
                var self = (SetGanttSortFieldIsAscending)this;
                hashCode = 22;
                // With item true: 22 << 6 is 1408 and 22 >> 2 is 5, so the result is (-1640531527
                // + 1) + 1413 = -1640530113; with false it is one less.
                hashCode = (-1640531527 + (self.item ? 1 : 0)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 23: {
                var self = (SetGanttIsGroupedByWbs)this;
                hashCode = 23;
                hashCode = (-1640531527 + (self.item ? 1 : 0)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 24: {
                var self = (SetGanttIsFilteringEnabled)this;
                hashCode = 24;
                hashCode = (-1640531527 + (self.item ? 1 : 0)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 25: {
                var self = (SetGanttMustAllFiltersMatch)this;
                hashCode = 25;
                hashCode = (-1640531527 + (self.item ? 1 : 0)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 26: {
                var self = (SetGanttFilterIsActive)this;
                hashCode = 26;
                // Two-field cases fold the later field first: here item2's 0 or 1, then item1's
                // hash.
                hashCode = (-1640531527 + (self.item2 ? 1 : 0)) + ((hashCode << 6) + (hashCode >> 2));
                hashCode = (-1640531527 + self.item1.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 27: {
                var self = (SetGanttShowExceptionLines)this;
                hashCode = 27;
                hashCode = (-1640531527 + (self.item ? 1 : 0)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 33: {
                var self = (OnGanttExportComplete)this;
                hashCode = 33;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 36: {
                var self = (SetLabelsMode)this;
                hashCode = 36;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 37: {
                var self = (SetColorsMode)this;
                hashCode = 37;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 38: {
                var self = (SetIsLegendPaneExpanded)this;
                hashCode = 38;
                hashCode = (-1640531527 + (self.item ? 1 : 0)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 39: {
                var self = (SetPartitionScheme)this;
                hashCode = 39;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 40: {
                var self = (SetShowDelayAnnotations)this;
                hashCode = 40;
                hashCode = (-1640531527 + (self.item ? 1 : 0)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 41: {
                var self = (SetNodeExpansion)this;
                hashCode = 41;
                hashCode = (-1640531527 + (self.item2 ? 1 : 0)) + ((hashCode << 6) + (hashCode >> 2));
                // The int item1 goes in last, added directly like other int fields.
                hashCode = (-1640531527 + self.item1) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 42: {
                var self = (SetIsFindActive)this;
                hashCode = 42;
                // Named fields follow the same order rule: _openSearchAutomatically before
                // _isActive.
                hashCode = (-1640531527 + (self._openSearchAutomatically ? 1 : 0)) + ((hashCode << 6) + (hashCode >> 2));
                hashCode = (-1640531527 + (self._isActive ? 1 : 0)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 43: {
                var self = (SetActivityToFind)this;
                hashCode = 43;
                hashCode = (-1640531527 + (self._focusOnActivity ? 1 : 0)) + ((hashCode << 6) + (hashCode >> 2));
                hashCode = (-1640531527 + self.item1.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 44: {
                var self = (SetTargetActivityView)this;
                hashCode = 44;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 46: {
                var self = (EditNearCritical)this;
                hashCode = 46;
                // The double goes through F# generic hashing with the comparer rather than a cast
                // to int.
                hashCode = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.item)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 50: {
                var self = (UpdatePanes)this;
                hashCode = 50;
                // Three fields go in as _state, then _setting with null as 0, then item1.
                hashCode = (-1640531527 + self._state.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                hashCode = (-1640531527 + (((object)self._setting == null) ? 0 : (((object)self._setting)?.GetHashCode() ?? 0))) + ((hashCode << 6) + (hashCode >> 2));
                hashCode = (-1640531527 + self.item1.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 51: {
                var self = (UpdateGanttColumns)this;
                hashCode = 51;
                // The array is passed to F# generic hashing with the comparer rather than hashed
                // by its reference.
                hashCode = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<GanttColumn[]>(comp, self.item)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 52: {
                var self = (ReanalysisCompletedAfterTargetChanged)this;
                hashCode = 52;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 53: {
                var self = (ReanalysisCompletedAfterNearCriticalEdit)this;
                hashCode = 53;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 54: {
                var self = (SelectNetworkNode)this;
                hashCode = 54;
                // The int item2 is added directly before item1's hash.
                hashCode = (-1640531527 + self.item2) + ((hashCode << 6) + (hashCode >> 2));
                hashCode = (-1640531527 + self.item1.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 55: {
                var self = (SetAnnotationPages)this;
                hashCode = 55;
                hashCode = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<AnnotationPage[]>(comp, self.item)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 58: {
                var self = (GoToNetworkActivity)this;
                hashCode = 58;
                hashCode = (-1640531527 + self.item.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 59: {
                var self = (GoToGanttActivity)this;
                hashCode = 59;
                hashCode = (-1640531527 + self._focusBehavior.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                hashCode = (-1640531527 + self.item1.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 60: {
                var self = (ChangeRevisionSortKey)this;
                hashCode = 60;
                hashCode = (-1640531527 + self.item3.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                // The int _keyNumber sits between item3 and item1, so the three fields mix in that
                // fixed order.
                hashCode = (-1640531527 + self._keyNumber) + ((hashCode << 6) + (hashCode >> 2));
                hashCode = (-1640531527 + self.item1.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 61: {
                var self = (ChangeRevisionSortKeyDirection)this;
                hashCode = 61;
                hashCode = (-1640531527 + self.item3.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                hashCode = (-1640531527 + self._keyNumber) + ((hashCode << 6) + (hashCode >> 2));
                // Same three-step shape as ChangeRevisionSortKey; only the starting tag, 61
                // against 60, tells the two apart.
                hashCode = (-1640531527 + self.item1.GetHashCode(comp)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 66: {
                var self = (ErrorOccurred)this;
                hashCode = 66;
                // The exception goes through generic hashing with the comparer, like the other
                // non-F# payloads.
                hashCode = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Exception>(comp, self.item)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            case 67: {
                var self = (CompoundMsg)this;
                hashCode = 67;
                // The message sequence is handed to generic hashing as a whole, with no step per
                // element here.
                hashCode = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<IEnumerable<Msg>>(comp, self.item)) + ((hashCode << 6) + (hashCode >> 2));
                return hashCode;
              }
            default: {
                // Any tag without a branch above hashes to the bare tag with no mixing step, so
                // every message of such a case shares one hash.
                return msg._tag;
              }
          }
        }

        return 0;
      }

      public sealed override int GetHashCode() {
        // Uses the same comparer as the parameterless Equals, so both sides of a Dictionary or
        // HashSet lookup judge messages by one rule.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
    }

  }
}
