/*
 * The program's model (Program.Model) and the unions its update reads: the part of the window an
 * activity button was clicked in (Gui), the modal shown (ModalDisplay), what a cancelled
 * reanalysis restores (RestorationStep), the licence's state; the timeline selection a
 * SelectTimelineNode carries, the progress of the analysis shown while it runs, and Msg's equality.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Da.Shared;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Da
{
    /// <summary>The node to select, the instant on it, whether the list box scrolls to it and how it keeps its offset.</summary>
    public sealed record TimelineNodeSelection<TInstant, TScroll, TNode, TOffsetMode>(TInstant instant, TScroll scrollIntoView, TNode nodeIdx, TOffsetMode offsetMode);

    public static class WbsTrees
    {
        /// <summary>Whether a function handed back the very object it was given (nothing changed).</summary>
        public static bool isSameObject<T>(T a, T b) where T : class => ReferenceEquals(a, b);
    }

    public static partial class Program
    {
        /// <summary>Where an activity button was clicked: the Report, the find picker, the Gantt.</summary>
        public sealed class Gui
        {
            public static class Tags
            {
                public const int report = 0, findPicker = 1, gantt = 2;
            }

            public static Gui report { get; } = new Gui(Tags.report);
            public static Gui findPicker { get; } = new Gui(Tags.findPicker);
            public static Gui gantt { get; } = new Gui(Tags.gantt);

            Gui(int tag) => Tag = tag;

            public int Tag { get; }
        }

        public abstract record ModalDisplay
        {
            public static ModalDisplay NoModal { get; } = new _NoModal();
            /// <summary>The licence view.</summary>
            public static ModalDisplay License { get; } = new _License();
            /// <summary>The dataset dialog (Model.DatasetManagement).</summary>
            public static ModalDisplay DatasetDialog { get; } = new _DatasetDialog();
            public static ModalDisplay ReportExport { get; } = new _ReportExport();
            public static ModalDisplay GanttExport { get; } = new _GanttExport();
            public static ModalDisplay NearCriticalEdit { get; } = new _NearCriticalEdit();

            sealed record _NoModal : ModalDisplay;
            sealed record _License : ModalDisplay;
            sealed record _DatasetDialog : ModalDisplay;
            sealed record _ReportExport : ModalDisplay;
            sealed record _GanttExport : ModalDisplay;
            sealed record _NearCriticalEdit : ModalDisplay;

            /// <summary>An analysis runs (Model.Progress tells how far); cancelling it dispatches CancelDatasetProcessing with Restore.</summary>
            public sealed record Processing(RestorationStep Restore) : ModalDisplay;

            /// <summary>An error shown to the user.</summary>
            public sealed record Error(Exception Exception) : ModalDisplay;
        }

        public partial class RestorationStep
        {
            internal readonly int _tag;

            internal RestorationStep(int tag) => _tag = tag;

            public int Tag => _tag;

            /// <summary>A near-critical edit's reanalysis was cancelled: the threshold goes back to the analysed one.</summary>
            public static RestorationStep RestoreNearCriticalThreshold { get; } = new RestorationStep(0);

            public bool IsRestoreNearCriticalThreshold => _tag == 0;

            public static RestorationStep NewRestorePrevTitle(string title) => new RestorePrevTitle(title);

            public static RestorationStep NewRestoreBackwardPassTarget(Drarotro.Scheduling.Engine.BackwardPassTarget target, ElementHandle handle) =>
                new RestoreBackwardPassTarget(target, handle);

            public override int GetHashCode() => _tag;
        }

        public sealed record LicenseState(bool IsLicensed, string Message);

        /// <summary>The analysis' progress while it runs, for the processing view.</summary>
        public sealed class ProgressReporter
        {
            public DelayCalculation.CalculationProgress Current { get; private set; }
            public event EventHandler Changed;

            public void Report(DelayCalculation.CalculationProgress progress)
            {
                Current = progress;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public sealed record Model(
            Types.ApplicationContext AppCtx,
            string Title,
            LicenseState License,
            ModalDisplay Modal,
            Gui Gui,
            Screen Screen,
            Da.DatasetManagement.OpenProjectModel DatasetManagement,
            FSharpValueOption<Annotations.DatasetModel<Gantt.GanttViewState>> Dataset,
            Views.GanttControlController GanttControl,
            Controls.SuperListBoxController ReportSections,
            Gantt.GanttDataRepository GanttRepository,
            DelayCalculation.SchedulingOptions SchedulingOptions,
            TimelinePartitionScheme PartitionScheme,
            PaneStates Panes,
            GanttColumn[] GanttColumns,
            FSharpMap<string, RevisionKey> RevisionSortKeys,
            FSharpMap<string, RevisionKeyDirection> RevisionSortKeyDirections,
            bool ShowNearCriticalInReport,
            Helpers.CancellationSessionManager Cancellation,
            ProgressReporter Progress,
            DispatchHolder Dispatch,
            Action ShutDownApplication,
            bool IsShuttingDown);

        public partial class Msg
        {
            public bool Equals(Msg obj, IEqualityComparer comp) =>
                obj is not null && GetType() == obj.GetType()
                && GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).All(f => comp.Equals(f.GetValue(this), f.GetValue(obj)));

            public bool Equals(Msg obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);

            public sealed override bool Equals(object obj) => obj is Msg msg && Equals(msg);

            public bool Equals(object obj, IEqualityComparer comp) => obj is Msg msg && Equals(msg, comp);
        }
    }
}
