/*
 * Wraps captured values into F# function objects that the report export calls later.
 * CreatePeriodSheetWriter is given a cancellation token and hands its captured state, plus that
 * token, to Report.createPeriodSheetWriter, which returns the rest of the curried sheet writer.
 * ExportOverviewFunc and ExportPeriodFunc each write one workbook with a progress reporter keyed
 * by their own index and with the token of a shared linked CancellationTokenSource. Whichever one
 * gets an error cancels that source before returning the error, so later writers receive an
 * already-cancelled token. InvokeExportFunc runs such a function, ExportErrorRank maps an error to
 * a priority, and ExportErrorToOption converts a result to an F# option.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ClosedXML.Excel;
using Da.Shared;
using Da.Views;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Da;

public static partial class Report
{
    /// <summary>
    /// A zero-length range whose start and finish are both DateTime.MinValue; every reader shares
    /// this one instance.
    /// </summary>
    internal static readonly TimescaleRange emptyTimescaleRange = new TimescaleRange(DateTime.MinValue, DateTime.MinValue);

    /// <summary>
    /// Curried function in which only the first argument, the cancellation token, is applied here;
    /// the int, bool, tile-geometry stack, two streams, period data and worksheet go to the
    /// function that Invoke returns.
    /// </summary>
    [Serializable]
    internal sealed class CreatePeriodSheetWriter : FSharpFunc<CancellationToken, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<Stack<GanttControlGeometry.ComputeTileGeometryArgs>, FSharpFunc<Stream, FSharpFunc<Stream, FSharpFunc<Report.PeriodData, FSharpFunc<IXLWorksheet, Unit>>>>>>>>
    {
        /// <summary>
        /// The constructor sets these captured values once, and every Invoke passes them on
        /// unchanged; the attribute hides them in the debugger's variable views.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dispatcher dispatcher;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DelayCalculation.PartitionedDataset partitioned;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DpiScale dpiScale;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Report.ReportData reportData;

        [DebuggerNonUserCode]
        internal CreatePeriodSheetWriter(Dispatcher dispatcher, DelayCalculation.PartitionedDataset partitioned, DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache, DpiScale dpiScale, Report.ReportData reportData)
        {
            this.dispatcher = dispatcher;
            this.partitioned = partitioned;
            this.inputsOutputsCache = inputsOutputsCache;
            this.dpiScale = dpiScale;
            this.reportData = reportData;
        }

        public override FSharpFunc<int, FSharpFunc<bool, FSharpFunc<Stack<GanttControlGeometry.ComputeTileGeometryArgs>, FSharpFunc<Stream, FSharpFunc<Stream, FSharpFunc<Report.PeriodData, FSharpFunc<IXLWorksheet, Unit>>>>>>> Invoke(CancellationToken token)
        {
            // Each call builds a new writer bound to the given token, and all such writers share
            // the captured dispatcher, dataset, cache, DPI scale and report data.
            return Report.createPeriodSheetWriter(dispatcher, partitioned, inputsOutputsCache, dpiScale, reportData, token);
        }
    }

    [Serializable]
    internal sealed partial class ReportFuncProgress : FSharpFunc<int, Unit>
    {
        /// <summary>
        /// These fields keep whatever the constructor receives; they are the same four values that
        /// the export closures below pass to createProgressReporter.
        /// </summary>
        public FSharpFunc<int, Unit> reportProgressPercent;

        public Dictionary<int, double> percentCompleteByFuncIndex;

        public double invNumFuncs;

        public int index;

        [DebuggerNonUserCode]
        internal ReportFuncProgress(FSharpFunc<int, Unit> reportProgressPercent, Dictionary<int, double> percentCompleteByFuncIndex, double invNumFuncs, int index)
        {
            this.reportProgressPercent = reportProgressPercent;
            this.percentCompleteByFuncIndex = percentCompleteByFuncIndex;
            this.invNumFuncs = invNumFuncs;
            this.index = index;
        }
    }

    /// <summary>
    /// Takes unit so that building the closure does no work; the overview workbook is written only
    /// when Invoke runs, for example through InvokeExportFunc.
    /// </summary>
    [Serializable]
    internal sealed class ExportOverviewFunc : FSharpFunc<Unit, FSharpValueOption<Report.ExportError>>
    {
        public Dispatcher dispatcher;

        public FSharpFunc<int, Unit> reportProgressPercent;

        public DelayCalculation.PartitionedDataset partitioned;

        public Report.ReportData reportData;

        public int maxLongestPathFragments;

        public Dictionary<int, double> percentCompleteByFuncIndex;

        public double invNumFuncs;

        /// <summary>
        /// Shared with the other export closures; its token goes to the writer, and this closure
        /// cancels it when the writer reports an error.
        /// </summary>
        public CancellationTokenSource linkedCts;

        public string overviewPath;

        [DebuggerNonUserCode]
        internal ExportOverviewFunc(Dispatcher dispatcher, FSharpFunc<int, Unit> reportProgressPercent, DelayCalculation.PartitionedDataset partitioned, Report.ReportData reportData, int maxLongestPathFragments, Dictionary<int, double> percentCompleteByFuncIndex, double invNumFuncs, CancellationTokenSource linkedCts, string overviewPath)
        {
            this.dispatcher = dispatcher;
            this.reportProgressPercent = reportProgressPercent;
            this.partitioned = partitioned;
            this.reportData = reportData;
            this.maxLongestPathFragments = maxLongestPathFragments;
            this.percentCompleteByFuncIndex = percentCompleteByFuncIndex;
            this.invNumFuncs = invNumFuncs;
            this.linkedCts = linkedCts;
            this.overviewPath = overviewPath;
        }

        public override FSharpValueOption<Report.ExportError> Invoke(Unit unitVar0)
        {
            // The overview uses index 0 as its progress key in percentCompleteByFuncIndex.
            var result = Report.writeOverviewWorkbook(dispatcher, partitioned, reportData, maxLongestPathFragments, linkedCts.Token, Report.createProgressReporter(reportProgressPercent, percentCompleteByFuncIndex, invNumFuncs, 0), overviewPath);
            if (result.IsSome)
            {
                // Cancels before returning so that every export function sharing linkedCts gets a
                // cancelled token from here on; the error itself is still returned to the caller.
                linkedCts.Cancel();
                return FSharpValueOption<Report.ExportError>.NewValueSome(result.Item);
            }
            else
                return FSharpValueOption<Report.ExportError>.ValueNone;
        }
    }

    /// <summary>
    /// Same pattern as ExportOverviewFunc, but for one period workbook; it carries the extra sheet
    /// inputs and the period being written.
    /// </summary>
    [Serializable]
    internal sealed class ExportPeriodFunc : FSharpFunc<Unit, FSharpValueOption<Report.ExportError>>
    {
        public Dispatcher dispatcher;

        public FSharpFunc<int, Unit> reportProgressPercent;

        public DelayCalculation.PartitionedDataset partitioned;

        public DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache;

        public DpiScale dpiScale;

        public Report.ReportData reportData;

        /// <summary>
        /// These three byte arrays go unchanged to writePeriodWorkbook along with the other inputs.
        /// </summary>
        public byte[] plusIcon;

        public byte[] minusIcon;

        public byte[] periodSummaryTableLegend;

        public Dictionary<int, double> percentCompleteByFuncIndex;

        public double invNumFuncs;

        public CancellationTokenSource linkedCts;

        public Report.PeriodData period;

        public string periodPath;

        [DebuggerNonUserCode]
        internal ExportPeriodFunc(Dispatcher dispatcher, FSharpFunc<int, Unit> reportProgressPercent, DelayCalculation.PartitionedDataset partitioned, DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache, DpiScale dpiScale, Report.ReportData reportData, byte[] plusIcon, byte[] minusIcon, byte[] periodSummaryTableLegend, Dictionary<int, double> percentCompleteByFuncIndex, double invNumFuncs, CancellationTokenSource linkedCts, Report.PeriodData period, string periodPath)
        {
            this.dispatcher = dispatcher;
            this.reportProgressPercent = reportProgressPercent;
            this.partitioned = partitioned;
            this.inputsOutputsCache = inputsOutputsCache;
            this.dpiScale = dpiScale;
            this.reportData = reportData;
            this.plusIcon = plusIcon;
            this.minusIcon = minusIcon;
            this.periodSummaryTableLegend = periodSummaryTableLegend;
            this.percentCompleteByFuncIndex = percentCompleteByFuncIndex;
            this.invNumFuncs = invNumFuncs;
            this.linkedCts = linkedCts;
            this.period = period;
            this.periodPath = periodPath;
        }

        public override FSharpValueOption<Report.ExportError> Invoke(Unit unitVar0)
        {
            // The progress key is period.reportSectionId, so each period's progress goes into the
            // dictionary entry for that id.
            var result = Report.writePeriodWorkbook(dispatcher, partitioned, inputsOutputsCache, dpiScale, reportData, plusIcon, minusIcon, periodSummaryTableLegend, linkedCts.Token, Report.createProgressReporter(reportProgressPercent, percentCompleteByFuncIndex, invNumFuncs, period.reportSectionId), periodPath, period);
            if (result.IsSome)
            {
                // An error from this period cancels the shared source, so the overview and other
                // periods sharing linkedCts get a cancelled token too.
                linkedCts.Cancel();
                return FSharpValueOption<Report.ExportError>.NewValueSome(result.Item);
            }
            else
                return FSharpValueOption<Report.ExportError>.ValueNone;
        }
    }

    /// <summary>
    /// Stateless, so the one shared Instance is reused; it runs a deferred export function and
    /// returns its result.
    /// </summary>
    [Serializable]
    internal sealed class InvokeExportFunc : FSharpFunc<FSharpFunc<Unit, FSharpValueOption<Report.ExportError>>, FSharpValueOption<Report.ExportError>>
    {
        [DebuggerNonUserCode]
        internal InvokeExportFunc()
        {
        }

        public override FSharpValueOption<Report.ExportError> Invoke(FSharpFunc<Unit, FSharpValueOption<Report.ExportError>> func)
        {
            // Null is how F# represents its unit value at runtime, so this passes unit to the
            // function.
            return func.Invoke(null);
        }

        internal static readonly InvokeExportFunc Instance = new InvokeExportFunc();
    }

    /// <summary>
    /// Maps each error case to a fixed priority that differs from the Tag order, for example
    /// SaveAsFailedDueToFileExtension (tag 4) ranks 2 and SaveAsFailedUnknown (tag 3) ranks 3.
    /// </summary>
    [Serializable]
    internal sealed class ExportErrorRank : FSharpFunc<Report.ExportError, int>
    {
        [DebuggerNonUserCode]
        internal ExportErrorRank()
        {
        }

        public override int Invoke(Report.ExportError err)
        {
            switch (err.Tag)
            {
                // Covers CouldNotCreateDirectory and DirectoryOverwriteScanFailed, which both rank
                // lowest at 0.
                default:
                    return 0;
                case Report.ExportError.Tags.SaveAsFailedLockedByOtherProcess:
                    return 1;
                case Report.ExportError.Tags.SaveAsFailedDueToFileExtension:
                    return 2;
                case Report.ExportError.Tags.SaveAsFailedUnknown:
                    return 3;
                case Report.ExportError.Tags.Unknown:
                    return 4;
            }
        }

        internal static readonly ExportErrorRank Instance = new ExportErrorRank();
    }

    /// <summary>
    /// Converts the struct ValueOption returned by the export functions into a reference F# Option.
    /// </summary>
    [Serializable]
    internal sealed class ExportErrorToOption : FSharpFunc<FSharpValueOption<Report.ExportError>, FSharpOption<Report.ExportError>>
    {
        [DebuggerNonUserCode]
        internal ExportErrorToOption()
        {
        }

        public override FSharpOption<Report.ExportError> Invoke(FSharpValueOption<Report.ExportError> result)
        {
            return UtilFs.ValueOption.toOption(result);
        }

        internal static readonly ExportErrorToOption Instance = new ExportErrorToOption();
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class BrowseExportPathCommand : ICommand
    {
        /// <summary>
        /// The export view model this command belongs to.
        /// </summary>
        internal ExportVM vm;

        /// <summary>
        /// Backs the command's CanExecuteChanged event.
        /// </summary>
        internal FSharpEvent<EventHandler, EventArgs> canExecuteChanged;
    }
}
