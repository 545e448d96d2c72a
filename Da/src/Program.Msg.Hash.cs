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
      public int GetHashCode(IEqualityComparer comp) {
        if (this is Msg tmp) {
          int num = 0;
          switch (Tag) {
            case 4: {
                var tmp3 = (DatasetManagement)(object)this;
                num = 4;
                num = (-1640531527 + tmp3.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 5: {
                var tmp4 = (DatasetInitialized)(object)this;
                num = 5;
                num = (-1640531527 + tmp4.item5.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<DelayCalculation.ScheduleInputsOutputsCache>(comp, tmp4.item4)) + ((num << 6) + (num >> 2));
                num = (-1640531527 + (((object)tmp4.item3 == null) ? 0 : (((object)tmp4.item3)?.GetHashCode() ?? 0))) + ((num << 6) + (num >> 2));
                num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Guid>(comp, tmp4.item2)) + ((num << 6) + (num >> 2));
                num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TimeSpan>(comp, tmp4.item1)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 6: {
                var tmp5 = (CancelDatasetProcessing)(object)this;
                num = 6;
                num = (-1640531527 + tmp5.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 7: {
                var tmp8 = (SelectTimelineNode)(object)this;
                num = 7;
                num = (-1640531527 + tmp8.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 8: {
                var tmp9 = (SelectActivity)(object)this;
                num = 8;
                num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<SelectActivityArgs>(comp, tmp9.item)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 9: {
                var tmp10 = (FindActivity)(object)this;
                num = 9;
                num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FindActivityArgs>(comp, tmp10.item)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 10: {
                var tmp11 = (SelectScreen)(object)this;
                num = 10;
                num = (-1640531527 + tmp11.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 11: {
                var tmp12 = (GoToReportSection)(object)this;
                num = 11;
                num = (-1640531527 + tmp12._sectionId) + ((num << 6) + (num >> 2));
                return num;
              }
            case 14: {
                var tmp13 = (OnReportExportComplete)(object)this;
                num = 14;
                num = (-1640531527 + tmp13.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 17: {
                var tmp15 = (GanttSelectRow)(object)this;
                num = 17;
                num = (-1640531527 + tmp15.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 20: {
                var tmp16 = (GanttChangeSelectedActivitySubView)(object)this;
                num = 20;
                num = (-1640531527 + (int)tmp16.item) + ((num << 6) + (num >> 2));
                return num;
              }
            case 21: {
                var tmp17 = (SetGanttSortField)(object)this;
                num = 21;
                num = (-1640531527 + tmp17.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 22: {
                var tmp18 = (SetGanttSortFieldIsAscending)(object)this;
                num = 22;
                num = (-1640531527 + (tmp18.item ? 1 : 0)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 23: {
                var tmp19 = (SetGanttIsGroupedByWbs)(object)this;
                num = 23;
                num = (-1640531527 + (tmp19.item ? 1 : 0)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 24: {
                var tmp20 = (SetGanttIsFilteringEnabled)(object)this;
                num = 24;
                num = (-1640531527 + (tmp20.item ? 1 : 0)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 25: {
                var tmp21 = (SetGanttMustAllFiltersMatch)(object)this;
                num = 25;
                num = (-1640531527 + (tmp21.item ? 1 : 0)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 26: {
                var tmp22 = (SetGanttFilterIsActive)(object)this;
                num = 26;
                num = (-1640531527 + (tmp22.item2 ? 1 : 0)) + ((num << 6) + (num >> 2));
                num = (-1640531527 + tmp22.item1.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 27: {
                var tmp23 = (SetGanttShowExceptionLines)(object)this;
                num = 27;
                num = (-1640531527 + (tmp23.item ? 1 : 0)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 33: {
                var tmp24 = (OnGanttExportComplete)(object)this;
                num = 33;
                num = (-1640531527 + tmp24.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 36: {
                var tmp25 = (SetLabelsMode)(object)this;
                num = 36;
                num = (-1640531527 + tmp25.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 37: {
                var tmp26 = (SetColorsMode)(object)this;
                num = 37;
                num = (-1640531527 + tmp26.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 38: {
                var tmp27 = (SetIsLegendPaneExpanded)(object)this;
                num = 38;
                num = (-1640531527 + (tmp27.item ? 1 : 0)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 39: {
                var tmp28 = (SetPartitionScheme)(object)this;
                num = 39;
                num = (-1640531527 + tmp28.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 40: {
                var tmp29 = (SetShowDelayAnnotations)(object)this;
                num = 40;
                num = (-1640531527 + (tmp29.item ? 1 : 0)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 41: {
                var tmp30 = (SetNodeExpansion)(object)this;
                num = 41;
                num = (-1640531527 + (tmp30.item2 ? 1 : 0)) + ((num << 6) + (num >> 2));
                num = (-1640531527 + tmp30.item1) + ((num << 6) + (num >> 2));
                return num;
              }
            case 42: {
                var tmp31 = (SetIsFindActive)(object)this;
                num = 42;
                num = (-1640531527 + (tmp31._openSearchAutomatically ? 1 : 0)) + ((num << 6) + (num >> 2));
                num = (-1640531527 + (tmp31._isActive ? 1 : 0)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 43: {
                var tmp32 = (SetActivityToFind)(object)this;
                num = 43;
                num = (-1640531527 + (tmp32._focusOnActivity ? 1 : 0)) + ((num << 6) + (num >> 2));
                num = (-1640531527 + tmp32.item1.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 44: {
                var tmp33 = (SetTargetActivityView)(object)this;
                num = 44;
                num = (-1640531527 + tmp33.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 46: {
                var tmp34 = (EditNearCritical)(object)this;
                num = 46;
                num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, tmp34.item)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 50: {
                var tmp35 = (UpdatePanes)(object)this;
                num = 50;
                num = (-1640531527 + tmp35._state.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                num = (-1640531527 + (((object)tmp35._setting == null) ? 0 : (((object)tmp35._setting)?.GetHashCode() ?? 0))) + ((num << 6) + (num >> 2));
                num = (-1640531527 + tmp35.item1.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 51: {
                var tmp36 = (UpdateGanttColumns)(object)this;
                num = 51;
                num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<GanttColumn[]>(comp, tmp36.item)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 52: {
                var tmp37 = (ReanalysisCompletedAfterTargetChanged)(object)this;
                num = 52;
                num = (-1640531527 + tmp37.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 53: {
                var tmp38 = (ReanalysisCompletedAfterNearCriticalEdit)(object)this;
                num = 53;
                num = (-1640531527 + tmp38.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 54: {
                var tmp39 = (SelectNetworkNode)(object)this;
                num = 54;
                num = (-1640531527 + tmp39.item2) + ((num << 6) + (num >> 2));
                num = (-1640531527 + tmp39.item1.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 55: {
                var tmp40 = (SetAnnotationPages)(object)this;
                num = 55;
                num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<AnnotationPage[]>(comp, tmp40.item)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 58: {
                var tmp41 = (GoToNetworkActivity)(object)this;
                num = 58;
                num = (-1640531527 + tmp41.item.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 59: {
                var tmp42 = (GoToGanttActivity)(object)this;
                num = 59;
                num = (-1640531527 + tmp42._focusBehvaior.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                num = (-1640531527 + tmp42.item1.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 60: {
                var tmp43 = (ChangeRevisionSortKey)(object)this;
                num = 60;
                num = (-1640531527 + tmp43.item3.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                num = (-1640531527 + tmp43._keyNumber) + ((num << 6) + (num >> 2));
                num = (-1640531527 + tmp43.item1.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 61: {
                var tmp44 = (ChangeRevisionSortKeyDirection)(object)this;
                num = 61;
                num = (-1640531527 + tmp44.item3.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                num = (-1640531527 + tmp44._keyNumber) + ((num << 6) + (num >> 2));
                num = (-1640531527 + tmp44.item1.GetHashCode(comp)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 66: {
                var tmp45 = (ErrorOccurred)(object)this;
                num = 66;
                num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Exception>(comp, tmp45.item)) + ((num << 6) + (num >> 2));
                return num;
              }
            case 67: {
                var tmp46 = (CompoundMsg)(object)this;
                num = 67;
                num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<IEnumerable<Msg>>(comp, tmp46.item)) + ((num << 6) + (num >> 2));
                return num;
              }
            default: {
                return tmp._tag;
              }
          }
        }

        return 0;
      }

      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
    }

  }
}
