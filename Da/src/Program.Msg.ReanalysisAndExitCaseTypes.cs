/*
 * Declares Msg message cases, each a subclass of Msg. Each case holds its payload in readonly
 * fields that an internal constructor sets once, and exposes them through get-only properties.
 * Each constructor passes a fixed number to the Msg base constructor. The IsX properties of the
 * partial Msg compare Tag with these numbers, and its public NewX factories are how outside code
 * gets instances. The DebuggerDisplay attribute on each case calls __DebugDisplay on the base, so
 * the debugger shows the formatted message. Two view classes at the end expose the internal
 * payloads of DatasetManagement and DatasetInitialized as public properties.
 */
namespace Da;

using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.FSharp.Core;

using static DelayCalculation;

using Annotations;

using Da.Shared;

public static partial class Program
{
  public partial class Msg
  {
    /// <summary>
    /// The number given to base(43) is this case's tag. Changing it without changing the matching
    /// IsX property makes that check stop recognising the case.
    /// </summary>
    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class SetActivityToFind : Msg
    {
      /// <summary>
      /// A struct value option: ValueSome with an element handle or ValueNone, and handlers must
      /// accept either.
      /// </summary>
      internal readonly FSharpValueOption<ElementHandle> item1;
      internal readonly bool _focusOnActivity;
      internal SetActivityToFind(FSharpValueOption<ElementHandle> item1, bool _focusOnActivity) : base(43) { this.item1 = item1; this._focusOnActivity = _focusOnActivity; }
      public FSharpValueOption<ElementHandle> Item1 => item1;
      public bool focusOnActivity => _focusOnActivity;
    }

    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class SetTargetActivityView : Msg
    {
      internal readonly ElementHandle item;
      internal SetTargetActivityView(ElementHandle item) : base(44) { this.item = item; }
      public ElementHandle Item => item;
    }

    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class EditNearCritical : Msg
    {
      /// <summary>
      /// The double is stored as given, with no range or NaN check, so any validation must happen
      /// where the message is handled.
      /// </summary>
      internal readonly double item;
      internal EditNearCritical(double item) : base(46) { this.item = item; }
      public double Item => item;
    }
    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class UpdatePanes : Msg
    {
      /// <summary>
      /// item1 is positional while setting and state are named, which is why those two are stored
      /// as _setting and _state and exposed without the underscore.
      /// </summary>
      internal readonly PaneStates item1;
      internal readonly string _setting;
      internal readonly ScreenPaneState _state;
      internal UpdatePanes(PaneStates item1, string _setting, ScreenPaneState _state) : base(50) { this.item1 = item1; this._setting = _setting; this._state = _state; }
      public PaneStates Item1 => item1;
      public string setting => _setting;
      public ScreenPaneState state => _state;
    }
    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class UpdateGanttColumns : Msg
    {
      /// <summary>
      /// readonly fixes only the array reference. Its elements stay mutable, and Item returns that
      /// same array to every caller.
      /// </summary>
      internal readonly GanttColumn[] item;
      internal UpdateGanttColumns(GanttColumn[] item) : base(51) { this.item = item; }
      public GanttColumn[] Item => item;
    }

    /// <summary>
    /// This case and ReanalysisCompletedAfterNearCriticalEdit carry the same PartitionedDataset
    /// type. Only the class and its tag, 52 versus 53, tell a handler which reanalysis finished.
    /// </summary>
    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class ReanalysisCompletedAfterTargetChanged : Msg
    {
      internal readonly PartitionedDataset item;
      internal ReanalysisCompletedAfterTargetChanged(PartitionedDataset item) : base(52) { this.item = item; }
      public PartitionedDataset Item => item;
    }

    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class ReanalysisCompletedAfterNearCriticalEdit : Msg
    {
      internal readonly PartitionedDataset item;
      internal ReanalysisCompletedAfterNearCriticalEdit(PartitionedDataset item) : base(53) { this.item = item; }
      public PartitionedDataset Item => item;
    }

    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class SelectNetworkNode : Msg
    {
      internal readonly NodeClickType item1;
      internal readonly int item2;
      internal SelectNetworkNode(NodeClickType item1, int item2) : base(54) { this.item1 = item1; this.item2 = item2; }
      public NodeClickType Item1 => item1;
      public int Item2 => item2;
    }
    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class SetAnnotationPages : Msg
    {
      /// <summary>
      /// As with the Gantt columns, the array is shared by reference rather than copied.
      /// </summary>
      internal readonly AnnotationPage[] item;
      internal SetAnnotationPages(AnnotationPage[] item) : base(55) { this.item = item; }
      public AnnotationPage[] Item => item;
    }

    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class GoToNetworkActivity : Msg
    {
      /// <summary>
      /// ValueNone is a legal payload here and in GoToGanttActivity, so handlers must cope with a
      /// message that names no activity number.
      /// </summary>
      internal readonly FSharpValueOption<int> item;
      internal GoToNetworkActivity(FSharpValueOption<int> item) : base(58) { this.item = item; }
      public FSharpValueOption<int> Item => item;
    }
    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class GoToGanttActivity : Msg
    {
      internal readonly FSharpValueOption<int> item1;
      internal readonly ActivityFocusBehavior _focusBehavior;
      internal GoToGanttActivity(FSharpValueOption<int> item1, ActivityFocusBehavior _focusBehavior) : base(59) { this.item1 = item1; this._focusBehavior = _focusBehavior; }
      public FSharpValueOption<int> Item1 => item1;
      public ActivityFocusBehavior focusBehavior => _focusBehavior;
    }
    /// <summary>
    /// This case and ChangeRevisionSortKeyDirection share the kind and keyNumber pair and differ
    /// only in the third value, a RevisionKey versus a RevisionKeyDirection.
    /// </summary>
    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class ChangeRevisionSortKey : Msg
    {
      internal readonly SyntheticEventKind item1;
      internal readonly int _keyNumber;
      internal readonly RevisionKey item3;
      internal ChangeRevisionSortKey(SyntheticEventKind item1, int _keyNumber, RevisionKey item3) : base(60) { this.item1 = item1; this._keyNumber = _keyNumber; this.item3 = item3; }
      public SyntheticEventKind Item1 => item1;
      public int keyNumber => _keyNumber;
      public RevisionKey Item3 => item3;
    }
    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class ChangeRevisionSortKeyDirection : Msg
    {
      internal readonly SyntheticEventKind item1;
      internal readonly int _keyNumber;
      internal readonly RevisionKeyDirection item3;
      internal ChangeRevisionSortKeyDirection(SyntheticEventKind item1, int _keyNumber, RevisionKeyDirection item3) : base(61) { this.item1 = item1; this._keyNumber = _keyNumber; this.item3 = item3; }
      public SyntheticEventKind Item1 => item1;
      public int keyNumber => _keyNumber;
      public RevisionKeyDirection Item3 => item3;
    }
    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class ErrorOccurred : Msg
    {
      /// <summary>
      /// The exception is kept by reference, so its stack trace and inner exceptions stay available
      /// to the handler.
      /// </summary>
      internal readonly Exception item;
      internal ErrorOccurred(Exception item) : base(66) { this.item = item; }
      public Exception Item => item;
    }

    [Serializable, DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class CompoundMsg : Msg
    {
      /// <summary>
      /// The sequence is stored without being enumerated or copied. A lazy sequence runs again each
      /// time Item is iterated.
      /// </summary>
      internal readonly IEnumerable<Msg> item;
      internal CompoundMsg(IEnumerable<Msg> item) : base(67) { this.item = item; }
      public IEnumerable<Msg> Item => item;
    }

    /// <summary>
    /// Wraps a DatasetManagement message and exposes its internal item, a Da.DatasetManagement.Msg,
    /// as a public property.
    /// </summary>
    internal class DatasetManagementDebugView
    {
      internal Msg.DatasetManagement _obj;
      public DatasetManagementDebugView(Msg.DatasetManagement obj) { _obj = obj; }
      public Da.DatasetManagement.Msg Item => _obj.item;
    }

    internal partial class DatasetInitializedDebugView
    {
      /// <summary>
      /// Reads item1, a TimeSpan, and item2, a Guid, straight from the case's internal fields.
      /// </summary>
      internal Msg.DatasetInitialized _obj;
      public DatasetInitializedDebugView(Msg.DatasetInitialized obj) { _obj = obj; }
      public TimeSpan Item1 => _obj.item1;
      public Guid Item2 => _obj.item2;
    }
  }
}
