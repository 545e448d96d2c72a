/*
 * Provides construction and case tests for the Msg union cases numbered 15 to 49. Each case is
 * either a static property or a New factory, usually paired with an Is property. Cases without
 * data are read through static properties that return the instance held in a matching _unique_
 * field, so reading one does not allocate. Cases with data get a New factory that builds a fresh
 * instance of the nested Msg subclass of the same name on every call, passing the arguments
 * through in order. Each Is property compares the integer Tag with a fixed number, and that number
 * equals the index in the CompilationMapping attribute of the same case. That attribute is how
 * FSharp.Core reflection identifies the case, so the two numbers must be changed together.
 */
using Da.Shared;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq.Expressions;

namespace Da
{
    public static partial class Program
    {
        public partial class Msg : IEquatable<Msg>, IStructuralEquatable
        {
            /// <summary>
            /// Both debugger attributes only hide this property from variable windows and let the
            /// debugger step over it. They have no effect at run time, and the same holds for every
            /// pair like them below.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsCancelReportExport
            {
                [DebuggerNonUserCode]
                get
                {
                    // Tag 15 is the case this property reports on. Any other tag, including the
                    // neighbouring 16 used by CloseReportExport, gives false, so each Is property
                    // here matches exactly one case.
                    return this.Tag == 15;
                }
            }

            /// <summary>
            /// This case has no data, so the getter returns the instance stored in
            /// _unique_CloseReportExport instead of constructing one. Reading the property twice
            /// yields the field's current object both times.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg CloseReportExport
            {
                // The attribute on this getter carries index 16, the same number
                // IsCloseReportExport compares Tag with. The two must change together if cases are
                // ever renumbered.
                [CompilationMapping(SourceConstructFlags.UnionCase, 16)]
                get => _unique_CloseReportExport;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsCloseReportExport
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 16;
                }
            }

            /// <summary>
            /// Factory for case 17, which wraps an optional row index. Because the argument is a
            /// value option, a caller can send the message with ValueNone and no row at all, or
            /// with ValueSome 3 to carry index 3.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 17)]
            public static Msg NewGanttSelectRow(FSharpValueOption<int> item)
            {
                return new Msg.GanttSelectRow(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsGanttSelectRow
            {
                [DebuggerNonUserCode]
                get
                {
                    // The check looks only at the case, so GanttSelectRow messages give true
                    // whether their row is present or ValueNone.
                    return this.Tag == 17;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg GanttMoveSelectionDown
            {
                // Like the other data-less cases, GanttMoveSelectionDown hands out the stored
                // _unique_ instance, here for index 18.
                [CompilationMapping(SourceConstructFlags.UnionCase, 18)]
                get => _unique_GanttMoveSelectionDown;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsGanttMoveSelectionDown
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 18;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg GanttMoveSelectionUp
            {
                // Index 19 is the upward counterpart of case 18. Each is its own case with its own
                // shared instance.
                [CompilationMapping(SourceConstructFlags.UnionCase, 19)]
                get => _unique_GanttMoveSelectionUp;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsGanttMoveSelectionUp
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 19;
                }
            }

            /// <summary>
            /// Each call allocates a new GanttChangeSelectedActivitySubView. Two calls with the
            /// same sub-view value therefore give two distinct objects, and comparing them by
            /// reference is false.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 20)]
            public static Msg NewGanttChangeSelectedActivitySubView(SelectedActivityDetailsSubView item)
            {
                return new Msg.GanttChangeSelectedActivitySubView(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsGanttChangeSelectedActivitySubView
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 20;
                }
            }

            /// <summary>
            /// Case 21 carries the field to sort by. The sort direction travels separately, in case
            /// 22, so a change of field and a change of direction are two messages.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 21)]
            public static Msg NewSetGanttSortField(ActivitySortField item)
            {
                return new Msg.SetGanttSortField(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetGanttSortField
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 21;
                }
            }

            /// <summary>
            /// NewSetGanttSortFieldIsAscending(true) and (false) both build case 22. The Is
            /// property below answers only which case it is, not which bool it holds.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 22)]
            public static Msg NewSetGanttSortFieldIsAscending(bool item)
            {
                return new Msg.SetGanttSortFieldIsAscending(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetGanttSortFieldIsAscending
            {
                [DebuggerNonUserCode]
                get
                {
                    // True for both ascending and descending messages. The carried bool has to be
                    // read from the SetGanttSortFieldIsAscending instance itself.
                    return this.Tag == 22;
                }
            }

            /// <summary>
            /// Wraps a single bool in case 23. The factory adds no logic and passes the value
            /// straight to the constructor.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 23)]
            public static Msg NewSetGanttIsGroupedByWbs(bool item)
            {
                return new Msg.SetGanttIsGroupedByWbs(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetGanttIsGroupedByWbs
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 23;
                }
            }

            /// <summary>
            /// Case 24 carries one bool for enabling or disabling filtering as a whole. Per-filter
            /// state is a separate case, 26.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 24)]
            public static Msg NewSetGanttIsFilteringEnabled(bool item)
            {
                return new Msg.SetGanttIsFilteringEnabled(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetGanttIsFilteringEnabled
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 24;
                }
            }

            /// <summary>
            /// Case 25 is another single-bool case. Its factory passes the value on unchanged, like
            /// the ones before it.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 25)]
            public static Msg NewSetGanttMustAllFiltersMatch(bool item)
            {
                return new Msg.SetGanttMustAllFiltersMatch(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetGanttMustAllFiltersMatch
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 25;
                }
            }

            /// <summary>
            /// Case 26 is the first here with two payload values. The filter is passed as item1 and
            /// the flag as item2, so NewSetGanttFilterIsActive(f, true) stores f first and true
            /// second.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 26)]
            public static Msg NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter item1, bool item2)
            {
                return new Msg.SetGanttFilterIsActive(item1, item2);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetGanttFilterIsActive
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 26;
                }
            }

            /// <summary>
            /// Case 27 wraps one bool, built the same way as the other single-bool factories.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 27)]
            public static Msg NewSetGanttShowExceptionLines(bool item)
            {
                return new Msg.SetGanttShowExceptionLines(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetGanttShowExceptionLines
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 27;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg UpdateGanttStructure
            {
                // Case 28 carries no data, so all senders of UpdateGanttStructure share the
                // instance in _unique_UpdateGanttStructure.
                [CompilationMapping(SourceConstructFlags.UnionCase, 28)]
                get => _unique_UpdateGanttStructure;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsUpdateGanttStructure
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 28;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg GanttCollapseAll
            {
                // Index 29 and the expand case at 30 are separate data-less cases rather than one
                // case with a bool.
                [CompilationMapping(SourceConstructFlags.UnionCase, 29)]
                get => _unique_GanttCollapseAll;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsGanttCollapseAll
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 29;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg GanttExpandAll
            {
                // Returns the shared _unique_GanttExpandAll instance for case 30.
                [CompilationMapping(SourceConstructFlags.UnionCase, 30)]
                get => _unique_GanttExpandAll;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsGanttExpandAll
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 30;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg LaunchGanttExport
            {
                // LaunchGanttExport (31) and ExportGantt (32) are two distinct data-less cases
                // with separate tags, so code that tests for one does not match the other.
                [CompilationMapping(SourceConstructFlags.UnionCase, 31)]
                get => _unique_LaunchGanttExport;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsLaunchGanttExport
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 31;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg ExportGantt
            {
                // Returns the shared instance for case 32. IsExportGantt below checks for the same
                // index.
                [CompilationMapping(SourceConstructFlags.UnionCase, 32)]
                get => _unique_ExportGantt;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsExportGantt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 32;
                }
            }

            /// <summary>
            /// The payload nests two wrappers: a Cancellable around a value option of ExportError.
            /// The message can therefore carry an ExportError or ValueNone inside whatever the
            /// Cancellable holds.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 33)]
            public static Msg NewOnGanttExportComplete(Types.Cancellable<FSharpValueOption<Gantt.ExportError>> item)
            {
                return new Msg.OnGanttExportComplete(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsOnGanttExportComplete
            {
                [DebuggerNonUserCode]
                get
                {
                    // Matches every OnGanttExportComplete message regardless of what its nested
                    // payload contains.
                    return this.Tag == 33;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg CancelGanttExport
            {
                // Case 34 has no data. Cancelling a Gantt export is sent as this one shared
                // instance.
                [CompilationMapping(SourceConstructFlags.UnionCase, 34)]
                get => _unique_CancelGanttExport;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsCancelGanttExport
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 34;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg CloseGanttExport
            {
                // Case 35, the last export-related case here. It is a shared instance, like 34.
                [CompilationMapping(SourceConstructFlags.UnionCase, 35)]
                get => _unique_CloseGanttExport;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsCloseGanttExport
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 35;
                }
            }

            /// <summary>
            /// Case 36 wraps a LabelsMode value. Colors have their own case at 37, so each setting
            /// changes through its own message.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 36)]
            public static Msg NewSetLabelsMode(LabelsMode item)
            {
                return new Msg.SetLabelsMode(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetLabelsMode
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 36;
                }
            }

            /// <summary>
            /// Wraps a ColorsMode in a new SetColorsMode instance on every call.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 37)]
            public static Msg NewSetColorsMode(ColorsMode item)
            {
                return new Msg.SetColorsMode(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetColorsMode
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 37;
                }
            }

            /// <summary>
            /// Case 38 carries a single bool for the legend pane's expanded state.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 38)]
            public static Msg NewSetIsLegendPaneExpanded(bool item)
            {
                return new Msg.SetIsLegendPaneExpanded(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetIsLegendPaneExpanded
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 38;
                }
            }

            /// <summary>
            /// Case 39 wraps a TimelinePartitionScheme value without inspecting it.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 39)]
            public static Msg NewSetPartitionScheme(TimelinePartitionScheme item)
            {
                return new Msg.SetPartitionScheme(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetPartitionScheme
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 39;
                }
            }

            /// <summary>
            /// Case 40 carries one bool, passed through unchanged.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 40)]
            public static Msg NewSetShowDelayAnnotations(bool item)
            {
                return new Msg.SetShowDelayAnnotations(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetShowDelayAnnotations
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 40;
                }
            }

            /// <summary>
            /// The int goes in as item1 and the bool as item2. For example, NewSetNodeExpansion(4,
            /// false) stores 4 then false, and swapping the argument types would not compile.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 41)]
            public static Msg NewSetNodeExpansion(int item1, bool item2)
            {
                return new Msg.SetNodeExpansion(item1, item2);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetNodeExpansion
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 41;
                }
            }

            /// <summary>
            /// Both arguments are bool and are passed positionally as _isActive then
            /// _openSearchAutomatically. Swapping them still compiles, so the argument order at
            /// each call site decides which flag gets which value.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 42)]
            public static Msg NewSetIsFindActive(bool _isActive, bool _openSearchAutomatically)
            {
                return new Msg.SetIsFindActive(_isActive, _openSearchAutomatically);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetIsFindActive
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 42;
                }
            }

            /// <summary>
            /// The handle is optional, so case 43 can be sent with ValueNone as item1 and still
            /// carry the _focusOnActivity flag.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 43)]
            public static Msg NewSetActivityToFind(FSharpValueOption<ElementHandle> item1, bool _focusOnActivity)
            {
                return new Msg.SetActivityToFind(item1, _focusOnActivity);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetActivityToFind
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 43;
                }
            }

            /// <summary>
            /// Unlike case 43, this factory takes a plain ElementHandle rather than an optional
            /// one, so case 44 always has a handle argument.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 44)]
            public static Msg NewSetTargetActivityView(ElementHandle item)
            {
                return new Msg.SetTargetActivityView(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSetTargetActivityView
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 44;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg StartNearCriticalEdit
            {
                // Case 45 begins the near-critical group running from 45 to 49. Only 46 of these
                // carries data.
                [CompilationMapping(SourceConstructFlags.UnionCase, 45)]
                get => _unique_StartNearCriticalEdit;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsStartNearCriticalEdit
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 45;
                }
            }

            /// <summary>
            /// Case 46 wraps a double. The factory passes the value straight to the constructor
            /// with no range or NaN checks of its own.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 46)]
            public static Msg NewEditNearCritical(double item)
            {
                return new Msg.EditNearCritical(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsEditNearCritical
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 46;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg CancelNearCriticalEdit
            {
                // Case 47 is a data-less shared instance, separate from submit at 48.
                [CompilationMapping(SourceConstructFlags.UnionCase, 47)]
                get => _unique_CancelNearCriticalEdit;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsCancelNearCriticalEdit
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 47;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg SubmitNearCriticalEdit
            {
                // Returns the shared _unique_SubmitNearCriticalEdit instance for index 48.
                [CompilationMapping(SourceConstructFlags.UnionCase, 48)]
                get => _unique_SubmitNearCriticalEdit;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public bool IsSubmitNearCriticalEdit
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.Tag == 48;
                }
            }

            /// <summary>
            /// Index 49 is the highest case number here. The getter returns the stored
            /// _unique_ClearNearCritical instance, like the other data-less cases.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            public static Msg ClearNearCritical
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 49)]
                get => _unique_ClearNearCritical;
            }
        }
    }
}
