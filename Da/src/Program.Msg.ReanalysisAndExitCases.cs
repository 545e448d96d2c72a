/*
 * Supplies the public side of Msg. For cases 50 to 68 it provides either a NewX factory that
 * builds the case class and returns it typed as Msg, or, for payload-free cases, a static property
 * returning a shared _unique_ instance. IsX properties from 49 to 68 each compare Tag with one
 * number, and Tag just reads _tag. ToString and __DebugDisplay format a message through F#
 * structured printing. The class also declares IEquatable and IStructuralEquatable.
 */
using Microsoft.FSharp.Core;
using Da.Shared;

namespace Da {
public static partial class Program { 
    
    public partial class Msg : System.IEquatable<Program.Msg>, System.Collections.IStructuralEquatable {
        public bool IsClearNearCritical => this.Tag == 49;
        /// <summary>
        /// Factories return the base type, so callers must check Tag, use an IsX property or do a
        /// type test to reach the payload.
        /// </summary>
        public static Msg NewUpdatePanes(PaneStates item1, string _setting, Da.Shared.ScreenPaneState _state) => new Msg.UpdatePanes(item1, _setting, _state);
        public bool IsUpdatePanes => this.Tag == 50;
        public static Msg NewUpdateGanttColumns(Da.Shared.GanttColumn[] item) => new Msg.UpdateGanttColumns(item);
        public bool IsUpdateGanttColumns => this.Tag == 51;
        public static Msg NewReanalysisCompletedAfterTargetChanged(DelayCalculation.PartitionedDataset item) => new Msg.ReanalysisCompletedAfterTargetChanged(item);
        public bool IsReanalysisCompletedAfterTargetChanged => this.Tag == 52;
        public static Msg NewReanalysisCompletedAfterNearCriticalEdit(DelayCalculation.PartitionedDataset item) => new Msg.ReanalysisCompletedAfterNearCriticalEdit(item);
        public bool IsReanalysisCompletedAfterNearCriticalEdit => this.Tag == 53;
        public static Msg NewSelectNetworkNode(Da.Shared.NodeClickType item1, int item2) => new Msg.SelectNetworkNode(item1, item2);
        public bool IsSelectNetworkNode => this.Tag == 54;
        public static Msg NewSetAnnotationPages(Annotations.AnnotationPage[] item) => new Msg.SetAnnotationPages(item);
        public bool IsSetAnnotationPages => this.Tag == 55;
        /// <summary>
        /// Each access returns whatever _unique_PrevAnnotationPage holds, so payload-free cases
        /// cost no allocation per use.
        /// </summary>
        public static Msg PrevAnnotationPage => Msg._unique_PrevAnnotationPage;
        public bool IsPrevAnnotationPage => this.Tag == 56;
        public static Msg NextAnnotationPage => Msg._unique_NextAnnotationPage;
        public bool IsNextAnnotationPage => this.Tag == 57;
        public static Msg NewGoToNetworkActivity(FSharpValueOption<int> item) => new Msg.GoToNetworkActivity(item);
        public bool IsGoToNetworkActivity => this.Tag == 58;
        public static Msg NewGoToGanttActivity(FSharpValueOption<int> item1, Da.Shared.ActivityFocusBehavior _focusBehavior) => new Msg.GoToGanttActivity(item1, _focusBehavior);
        public bool IsGoToGanttActivity => this.Tag == 59;
        public static Msg NewChangeRevisionSortKey(SyntheticEventKind item1, int _keyNumber, Da.Shared.RevisionKey item3) => new Msg.ChangeRevisionSortKey(item1, _keyNumber, item3);
        public bool IsChangeRevisionSortKey => this.Tag == 60;
        public static Msg NewChangeRevisionSortKeyDirection(SyntheticEventKind item1, int _keyNumber, Da.Shared.RevisionKeyDirection item3) => new Msg.ChangeRevisionSortKeyDirection(item1, _keyNumber, item3);
        public bool IsChangeRevisionSortKeyDirection => this.Tag == 61;
        public static Msg FlushLogs => Msg._unique_FlushLogs;
        public bool IsFlushLogs => this.Tag == 62;
        public static Msg FlushLogsCompleted => Msg._unique_FlushLogsCompleted;
        public bool IsFlushLogsCompleted => this.Tag == 63;
        /// <summary>
        /// FlushLogs (62), FlushLogsCompleted (63), Exit (64) and ShutDown (65) are distinct tags,
        /// so a handler must test each one it acts on.
        /// </summary>
        public static Msg Exit => Msg._unique_Exit;
        public bool IsExit => this.Tag == 64;
        public static Msg ShutDown => Msg._unique_ShutDown;
        public bool IsShutDown => this.Tag == 65;
        public static Msg NewErrorOccurred(System.Exception item) => new Msg.ErrorOccurred(item);
        public bool IsErrorOccurred => this.Tag == 66;
        /// <summary>
        /// IsCompoundMsg sees only the outer tag. A compound holding an Exit still reports IsExit
        /// as false.
        /// </summary>
        public static Msg NewCompoundMsg(System.Collections.Generic.IEnumerable<Msg> item) => new Msg.CompoundMsg(item);
        public bool IsCompoundMsg => this.Tag == 67;
        public static Msg NoOp => Msg._unique_NoOp;
        public bool IsNoOp => this.Tag == 68;
        /// <summary>
        /// Every IsX property here reads Tag, and each case class passes its number to base(...)
        /// when it is constructed.
        /// </summary>
        public int Tag {
            get {
                return this._tag;
            }
        }
        /// <summary>
        /// The DebuggerDisplay attributes call this method by name, so renaming it breaks their
        /// display. DebuggerNonUserCode lets the debugger step over it under Just My Code.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCode()]
        internal object __DebugDisplay() {
            // The format string differs from the one ToString uses, so the debugger text and the
            // ToString text need not match.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Program.Msg,string>,global::Microsoft.FSharp.Core.Unit,string,string,string>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Builds a format object on each call and applies it to this message, so it serves every
        /// case class, none of which override ToString.
        /// </summary>
        public override string ToString() {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Program.Msg, string>, global::Microsoft.FSharp.Core.Unit, string, string, Program.Msg>("%+A")).Invoke(this);
        }
    }

}
}
