/*
 * Declares further Msg cases, with tags from 10 to 42. Each case is a [Serializable] subclass that
 * stores its payload in a readonly field through an internal constructor and returns it from a
 * get-only property. The constructor's base(...) argument supplies the tag that the IsX checks and
 * Tag readers rely on. Payloads range from single booleans and enums to value options, a pair of
 * int and bool, and cancellable export results holding an optional error.
 */
using Da.Shared;
using Microsoft.FSharp.Core;
using System;
using Da.Cs;

namespace Da
{
    public static partial class Program
    {
        public partial class Msg
        {
            /// <summary>
            /// Tag 10 is the lowest number here. Any new case needs a number used by no other Msg
            /// case, because the IsX properties compare Tag alone.
            /// </summary>
            [Serializable]
            public class SelectScreen : Msg
            {
                internal readonly Screen item;

                public Screen Item
                {
                    get
                    {
                        return item;
                    }
                }

                /// <summary>
                /// The internal constructor means code outside the assembly cannot create this case
                /// with new.
                /// </summary>
                internal SelectScreen(Screen item) : base(10)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class GoToReportSection : Msg
            {
                /// <summary>
                /// The named field _sectionId is exposed as lowercase sectionId, following the
                /// pattern for named payloads elsewhere in Msg.
                /// </summary>
                internal readonly int _sectionId;

                public int sectionId
                {
                    get
                    {
                        return _sectionId;
                    }
                }

                /// <summary>
                /// The id is stored as given, and nothing here checks that it refers to an existing
                /// section.
                /// </summary>
                internal GoToReportSection(int _sectionId) : base(11)
                {
                    this._sectionId = _sectionId;
                }
            }

            /// <summary>
            /// Tag 14 differs from OnGanttExportComplete's 33 even though both carry a Cancellable
            /// export result, so report and Gantt exports are told apart only by case.
            /// </summary>
            [Serializable]
            public class OnReportExportComplete : Msg
            {
                /// <summary>
                /// The optional ExportError is nested inside Types.Cancellable. A handler first
                /// separates cancellation from completion, then checks for ValueNone or ValueSome.
                /// </summary>
                internal readonly Types.Cancellable<FSharpValueOption<Report.ExportError>> item;

                public Types.Cancellable<FSharpValueOption<Report.ExportError>> Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal OnReportExportComplete(Types.Cancellable<FSharpValueOption<Report.ExportError>> item) : base(14)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class GanttSelectRow : Msg
            {
                /// <summary>
                /// ValueSome carries a row index. ValueNone is an allowed payload that names no
                /// row.
                /// </summary>
                internal readonly FSharpValueOption<int> item;

                public FSharpValueOption<int> Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal GanttSelectRow(FSharpValueOption<int> item) : base(17)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class GanttChangeSelectedActivitySubView : Msg
            {
                internal readonly SelectedActivityDetailsSubView item;

                public SelectedActivityDetailsSubView Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal GanttChangeSelectedActivitySubView(SelectedActivityDetailsSubView item) : base(20)
                {
                    this.item = item;
                }
            }

            /// <summary>
            /// The sort field (tag 21) and its direction (tag 22) travel in separate messages, so
            /// changing both needs two messages or a CompoundMsg.
            /// </summary>
            [Serializable]
            public class SetGanttSortField : Msg
            {
                internal readonly ActivitySortField item;

                public ActivitySortField Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal SetGanttSortField(ActivitySortField item) : base(21)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class SetGanttSortFieldIsAscending : Msg
            {
                internal readonly bool item;

                public bool Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal SetGanttSortFieldIsAscending(bool item) : base(22)
                {
                    this.item = item;
                }
            }

            /// <summary>
            /// Tags 23, 24 and 25 each cover one Gantt boolean, and each case holds only its own
            /// flag.
            /// </summary>
            [Serializable]
            public class SetGanttIsGroupedByWbs : Msg
            {
                internal readonly bool item;

                public bool Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal SetGanttIsGroupedByWbs(bool item) : base(23)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class SetGanttIsFilteringEnabled : Msg
            {
                /// <summary>
                /// Enabling filtering and requiring all filters to match are independent cases, so
                /// either can be sent without the other.
                /// </summary>
                internal readonly bool item;

                public bool Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal SetGanttIsFilteringEnabled(bool item) : base(24)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class SetGanttMustAllFiltersMatch : Msg
            {
                internal readonly bool item;

                public bool Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal SetGanttMustAllFiltersMatch(bool item) : base(25)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class SetGanttFilterIsActive : Msg
            {
                /// <summary>
                /// Each message names one BuiltInActivityFilter together with one bool. Several
                /// filters need several messages.
                /// </summary>
                internal readonly Gantt.BuiltInActivityFilter item1;

                internal readonly bool item2;

                public Gantt.BuiltInActivityFilter Item1
                {
                    get
                    {
                        return item1;
                    }
                }

                public bool Item2
                {
                    get
                    {
                        return item2;
                    }
                }

                internal SetGanttFilterIsActive(Gantt.BuiltInActivityFilter item1, bool item2) : base(26)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }
            }

            [Serializable]
            public class SetGanttShowExceptionLines : Msg
            {
                internal readonly bool item;

                public bool Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal SetGanttShowExceptionLines(bool item) : base(27)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class OnGanttExportComplete : Msg
            {
                /// <summary>
                /// This has the same Cancellable optional-error shape as OnReportExportComplete,
                /// but uses Gantt.ExportError, so the two payload types are not interchangeable.
                /// </summary>
                internal readonly Types.Cancellable<FSharpValueOption<Gantt.ExportError>> item;

                public Types.Cancellable<FSharpValueOption<Gantt.ExportError>> Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal OnGanttExportComplete(Types.Cancellable<FSharpValueOption<Gantt.ExportError>> item) : base(33)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class SetLabelsMode : Msg
            {
                /// <summary>
                /// Labels mode (36) and colours mode (37) are set by separate cases.
                /// </summary>
                internal readonly LabelsMode item;

                public LabelsMode Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal SetLabelsMode(LabelsMode item) : base(36)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class SetColorsMode : Msg
            {
                internal readonly ColorsMode item;

                public ColorsMode Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal SetColorsMode(ColorsMode item) : base(37)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class SetIsLegendPaneExpanded : Msg
            {
                internal readonly bool item;

                public bool Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal SetIsLegendPaneExpanded(bool item) : base(38)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class SetPartitionScheme : Msg
            {
                /// <summary>
                /// Stores the scheme value as given. The message itself computes or checks nothing
                /// about partitions.
                /// </summary>
                internal readonly TimelinePartitionScheme item;

                public TimelinePartitionScheme Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal SetPartitionScheme(TimelinePartitionScheme item) : base(39)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class SetShowDelayAnnotations : Msg
            {
                internal readonly bool item;

                public bool Item
                {
                    get
                    {
                        return item;
                    }
                }

                internal SetShowDelayAnnotations(bool item) : base(40)
                {
                    this.item = item;
                }
            }

            [Serializable]
            public class SetNodeExpansion : Msg
            {
                /// <summary>
                /// item1 is stored with no range check, so a handler must accept any int.
                /// </summary>
                internal readonly int item1;

                internal readonly bool item2;

                public int Item1
                {
                    get
                    {
                        return item1;
                    }
                }

                public bool Item2
                {
                    get
                    {
                        return item2;
                    }
                }

                internal SetNodeExpansion(int item1, bool item2) : base(41)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }
            }

            [Serializable]
            public class SetIsFindActive : Msg
            {
                /// <summary>
                /// The two flags are independent. The constructor accepts openSearchAutomatically
                /// true with isActive false and does not reject that combination.
                /// </summary>
                internal readonly bool _isActive;

                internal readonly bool _openSearchAutomatically;

                public bool isActive
                {
                    get
                    {
                        return _isActive;
                    }
                }

                public bool openSearchAutomatically
                {
                    get
                    {
                        return _openSearchAutomatically;
                    }
                }

                /// <summary>
                /// Arguments come in the order isActive, openSearchAutomatically. Both are bool, so
                /// swapped arguments still compile.
                /// </summary>
                internal SetIsFindActive(bool _isActive, bool _openSearchAutomatically) : base(42)
                {
                    this._isActive = _isActive;
                    this._openSearchAutomatically = _openSearchAutomatically;
                }
            }
        }
    }
}
