/*
 * Defines equality for the restoration steps kept while a dataset load or reanalysis runs, the two
 * of those steps that hold data, and the case members of the program's message union. Each
 * RestorationStep subclass fixes its case number through the base constructor. Equals compares
 * those numbers first, then compares held values only for the two cases that carry data. Msg
 * builds one shared instance per fieldless case in static fields and hands it out from a static
 * property. Cases with data are built fresh by the New* factories, and every Is* property tests
 * the case number.
 */
using System;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Program
    {
        public partial class RestorationStep
        {
            /// <summary>
            /// Typed equality: null is never equal, different case numbers are never equal, and
            /// only cases that hold values compare those values. For example, two RestorePrevTitle
            /// steps holding "A" and "A" are equal, while "A" and "B" are not.
            /// </summary>
            public bool Equals(Program.RestorationStep obj)
            {
                if (obj is null)
                {
                    return false;
                }
                // Because of this check, the switch below only ever sees two steps of the same
                // case.
                if (_tag != obj._tag)
                {
                    return false;
                }
                switch (this)
                {
                    case RestorePrevTitle prevTitle when obj is RestorePrevTitle otherTitle:
                        // The static string.Equals is ordinal and also treats two null titles as
                        // equal.
                        return string.Equals(prevTitle.item, otherTitle.item);
                    case RestoreBackwardPassTarget target when obj is RestoreBackwardPassTarget otherTarget:
                        // Both the target and its element handle must match, so the same activity
                        // target with a different handle gives false.
                        return target.item1.Equals(otherTarget.item1) && target.item2.Equals(otherTarget.item2);
                    default:
                        // The case numbers already match and these steps hold no values, so there
                        // is nothing left to compare.
                        return true;
                }
            }

            /// <summary>
            /// Sealed, so every subclass shares it: any object that is not a RestorationStep,
            /// including null, is unequal, and otherwise the typed overload decides.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                return obj is Program.RestorationStep step && Equals(step);
            }

            /// <summary>
            /// Case number 1: holds the window title shown before a dataset load started, which
            /// datasetManagement records when it opens the Processing modal.
            /// </summary>
            [Serializable]
            public class RestorePrevTitle : Program.RestorationStep
            {
                internal readonly string item;

                internal RestorePrevTitle(string item) : base(1)
                {
                    this.item = item;
                }

                public string Item
                {
                    get { return item; }
                }
            }

            /// <summary>
            /// Case number 2: holds the backward-pass target and its element handle that were in
            /// force before SetTargetActivityView changed them.
            /// </summary>
            [Serializable]
            public class RestoreBackwardPassTarget : Program.RestorationStep
            {
                internal readonly Drarotro.Scheduling.Engine.BackwardPassTarget item1;
                internal readonly Da.Shared.ElementHandle item2;

                internal RestoreBackwardPassTarget(Drarotro.Scheduling.Engine.BackwardPassTarget item1, Da.Shared.ElementHandle item2) : base(2)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }

                public Drarotro.Scheduling.Engine.BackwardPassTarget Item1
                {
                    get { return item1; }
                }

                public Da.Shared.ElementHandle Item2
                {
                    get { return item2; }
                }
            }
        }

        [Serializable]
        public partial class Msg : IEquatable<Program.Msg>, System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// Case number, set once by the constructor; the Is* properties and the msg.Tag
            /// switches in update and updateDataset compare against this value.
            /// </summary>
            internal readonly int _tag;

            /// <summary>
            /// One instance per fieldless case, created once at type initialization; its number
            /// must equal the matching case label in Update's tag switches, for example 64 for Exit
            /// and 68 for NoOp.
            /// </summary>
            internal static readonly Program.Msg _unique_CheckLicense = new Program.Msg(0);
            internal static readonly Program.Msg _unique_ManageLicense = new Program.Msg(1);
            internal static readonly Program.Msg _unique_ChangeReportingSetting = new Program.Msg(2);
            internal static readonly Program.Msg _unique_OpenDataset = new Program.Msg(3);
            internal static readonly Program.Msg _unique_LaunchReportExport = new Program.Msg(12);
            internal static readonly Program.Msg _unique_ExportReport = new Program.Msg(13);
            internal static readonly Program.Msg _unique_CancelReportExport = new Program.Msg(15);
            internal static readonly Program.Msg _unique_CloseReportExport = new Program.Msg(16);
            internal static readonly Program.Msg _unique_GanttMoveSelectionDown = new Program.Msg(18);
            internal static readonly Program.Msg _unique_GanttMoveSelectionUp = new Program.Msg(19);
            internal static readonly Program.Msg _unique_UpdateGanttStructure = new Program.Msg(28);
            internal static readonly Program.Msg _unique_GanttCollapseAll = new Program.Msg(29);
            internal static readonly Program.Msg _unique_GanttExpandAll = new Program.Msg(30);
            internal static readonly Program.Msg _unique_LaunchGanttExport = new Program.Msg(31);
            internal static readonly Program.Msg _unique_ExportGantt = new Program.Msg(32);
            internal static readonly Program.Msg _unique_CancelGanttExport = new Program.Msg(34);
            internal static readonly Program.Msg _unique_CloseGanttExport = new Program.Msg(35);
            internal static readonly Program.Msg _unique_StartNearCriticalEdit = new Program.Msg(45);
            internal static readonly Program.Msg _unique_CancelNearCriticalEdit = new Program.Msg(47);
            internal static readonly Program.Msg _unique_SubmitNearCriticalEdit = new Program.Msg(48);
            internal static readonly Program.Msg _unique_ClearNearCritical = new Program.Msg(49);
            internal static readonly Program.Msg _unique_PrevAnnotationPage = new Program.Msg(56);
            internal static readonly Program.Msg _unique_NextAnnotationPage = new Program.Msg(57);
            internal static readonly Program.Msg _unique_FlushLogs = new Program.Msg(62);
            internal static readonly Program.Msg _unique_FlushLogsCompleted = new Program.Msg(63);
            internal static readonly Program.Msg _unique_Exit = new Program.Msg(64);
            internal static readonly Program.Msg _unique_ShutDown = new Program.Msg(65);
            internal static readonly Program.Msg _unique_NoOp = new Program.Msg(68);

            /// <summary>
            /// Internal, so outside code gets fieldless cases only from the static properties below
            /// and cases with data only from the New* factories.
            /// </summary>
            internal Msg(int _tag)
            {
                this._tag = _tag;
            }

            /// <summary>
            /// Returns the shared instance, so every use of a fieldless case is the same object.
            /// </summary>
            public static Program.Msg CheckLicense
            {
                get { return _unique_CheckLicense; }
            }

            public bool IsCheckLicense
            {
                // Like every Is* property here, this tests Tag against the case number rather than
                // the object's type.
                get { return Tag == 0; }
            }

            public static Program.Msg ManageLicense
            {
                get { return _unique_ManageLicense; }
            }

            public bool IsManageLicense
            {
                get { return Tag == 1; }
            }

            public static Program.Msg ChangeReportingSetting
            {
                get { return _unique_ChangeReportingSetting; }
            }

            public bool IsChangeReportingSetting
            {
                get { return Tag == 2; }
            }

            public static Program.Msg OpenDataset
            {
                get { return _unique_OpenDataset; }
            }

            public bool IsOpenDataset
            {
                get { return Tag == 3; }
            }

            /// <summary>
            /// Each call builds a new case object wrapping the dialog's own message; update
            /// forwards it to datasetManagement.
            /// </summary>
            public static Program.Msg NewDatasetManagement(Da.DatasetManagement.Msg item)
            {
                return new Program.Msg.DatasetManagement(item);
            }

            public bool IsDatasetManagement
            {
                get { return Tag == 4; }
            }

            /// <summary>
            /// The argument order is elapsed time, dataset id, name, cache, then partitioned
            /// dataset; datasetManagement builds it from a background result whose tuple holds
            /// these last two in the opposite order.
            /// </summary>
            public static Program.Msg NewDatasetInitialized(TimeSpan item1, Guid item2, string item3, DelayCalculation.ScheduleInputsOutputsCache item4, DelayCalculation.PartitionedDataset item5)
            {
                return new Program.Msg.DatasetInitialized(item1, item2, item3, item4, item5);
            }

            public bool IsDatasetInitialized
            {
                get { return Tag == 5; }
            }

            /// <summary>
            /// Carries the step that undoes what the Processing modal started, for use when that
            /// processing is cancelled.
            /// </summary>
            public static Program.Msg NewCancelDatasetProcessing(Program.RestorationStep item)
            {
                return new Program.Msg.CancelDatasetProcessing(item);
            }

            public bool IsCancelDatasetProcessing
            {
                get { return Tag == 6; }
            }

            /// <summary>
            /// ValueNone is a valid argument: updateDataset then clears the current instant instead
            /// of selecting a node.
            /// </summary>
            public static Program.Msg NewSelectTimelineNode(FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, Controls.SuperListBoxSelectionOffsetMode>> item)
            {
                return new Program.Msg.SelectTimelineNode(item);
            }

            public bool IsSelectTimelineNode
            {
                get { return Tag == 7; }
            }

            public static Program.Msg NewSelectActivity(Da.Shared.SelectActivityArgs item)
            {
                return new Program.Msg.SelectActivity(item);
            }

            public bool IsSelectActivity
            {
                get { return Tag == 8; }
            }

            public static Program.Msg NewFindActivity(Da.Shared.FindActivityArgs item)
            {
                return new Program.Msg.FindActivity(item);
            }

            public bool IsFindActivity
            {
                get { return Tag == 9; }
            }

            public static Program.Msg NewSelectScreen(Da.Shared.Screen item)
            {
                return new Program.Msg.SelectScreen(item);
            }

            public bool IsSelectScreen
            {
                get { return Tag == 10; }
            }

            /// <summary>
            /// Carries the index of a report section, which is its position in the report's section
            /// list.
            /// </summary>
            public static Program.Msg NewGoToReportSection(int _sectionId)
            {
                return new Program.Msg.GoToReportSection(_sectionId);
            }

            public bool IsGoToReportSection
            {
                get { return Tag == 11; }
            }

            public static Program.Msg LaunchReportExport
            {
                get { return _unique_LaunchReportExport; }
            }

            public bool IsLaunchReportExport
            {
                get { return Tag == 12; }
            }

            public static Program.Msg ExportReport
            {
                get { return _unique_ExportReport; }
            }

            public bool IsExportReport
            {
                get { return Tag == 13; }
            }

            /// <summary>
            /// Carries the export's outcome whether it completed or was cancelled; updateDataset
            /// hands either one to the export view model.
            /// </summary>
            public static Program.Msg NewOnReportExportComplete(Types.Cancellable<FSharpValueOption<Report.ExportError>> item)
            {
                return new Program.Msg.OnReportExportComplete(item);
            }

            public bool IsOnReportExportComplete
            {
                get { return Tag == 14; }
            }

            public static Program.Msg CancelReportExport
            {
                get { return _unique_CancelReportExport; }
            }
        }
    }
}
