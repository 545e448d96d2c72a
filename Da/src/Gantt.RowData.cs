/*
 * Maps Gantt row indices to typed row identifiers and defines those identifiers as F#-style union
 * values with structural equality, hashing and ordering. GanttDataRepository.GetRowData reads
 * either its WBS unification tree or the bare row index, depending on isUsingWbs, and returns a
 * GanttRowData that is an ActivityRow or a WbsRow. GanttRowData and RelationshipColumnKind compare
 * by case tag first and then by payload, so every value of an earlier case sorts before every
 * value of a later one. RelationshipsTableColumn names a relationships-table column by case and
 * column kind, and WbsNodeSelector is a shared function object that projects a UnifiedWbsNode to
 * its fullCode string.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using System;
using System.Collections.Generic;

namespace Da
{

  public static partial class Gantt
  {
    /// <summary>
    /// Holds the tree, caches and buffers behind a Gantt view. GetRowData reads isUsingWbs and
    /// wbsUnificationTree together, so both must be set consistently before any row is requested.
    /// </summary>
    [System.Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class GanttDataRepository : Da.Shared.IGanttDataRepository
    {
      /// <summary>
      /// Read by GetRowData through rowDirectory.rawArrayUnsafe, indexed directly by row id when isUsingWbs
      /// is true, so the order of nodes there is the order of rows in the chart.
      /// </summary>
      internal GanttWbsActivityUnificationTree wbsUnificationTree;
      /// <summary>
      /// Holds one list of CriticalInterval for each index of the typed index array.
      /// </summary>
      internal UtilFs.Collections.TypedIndexArray<List<Da.Shared.CriticalInterval>> wbsDrivingPathRenderBuffers;
      internal DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache;
      internal int emptyLaneShadingProgfileIdx;
      internal List<bool> boolBuffer;
      internal List<Da.Shared.RowGeometry> geomBuffer;
      internal List<Da.Shared.RowBasicGeometry> geomBasicBuffer;
      internal List<Da.Shared.TableCell> tableCellBuffer;
      internal List<Da.Shared.CriticalInterval> emptyCriticalIntervals;
      /// <summary>
      /// A Stack of RowGeometry values; Pop on an empty Stack throws InvalidOperationException, so
      /// any taker must check Count or use TryPop.
      /// </summary>
      internal Stack<Da.Shared.RowGeometry> geomPool;
      /// <summary>
      /// F# delegate event whose handlers receive table cells as a read-only list.
      /// </summary>
      internal FSharpDelegateEvent<Action<IReadOnlyList<Da.Shared.TableCell>>> evt;

      /// <summary>
      /// Value option, so absence is represented by ValueNone rather than by null.
      /// </summary>
      internal FSharpValueOption<DelayCalculation.PartitionedDataset>
      partitionedDataset;

      internal FSharpValueOption<Simulation.SimulationPtr> simEventPtr;

      /// <summary>
      /// Selects the row source in GetRowData: true reads nodes of wbsUnificationTree, false treats
      /// each row id as an activity number.
      /// </summary>
      internal bool isUsingWbs;


      /// <summary>
      /// No bounds check is made here, so rowId must be a valid row for the current mode. The same
      /// rowId can map to different cases depending on isUsingWbs.
      /// </summary>
      public GanttRowData GetRowData(int rowId)
      {
        if (isUsingWbs)
        {
          // The node at position rowId; an activityId equal to int.MinValue marks a WBS node, and any
          // other value marks an activity node.
          var node = wbsUnificationTree.rowDirectory.rawArrayUnsafe[rowId];

          // Example: a node with activityId 7 and wbsNodeId 2 yields ActivityRow(7, ValueSome 2), while a node
          // with activityId int.MinValue and wbsNodeId 2 yields WbsRow(2).
          if (node.activityId != int.MinValue)
            return GanttRowData.NewActivityRow(node.activityId,FSharpValueOption<int>.NewValueSome(node.wbsNodeId));
          else
            return GanttRowData.NewWbsRow(node.wbsNodeId);
        }
        else
        {
          // Without WBS grouping every row is an activity, so row 5 becomes ActivityRow(5,
          // ValueNone) and no WbsRow is produced in this branch.
          return GanttRowData.NewActivityRow(rowId, FSharpValueOption<int>.ValueNone);
        }
      }
    }

    /// <summary>
    /// Identifies one Gantt row as an ActivityRow (an int plus an optional int) or a WbsRow (one
    /// int). Outside the assembly, instances come only from NewActivityRow and NewWbsRow because
    /// the constructors are internal; equality, hashing and ordering are structural over case and
    /// fields.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
    [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class GanttRowData : IEquatable<GanttRowData>, System.Collections.IStructuralEquatable, IComparable<GanttRowData>, IComparable, System.Collections.IStructuralComparable
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal GanttRowData()
      {
      }

      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
      public static GanttRowData NewActivityRow(int item1, FSharpValueOption<int> item2) => new ActivityRow(item1, item2);
      public bool IsActivityRow => this is ActivityRow;
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      public static GanttRowData NewWbsRow(int item) => new WbsRow(item);
      public bool IsWbsRow => this is WbsRow;
      /// <summary>
      /// Case number used by comparison and equality: 1 for WbsRow, 0 otherwise.
      /// </summary>
      public int Tag =>
          this is WbsRow ? 1 :
          0;
      /// <summary>
      /// Formats with F# %+A structured printing, showing the case name and its field values.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GanttRowData, string>, Unit, string, string, GanttRowData>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders by Tag first, so every ActivityRow sorts before every WbsRow, then by fields; a
      /// null argument sorts below this instance. Example: ActivityRow(3, ValueSome 1) against
      /// ActivityRow(3, ValueNone) ties on item1 and is settled by item2.
      /// </summary>
      public int CompareTo(GanttRowData obj)
      {
        if (obj == null)
          return 1;

        int thisTag = this.Tag;
        int otherTag = obj.Tag;
        // Tags are 0 or 1, so the subtraction yields -1 or 1 and cannot overflow.
        if (thisTag != otherTag)
          return thisTag - otherTag;

        if (this is ActivityRow thisActivity)
        {
          // The tags matched and this is an ActivityRow, so obj is one too and the cast succeeds.
          var otherActivity = (ActivityRow)obj;
          int itemComparison = thisActivity.item1.CompareTo(otherActivity.item1);
          if (itemComparison != 0)
            return itemComparison;
          // item2 is compared through the F# generic comparer, which orders ValueNone and
          // ValueSome values.
          return thisActivity.item2.CompareTo((object)otherActivity.item2, LanguagePrimitives.GenericComparer);
        }

        // Both are WbsRow here because the tags matched and this is not an ActivityRow.
        var thisWbs = (WbsRow)this;
        var otherWbs = (WbsRow)obj;
        return thisWbs.item.CompareTo(otherWbs.item);
      }

      /// <summary>
      /// A non-null argument of another type throws InvalidCastException; a null argument reaches
      /// the typed overload and returns 1.
      /// </summary>
      public int CompareTo(object obj) => CompareTo((GanttRowData)obj);

      /// <summary>
      /// Same ordering as CompareTo(GanttRowData), except that item2 is compared with the supplied
      /// comparer. The cast throws for arguments that are not GanttRowData.
      /// </summary>
      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        var other = (GanttRowData)obj;
        if (other == null)
          return 1;

        int thisTag = this.Tag;
        int otherTag = other.Tag;
        if (thisTag != otherTag)
          return thisTag - otherTag;

        if (this is ActivityRow thisActivity)
        {
          var otherActivity = (ActivityRow)other;
          int itemComparison = thisActivity.item1.CompareTo(otherActivity.item1);
          if (itemComparison != 0)
            return itemComparison;
          return thisActivity.item2.CompareTo((object)otherActivity.item2, comp);
        }

        var thisWbs = (WbsRow)this;
        var otherWbs = (WbsRow)other;
        return thisWbs.item.CompareTo(otherWbs.item);
      }

      /// <summary>
      /// Mixes fields into a seed with add-and-shift steps; ActivityRow starts from 0 and WbsRow
      /// from 1. Example for WbsRow(5): (1 &lt;&lt; 6) + (1 &gt;&gt; 2) is 64, adding 5 gives 69,
      /// and adding the constant gives -1640531458.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        if (this is ActivityRow activity)
        {
          int hash = 0;
          // item2 is hashed through comp first, then item1 is mixed in; C# arithmetic is unchecked
          // by default, so overflow wraps instead of throwing.
          hash = -1640531527 + (activity.item2.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (activity.item1 + ((hash << 6) + (hash >> 2)));
          return hash;
        }

        var wbs = (WbsRow)this;
        int wbsHash = 1;
        wbsHash = -1640531527 + (wbs.item + ((wbsHash << 6) + (wbsHash >> 2)));
        return wbsHash;
      }

      /// <summary>
      /// Uses the F# generic equality comparer, so values equal under Equals hash alike and can
      /// serve as dictionary keys.
      /// </summary>
      public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// Unlike Equals(GanttRowData), item2 is compared with the supplied comparer; any object that
      /// is not a GanttRowData gives false.
      /// </summary>
      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      {
        var other = obj as GanttRowData;
        if (other == null)
          return false;
        if (this.Tag != other.Tag)
          return false;

        if (this is ActivityRow thisActivity)
        {
          var otherActivity = (ActivityRow)other;
          return thisActivity.item1 == otherActivity.item1 && thisActivity.item2.Equals((object)otherActivity.item2, comp);
        }

        return ((WbsRow)this).item == ((WbsRow)other).item;
      }

      public bool Equals(GanttRowData obj)
      {
        if (obj == null)
          return false;
        if (this.Tag != obj.Tag)
          return false;

        if (this is ActivityRow thisActivity)
        {
          var otherActivity = (ActivityRow)obj;
          // Compares item2 with F# ER equality, the semantics of the F# = operator.
          return thisActivity.item1 == otherActivity.item1 && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisActivity.item2, otherActivity.item2);
        }

        return ((WbsRow)this).item == ((WbsRow)obj).item;
      }

      /// <summary>
      /// Routes through the typed Equals; null and objects of other types give false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        var other = obj as GanttRowData;
        if (other != null)
          return Equals(other);
        return false;
      }

      /// <summary>
      /// Called by the debugger through the DebuggerDisplay attribute on the class and on each
      /// case.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      [System.Runtime.CompilerServices.SpecialName]
      internal object __DebugDisplay()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GanttRowData, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      /// <summary>
      /// Case 0 of GanttRowData; its fields are readonly, so its hash and equality stay fixed after
      /// construction.
      /// </summary>
      [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
      [System.Diagnostics.DebuggerTypeProxyAttribute(typeof(Gantt.GanttRowData.ActivityRowDebugView))]
      [System.Runtime.CompilerServices.SpecialName]
      [System.Serializable]
      public class ActivityRow : Gantt.GanttRowData
      {
        /// <summary>
        /// Hidden from the debugger; ActivityRowDebugView shows it as Item1 instead.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int item1;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpValueOption<int> item2;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ActivityRow(int item1, FSharpValueOption<int> item2)
        {
          this.item1 = item1;
          this.item2 = item2;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        public int Item1
        {
          [System.Diagnostics.DebuggerNonUserCodeAttribute]
          get
          {
            return this.item1;
          }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
        public FSharpValueOption<int> Item2
        {
          [System.Diagnostics.DebuggerNonUserCodeAttribute]
          get
          {
            return this.item2;
          }
        }
      }

      /// <summary>
      /// Case 1 of GanttRowData; in GetRowData its single int comes from the node's wbsNodeId.
      /// </summary>
      [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
      [System.Diagnostics.DebuggerTypeProxyAttribute(typeof(Gantt.GanttRowData.WbsRowDebugView))]
      [System.Runtime.CompilerServices.SpecialName]
      [System.Serializable]
      public class WbsRow : Gantt.GanttRowData
      {
        /// <summary>
        /// Hidden from the debugger; WbsRowDebugView shows it as Item instead.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int item;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal WbsRow(int item)
        {
          this.item = item;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        public int Item
        {
          [System.Diagnostics.DebuggerNonUserCodeAttribute]
          get
          {
            return this.item;
          }
        }
      }

      /// <summary>
      /// Debugger type proxy for ActivityRow, exposing item1 and item2 as properties because the
      /// fields themselves are hidden.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      internal class ActivityRowDebugView
      {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Gantt.GanttRowData.ActivityRow _obj;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ActivityRowDebugView(Gantt.GanttRowData.ActivityRow obj)
        {
          this._obj = obj;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        public int Item1
        {
          [System.Diagnostics.DebuggerNonUserCodeAttribute]
          get
          {
            return this._obj.item1;
          }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
        public FSharpValueOption<int> Item2
        {
          [System.Diagnostics.DebuggerNonUserCodeAttribute]
          get
          {
            return this._obj.item2;
          }
        }
      }

      /// <summary>
      /// Debugger type proxy for WbsRow, exposing its hidden field as Item.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      internal class WbsRowDebugView
      {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Gantt.GanttRowData.WbsRow _obj;

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        public WbsRowDebugView(Gantt.GanttRowData.WbsRow obj)
        {
          this._obj = obj;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        public int Item
        {
          [System.Diagnostics.DebuggerNonUserCodeAttribute]
          get
          {
            return this._obj.item;
          }
        }
      }
    }

    /// <summary>
    /// Function object usable wherever an F# function from UnifiedWbsNode to string is expected; it
    /// returns the node's fullCode field.
    /// </summary>
    [System.Serializable]
    internal sealed class WbsNodeSelector : FSharpFunc<Types.UnifiedWbsNode, string>
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WbsNodeSelector()
      {
      }

      public override string Invoke(Types.UnifiedWbsNode node)
      {
        return node.fullCode;
      }

      /// <summary>
      /// The class has no state, so this one shared instance serves every caller.
      /// </summary>
      internal static readonly Gantt.WbsNodeSelector Instance = new WbsNodeSelector();
    }

    [System.Serializable]
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
    [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract partial class RelationshipsTableColumn : IEquatable<RelationshipsTableColumn>, System.Collections.IStructuralEquatable, IComparable<RelationshipsTableColumn>, IComparable, System.Collections.IStructuralComparable
    {
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RelationshipsTableColumn()
      {
      }

      /// <summary>
      /// Case 0 carries a RelationshipColumnKind; cases 1 and 2 both carry an ActivityColumnKind,
      /// so predecessor and successor columns of the same kind are told apart only by their case.
      /// </summary>
      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
      public static RelationshipsTableColumn NewRelationship(RelationshipColumnKind item)
      {
        return new RelationshipsTableColumn.Relationship(item);
      }

      /// <summary>
      /// Tests the case by runtime type, not by a stored tag.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsRelationship
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this is RelationshipsTableColumn.Relationship;
        }
      }

      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      public static RelationshipsTableColumn NewPredecessorActivity(ActivityColumnKind item)
      {
        return new RelationshipsTableColumn.PredecessorActivity(item);
      }

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool IsPredecessorActivity
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this is RelationshipsTableColumn.PredecessorActivity;
        }
      }

      [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
      public static RelationshipsTableColumn NewSuccessorActivity(ActivityColumnKind item)
      {
        return new RelationshipsTableColumn.SuccessorActivity(item);
      }
    }

    public readonly partial struct RelationshipColumnKind: IEquatable<RelationshipColumnKind>, System.Collections.IStructuralEquatable, IComparable<RelationshipColumnKind>, IComparable, System.Collections.IStructuralComparable
    {
      /// <summary>
      /// The three constructors differ only in an unused second parameter; each stores just the
      /// tag, so the tag alone identifies a value.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RelationshipColumnKind(int _tag, bool a)
      {
        this._tag = _tag;
      }

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RelationshipColumnKind(int _tag, byte a)
      {
        this._tag = _tag;
      }

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RelationshipColumnKind(int _tag, sbyte a)
      {
        this._tag = _tag;
      }

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int Tag
      {
        [System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this._tag;
        }
      }

      [System.Runtime.CompilerServices.SpecialName]
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal object __DebugDisplay()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RelationshipColumnKind, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RelationshipColumnKind, string>, Unit, string, string, RelationshipColumnKind>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders by tag difference: tags 2 and 0 give 2, equal tags give 0.
      /// </summary>
      public int CompareTo(RelationshipColumnKind obj)
      {
        int thisTag = this._tag;
        int otherTag = obj._tag;
        if (thisTag == otherTag)
        {
          return 0;
        }
        else
        {
          return thisTag - otherTag;
        }
      }

      /// <summary>
      /// Unboxing throws NullReferenceException for null and InvalidCastException for a box of
      /// another type.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((RelationshipColumnKind)obj);
      }

      /// <summary>
      /// The comparer is not consulted, since the only field compared is the int tag.
      /// </summary>
      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        var other = (RelationshipColumnKind)obj;
        int thisTag = this._tag;
        int otherTag = other._tag;
        if (thisTag == otherTag)
        {
          return 0;
        }
        else
        {
          return thisTag - otherTag;
        }
      }

      /// <summary>
      /// The hash is the tag itself, which agrees with equality comparing tags only.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        return this._tag;
      }

      public override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Returns false for null or a boxed value of another type instead of throwing.
      /// </summary>
      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      {
        if (obj is RelationshipColumnKind)
        {
          var other = (RelationshipColumnKind)obj;
          int thisTag = this._tag;
          int otherTag = other._tag;
          return thisTag == otherTag;
        }
        else
        {
          return false;
        }
      }

      public bool Equals(RelationshipColumnKind obj)
      {
        int thisTag = this._tag;
        int otherTag = obj._tag;
        return thisTag == otherTag;
      }

      /// <summary>
      /// Boxed RelationshipColumnKind values compare by tag through the typed Equals; anything else
      /// gives false.
      /// </summary>
      public override bool Equals(object obj)
      {
        if (obj is RelationshipColumnKind)
        {
          return this.Equals((RelationshipColumnKind)obj);
        }
        else
        {
          return false;
        }
      }
    }
  }
}
