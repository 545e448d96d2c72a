/*
 * Holds the Gantt screen's per-dataset view state as an immutable record of twenty read-only
 * properties, plus a few small callable wrappers used alongside it. GanttViewState mixes plain
 * values with references to managers, a tree, command objects and mutable collections. The plain
 * values are toggles, selections held as value options and a sub-view enum. No property can be
 * reassigned, so a change means building a new instance through the constructor. Equality and
 * hashing are structural over the fields, through F# generic comparison. The remaining classes
 * expose a StructureProcessor method or an int identity function as a callable object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Da;
using Elmish;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Linq;
using Microsoft.FSharp.Reflection;
using UtilFs.Collections;
using Da.Views;

using FsCore = Microsoft.FSharp.Core;
using CriticalInterval = Da.Shared.CriticalInterval;
using SelectedActivityDetailsSubView = Da.Shared.SelectedActivityDetailsSubView;

namespace Da {
public static partial class Gantt {
/// <summary>
/// Implements both IEquatable and IStructuralEquatable, so F# generic equality over a value that
/// contains a view state reaches the comparer-taking overloads below.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class GanttViewState : IEquatable<GanttViewState>, IStructuralEquatable {
[DebuggerNonUserCode]
public FilterGroupSortOptions filterGroupSortOptions { get; }

[DebuggerNonUserCode]
public StructureProcessor structureProcessor { get; }

[DebuggerNonUserCode]
public SelectedActivityDetailsManager selectedActivityDetailsManager { get; }

[DebuggerNonUserCode]
public RelationshipsTableManager predsTableManager { get; }

[DebuggerNonUserCode]
public RelationshipsTableManager succsTableManager { get; }

[DebuggerNonUserCode]
public SelectedWbsNodeDetailsManager selectedWbsNodeDetailsManager { get; }

[DebuggerNonUserCode]
public ScheduleDetailsManager scheduleDetailsManager { get; }

[DebuggerNonUserCode]
public GanttWbsActivityUnificationTree wbsActivityUnificationTree { get; }

/// <summary>
/// Stack&lt;T&gt; does not override Equals or GetHashCode, so generic equality and hashing treat
/// this field by reference: two states match only when they hold the same stack object, whatever
/// its contents.
/// </summary>
[DebuggerNonUserCode]
public Stack<List<CriticalInterval>> wbsDrivingPathBufferPool { get; }

[DebuggerNonUserCode]
public TypedIndexArray<List<CriticalInterval>> wbsDrivingPathRenderBuffers { get; }

[DebuggerNonUserCode]
public bool showHistoryAnnotations { get; }

[DebuggerNonUserCode]
public bool showExceptionLines { get; }

[DebuggerNonUserCode]
public CommandManagerCommand expandAllCommand { get; }

[DebuggerNonUserCode]
public CommandManagerCommand collapseAllCommand { get; }

/// <summary>
/// Also a mutable List&lt;T&gt; compared by reference, so adding or removing ids in place does not
/// make the state compare differently from one built with the same list object.
/// </summary>
[DebuggerNonUserCode]
public List<int> collapsedWbsRowIds { get; }

[DebuggerNonUserCode]
public ExportVM exportVM { get; }

/// <summary>
/// ValueNone when no row is selected; the bindings test selections like this one with IsSome.
/// </summary>
[DebuggerNonUserCode]
public FSharpValueOption<int> selectedRow { get; }

[DebuggerNonUserCode]
public FSharpValueOption<int> selectedActivity { get; }

/// <summary>
/// Hashed below as its underlying int value rather than through the comparer.
/// </summary>
[DebuggerNonUserCode]
public SelectedActivityDetailsSubView selectedActivitySubView { get; }

[DebuggerNonUserCode]
public FSharpValueOption<int> selectedWbsNode { get; }

/// <summary>
/// Assigns each argument to the property of the same name with one tuple assignment. Arguments go
/// in declaration order, and several adjacent parameters share a type: the two
/// RelationshipsTableManager, the two bools, the two commands, and the FSharpValueOption&lt;int&gt;
/// selections. Swapping any such pair still compiles.
/// </summary>
public GanttViewState(FilterGroupSortOptions filterGroupSortOptions, StructureProcessor structureProcessor, SelectedActivityDetailsManager selectedActivityDetailsManager, RelationshipsTableManager predsTableManager, RelationshipsTableManager succsTableManager, SelectedWbsNodeDetailsManager selectedWbsNodeDetailsManager, ScheduleDetailsManager scheduleDetailsManager, GanttWbsActivityUnificationTree wbsActivityUnificationTree, Stack<List<CriticalInterval>> wbsDrivingPathBufferPool, TypedIndexArray<List<CriticalInterval>> wbsDrivingPathRenderBuffers, bool showHistoryAnnotations, bool showExceptionLines, CommandManagerCommand expandAllCommand, CommandManagerCommand collapseAllCommand, List<int> collapsedWbsRowIds, ExportVM exportVM, FSharpValueOption<int> selectedRow, FSharpValueOption<int> selectedActivity, SelectedActivityDetailsSubView selectedActivitySubView, FSharpValueOption<int> selectedWbsNode) => (this.filterGroupSortOptions, this.structureProcessor, this.selectedActivityDetailsManager, this.predsTableManager, this.succsTableManager, this.selectedWbsNodeDetailsManager, this.scheduleDetailsManager, this.wbsActivityUnificationTree, this.wbsDrivingPathBufferPool, this.wbsDrivingPathRenderBuffers, this.showHistoryAnnotations, this.showExceptionLines, this.expandAllCommand, this.collapseAllCommand, this.collapsedWbsRowIds, this.exportVM, this.selectedRow, this.selectedActivity, this.selectedActivitySubView, this.selectedWbsNode) = (filterGroupSortOptions, structureProcessor, selectedActivityDetailsManager, predsTableManager, succsTableManager, selectedWbsNodeDetailsManager, scheduleDetailsManager, wbsActivityUnificationTree, wbsDrivingPathBufferPool, wbsDrivingPathRenderBuffers, showHistoryAnnotations, showExceptionLines, expandAllCommand, collapseAllCommand, collapsedWbsRowIds, exportVM, selectedRow, selectedActivity, selectedActivitySubView, selectedWbsNode);

/// <summary>
/// Formats the whole record with F#'s %+A structured printer, which writes each field with its
/// name.
/// </summary>
public override string ToString() => PrintFormatToString(new PrintfFormat<FSharpFunc<GanttViewState, string>, Unit, string, string, GanttViewState>("%+A")).Invoke(this);

/// <summary>
/// Folds every field's hash into one accumulator, last-declared field first and
/// filterGroupSortOptions last. Each step is hash = C + (fieldHash + ((hash &lt;&lt; 6) + (hash
/// &gt;&gt; 2))) with the same fixed constant C. Bools contribute 0 or 1, the sub-view contributes
/// its int value, and the other fields use the comparer.
/// </summary>
public int GetHashCode(IEqualityComparer comp) {
  if (this is not null) {
    
      var hash = 0;
      // Worked step: from the initial 0, the shift terms add nothing, so the result is C plus the
      // selectedWbsNode hash. If a later step starts at hash = 4, it adds 4 << 6 = 256 and 4 >> 2
      // = 1, giving C + fieldHash + 257.
      hash = -1640531527 + (selectedWbsNode.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((int)selectedActivitySubView + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (selectedActivity.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (selectedRow.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, exportVM) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, collapsedWbsRowIds) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, collapseAllCommand) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, expandAllCommand) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((showExceptionLines ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((showHistoryAnnotations ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, wbsDrivingPathRenderBuffers) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, wbsDrivingPathBufferPool) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (wbsActivityUnificationTree.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, scheduleDetailsManager) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, selectedWbsNodeDetailsManager) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, succsTableManager) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, predsTableManager) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, selectedActivityDetailsManager) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, structureProcessor) + ((hash << 6) + (hash >> 2)));
      return -1640531527 + (filterGroupSortOptions.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
    
  }
  return 0;
}

/// <summary>
/// Uses F#'s GenericEqualityComparer, so the parameterless hash covers the same twenty fields that
/// the Equals overloads compare.
/// </summary>
public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

/// <summary>
/// Any object that is not a GanttViewState gives false. Fields are compared in declaration order
/// with the given comparer and stop at the first mismatch. Everything after showExceptionLines is
/// compared inside equalsFromExpandAllCommand with the same comparer.
/// </summary>
public bool Equals(object obj, IEqualityComparer comp) {
  if (this is not null) {
    if (obj is GanttViewState other) {
        return filterGroupSortOptions.Equals(other.filterGroupSortOptions, comp) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, structureProcessor, other.structureProcessor) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, selectedActivityDetailsManager, other.selectedActivityDetailsManager) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, predsTableManager, other.predsTableManager) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, succsTableManager, other.succsTableManager) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, selectedWbsNodeDetailsManager, other.selectedWbsNodeDetailsManager) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, scheduleDetailsManager, other.scheduleDetailsManager) && (wbsActivityUnificationTree.Equals(other.wbsActivityUnificationTree, comp) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, wbsDrivingPathBufferPool, other.wbsDrivingPathBufferPool) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, wbsDrivingPathRenderBuffers, other.wbsDrivingPathRenderBuffers) && (showHistoryAnnotations == other.showHistoryAnnotations && (showExceptionLines == other.showExceptionLines && equalsFromExpandAllCommand(this, other, comp, null))))))))))));
    }
    return false;
  }
  return !(obj is not null);
}

/// <summary>
/// A null argument gives false. This form uses the equivalence-relation variant of generic equality
/// rather than a passed comparer, again stopping at the first differing field. The fields from
/// showHistoryAnnotations onward are compared in equalsFromShowHistoryAnnotations.
/// </summary>
public bool Equals(GanttViewState obj) {
  if (this is not null) {
    if (obj is not null) {
        return filterGroupSortOptions.Equals(obj.filterGroupSortOptions) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(structureProcessor, obj.structureProcessor) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(selectedActivityDetailsManager, obj.selectedActivityDetailsManager) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(predsTableManager, obj.predsTableManager) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(succsTableManager, obj.succsTableManager) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(selectedWbsNodeDetailsManager, obj.selectedWbsNodeDetailsManager) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(scheduleDetailsManager, obj.scheduleDetailsManager) && (wbsActivityUnificationTree.Equals(obj.wbsActivityUnificationTree) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(wbsDrivingPathBufferPool, obj.wbsDrivingPathBufferPool) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(wbsDrivingPathRenderBuffers, obj.wbsDrivingPathRenderBuffers) && equalsFromShowHistoryAnnotations(this, obj, null))))))))));
    }
    return false;
  }
  return !(obj is not null);
}

/// <summary>
/// The as-cast turns null and foreign types into false. Otherwise it defers to the typed Equals, so
/// object-based equality follows the same field rules as the typed overload.
/// </summary>
public sealed override bool Equals(object obj) {
  var other = obj as GanttViewState;
  if (other is not null) {
    return Equals(other);
  }
  return false;
}
}
[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
internal sealed class UpdateTimerTickCallback {
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public StructureProcessor? @this;
internal void Invoke(object timer) {
  @this!.updateTimerTick(timer);
}
}

[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
internal sealed class ProcessRequestsStarter {
/// <summary>
/// Starts ProcessRequestsAsync on the captured processor and hands back its Task unawaited. Whoever
/// invokes this must observe the task's completion and any exception.
/// </summary>
public StructureProcessor? @this;
internal Task Invoke() => @this!.ProcessRequestsAsync();
}
/// <summary>
/// An F# int-to-int function that returns its argument unchanged; it keeps no state, so the one
/// static Instance is shared.
/// </summary>
[Serializable]
internal sealed class IdentityFunc : FSharpFunc<int, int> {
[DebuggerNonUserCode]
internal IdentityFunc() {
}
public override int Invoke(int value) => value;

internal static readonly IdentityFunc Instance = new();
}
/// <summary>
/// Behaves exactly like IdentityFunc but as a separate type with its own shared Instance; either
/// fits where an FSharpFunc&lt;int, int&gt; is expected.
/// </summary>
[Serializable]
internal sealed class IdentityFunc2 : FSharpFunc<int, int> {
[DebuggerNonUserCode]
internal IdentityFunc2() {
}
public override int Invoke(int value) => value;

internal static readonly IdentityFunc2 Instance = new();
}
}
}
