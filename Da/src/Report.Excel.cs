/*
 * Report: the Excel export (ClosedXML). The sheet writers below take plain data (images as
 * streams rendered beforehand); the functions that take a Dispatcher render those images on the
 * UI thread and hand them on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ClosedXML.Excel;
using Da.Views;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Report
    {
        /// <summary>The driving paths a period sheet shows side by side before the middle ones are trimmed.</summary>
        internal const int MaxPeriodSheetPaths = 12;

        /// <summary>
        /// Name of the overview workbook in a separated export; clearPreviousExport also matches
        /// this exact name when it deletes an earlier export's files.
        /// </summary>
        internal const string OverviewFileName = "Overview.xlsx";

        /// <summary>
        /// Fill colour for every header cell written by header.
        /// </summary>
        static readonly XLColor headerBackground = XLColor.FromArgb(238, 238, 238);
        /// <summary>
        /// Fill colour of an overview validation cell that has errors; it is also passed to
        /// setCellComment together with the border colour below.
        /// </summary>
        static readonly XLColor errorBackgroundRed = XLColor.FromArgb(255, 228, 228);
        static readonly XLColor errorBorderRed = XLColor.FromArgb(200, 40, 40);

        public partial class ExportVM
        {
            /// <summary>
            /// Wires the browse command to this view model so its CanExecute and Execute read and
            /// write this instance's export state.
            /// </summary>
            public ExportVM()
            {
                browseCommand = new BrowseExportPathCommand(this);
            }
        }

        public partial class BrowseExportPathCommand
        {
            /// <summary>
            /// Keeps the view model whose mode and paths Execute edits, and creates the F# event
            /// that backs CanExecuteChanged.
            /// </summary>
            internal BrowseExportPathCommand(ExportVM vm)
            {
                this.vm = vm;
                canExecuteChanged = new FSharpEvent<EventHandler, EventArgs>();
            }

            /// <summary>
            /// Subscriptions are forwarded to the F# event's Publish, so handlers are called
            /// whenever that event is triggered.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                add { canExecuteChanged.Publish.AddHandler(value); }
                remove { canExecuteChanged.Publish.RemoveHandler(value); }
            }

            /// <summary>
            /// Browsing is disabled while an export runs, so the chosen path or directory cannot
            /// change mid-export.
            /// </summary>
            public bool CanExecute(object parameter) => !vm.IsExporting;

            /// <summary>Asks for the workbook path (consolidated) or the directory (separated).</summary>
            public void Execute(object parameter)
            {
                // The mode decides what is asked for: a single .xlsx file to save in consolidated
                // mode, a folder otherwise.
                if (vm.IsInConsolidatedMode)
                {
                    // The dialog is seeded with only the file-name part of the current
                    // consolidated path.
                    var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "Excel workbook (*.xlsx)|*.xlsx", DefaultExt = ".xlsx", FileName = Path.GetFileName(vm.ConsolidatedPath) };
                    // ShowDialog returns a nullable bool; comparing with true treats both cancel
                    // (false) and null as "keep the old path".
                    if (dialog.ShowDialog() == true)
                        vm.ConsolidatedPath = dialog.FileName;
                }
                else
                {
                    // The folder picker opens at the current separated directory; a cancelled
                    // dialog leaves it unchanged.
                    var dialog = new Microsoft.Win32.OpenFolderDialog { InitialDirectory = vm.SeparatedDirectory };
                    if (dialog.ShowDialog() == true)
                        vm.SeparatedDirectory = dialog.FolderName;
                }
            }
        }

        internal sealed partial class ReportFuncProgress
        {
            /// <summary>Records this function's percent and reports the mean over all functions.</summary>
            public override Unit Invoke(int percent)
            {
                // Each export function reports its own percent under its index, and the overall
                // figure is the sum over all recorded functions times invNumFuncs. Functions that
                // have not reported yet count as 0. For example, with 3 periods there are 4
                // functions and invNumFuncs is 0.25. If the overview is at 100 and one period is
                // at 50, the total is 150 × 0.25 = 37.5, which Math.Round turns into 38.
                double total = 0.0;
                // The dictionary is shared by functions running in parallel, so the write and the
                // sum happen under one lock. The outer callback is then invoked outside the lock.
                lock (percentCompleteByFuncIndex)
                {
                    percentCompleteByFuncIndex[index] = percent;
                    foreach (var p in percentCompleteByFuncIndex.Values)
                        total += p;
                }
                return reportProgressPercent.Invoke((int)Math.Round(total * invNumFuncs));
            }
        }

        /// <summary>Renders the period table's legend into a stream (on the UI thread).</summary>
        internal sealed class PeriodTableLegendWriter
        {
            /// <summary>
            /// Whether the legend includes the near-critical entry.
            /// </summary>
            readonly bool showNearCritical;
            /// <summary>
            /// Target of the rendered legend; the caller owns it and reads it after Invoke.
            /// </summary>
            readonly MemoryStream stream;

            internal PeriodTableLegendWriter(bool showNearCritical, MemoryStream stream)
            {
                this.showNearCritical = showNearCritical;
                this.stream = stream;
            }

            /// <summary>
            /// Must run on the UI thread because it renders WPF visuals. Returning null is how F#
            /// unit is represented.
            /// </summary>
            public Unit Invoke()
            {
                RenderPeriodTableLegend(showNearCritical, stream);
                return null;
            }
        }

        /// <summary>Writes a period's table and driving paths: (max paths, show near-critical, tile args, plus icon, minus icon, period, sheet).</summary>
        internal sealed class PeriodSheetWriter : FSharpFunc<int, FSharpFunc<bool, FSharpFunc<Stack<GanttControlGeometry.ComputeTileGeometryArgs>, FSharpFunc<Stream, FSharpFunc<Stream, FSharpFunc<PeriodData, FSharpFunc<IXLWorksheet, Unit>>>>>>>
        {
            /// <summary>
            /// Only the dispatcher and the token are kept; rendering goes through the dispatcher
            /// and the token stops work before it starts.
            /// </summary>
            readonly Dispatcher dispatcher;
            readonly CancellationToken token;

            internal PeriodSheetWriter(Dispatcher dispatcher, DelayCalculation.PartitionedDataset partitioned, DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache, DpiScale dpiScale, ReportData reportData, CancellationToken token)
            {
                this.dispatcher = dispatcher;
                this.token = token;
            }

            /// <summary>
            /// Curried in the order given in the summary: each Invoke fixes one argument and
            /// returns a function for the next. Only the final sheet argument does the work.
            /// </summary>
            public override FSharpFunc<bool, FSharpFunc<Stack<GanttControlGeometry.ComputeTileGeometryArgs>, FSharpFunc<Stream, FSharpFunc<Stream, FSharpFunc<PeriodData, FSharpFunc<IXLWorksheet, Unit>>>>>> Invoke(int maxNumPaths) =>
                FuncConvert.FromFunc<bool, Stack<GanttControlGeometry.ComputeTileGeometryArgs>, Stream, Stream, PeriodData, FSharpFunc<IXLWorksheet, Unit>>((showNearCritical, tileArgs, plusIcon, minusIcon, period) =>
                    FuncConvert.FromAction<IXLWorksheet>(sheet =>
                    {
                        // A cancelled export leaves the sheet untouched: nothing is rendered or
                        // written.
                        if (token.IsCancellationRequested)
                            return;
                        // Rendering happens synchronously on the UI thread through
                        // dispatcher.Invoke. Writing the sheet happens afterwards on the calling
                        // thread, so the worksheet is not touched from the UI thread.
                        var timescale = new MemoryStream();
                        // One tile per activity summary, index for index, because writePeriodSheet
                        // later places tiles[i] on activity i's row.
                        var tiles = new MemoryStream[period.activitySummaries.Length];
                        // The period length in fractional days; each tile scales its fractions by
                        // it.
                        var periodDays = (period.periodFinish - period.periodStart).TotalDays;
                        dispatcher.Invoke(() =>
                        {
                            RenderTimescale(new Shared.TimescaleRange(period.periodStart, period.periodFinish), timescale);
                            for (var i = 0; i < tiles.Length; i++)
                            {
                                // Reuses an args object from the caller's stack when one is there
                                // and pushes it back afterwards. With an initially empty stack,
                                // one instance is created and then reused for every tile.
                                var args = tileArgs.Count > 0 ? tileArgs.Pop() : new GanttControlGeometry.ComputeTileGeometryArgs();
                                args.data = period.activitySummaries[i].timelineData;
                                args.periodDays = periodDays;
                                tiles[i] = new MemoryStream();
                                RenderActivityTile(args, tiles[i]);
                                tileArgs.Push(args);
                            }
                        });
                        // Writing starts only after all images exist, since dispatcher.Invoke has
                        // returned by this point.
                        writePeriodSheet(sheet, period, maxNumPaths, showNearCritical, plusIcon, minusIcon, timescale, tiles);
                    }));
        }

        /// <summary>Adds a period's impact chart and the table legend to its sheet: (legend, period, sheet).</summary>
        internal sealed class PeriodWorksheetPopulator : FSharpFunc<Stream, FSharpFunc<PeriodData, FSharpFunc<IXLWorksheet, Unit>>>
        {
            readonly Dispatcher dispatcher;

            /// <summary>
            /// Keeps the dispatcher so the impact chart can be rendered on the UI thread.
            /// </summary>
            internal PeriodWorksheetPopulator(Dispatcher dispatcher) => this.dispatcher = dispatcher;

            public override FSharpFunc<PeriodData, FSharpFunc<IXLWorksheet, Unit>> Invoke(Stream legend) =>
                FuncConvert.FromFunc<PeriodData, FSharpFunc<IXLWorksheet, Unit>>(period =>
                    FuncConvert.FromAction<IXLWorksheet>(sheet =>
                    {
                        // The chart is rendered for each period, while the legend stream is
                        // supplied by the caller and the same one can be reused.
                        var chart = new MemoryStream();
                        dispatcher.Invoke(() => RenderImpactChart(period, chart));
                        // Places the chart and the legend below the activity table; the chart goes
                        // below the table's last row.
                        addPeriodImages(sheet, period, chart, legend);
                    }));
        }

        /// <summary>
        /// Draws an activity's timeline tile, the period across 300 px: its remaining work at the
        /// period's start (grey, above) and at its finish (blue, below), and when it progressed (green).
        /// </summary>
        static void RenderActivityTile(GanttControlGeometry.ComputeTileGeometryArgs args, MemoryStream stream)
        {
            // The scale and offset map day values in 0..periodDays to pixels with the two 4.0
            // margins given. x clamps a fraction to 0..1 and converts it to days first. For
            // example, with a 30-day period, fraction 0.5 gives 15 days and lands at offset +
            // scale × 15; fraction 1.4 is clamped to the finish.
            var (scale, offset) = computeStartEndXExtents(0.0, args.periodDays, 4.0, 4.0);
            double x(double fraction) => offset + scale * Math.Clamp(fraction, 0.0, 1.0) * args.periodDays;
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                void bar(double from, double to, Brush brush, double top, double height)
                {
                    // Bars with a NaN end or a reversed range are skipped. The width is at least 1
                    // px, so a bar whose start and finish coincide still shows as a thin line.
                    if (!double.IsNaN(from) && !double.IsNaN(to) && to >= from)
                        dc.DrawRectangle(brush, null, new Rect(x(from), top, Math.Max(1.0, x(to) - x(from)), height));
                }
                var d = args.data;
                // Vertical bands in the 14 px image: grey from y 1 to 6, green from 6 to 8, blue
                // from 8 to 13. The green progress strip therefore sits between the two
                // remaining-work bars.
                bar(d.startAtStartFraction, d.finishAtStartFraction, Brushes.LightGray, 1.0, 5.0);
                bar(d.startAtFinishFraction, d.finishAtFinishFraction, Brushes.SteelBlue, 8.0, 5.0);
                bar(d.progressStartFraction, d.progressFinishFraction, Brushes.SeaGreen, 6.0, 2.0);
            }
            // At 96 DPI one device-independent unit equals one pixel, so the drawing coordinates
            // above are pixel positions in the 300 × 14 PNG.
            var bitmap = new RenderTargetBitmap(300, 14, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            // The PNG leaves the stream positioned at its end; picture rewinds it before
            // inserting.
            encoder.Save(stream);
        }

        /// <summary>
        /// Draws on the UI thread into a fresh stream and returns its bytes. ToArray copies the
        /// whole buffer regardless of the stream position.
        /// </summary>
        static byte[] render(Dispatcher dispatcher, Action<MemoryStream> draw)
        {
            var stream = new MemoryStream();
            dispatcher.Invoke(() => draw(stream));
            return stream.ToArray();
        }

        /// <summary>Writes the overview workbook.</summary>
        internal static FSharpValueOption<ExportError> writeOverviewWorkbook(Dispatcher dispatcher, DelayCalculation.PartitionedDataset partitioned, ReportData reportData, int maxLongestPathFragments, CancellationToken token, FSharpFunc<int, Unit> progress, string overviewPath)
        {
            // The chart is rendered as bytes and wrapped in a new stream just for this sheet.
            var chart = render(dispatcher, s => RenderCurCumChart(reportData, s));
            using var workbook = new XLWorkbook();
            writeOverviewSheet(workbook.AddWorksheet("Overview"), reportData, validationMessages(partitioned, reportData), maxLongestPathFragments, new MemoryStream(chart));
            // Half of this workbook's progress is reported once the sheet is built; the save
            // accounts for the rest.
            progress.Invoke(50);
            // Cancellation is checked only before saving. It yields ValueNone, the same result as
            // success, and no file is written.
            if (token.IsCancellationRequested)
                return FSharpValueOption<ExportError>.ValueNone;
            var result = saveWorkbook(workbook, overviewPath);
            progress.Invoke(100);
            return result;
        }

        /// <summary>Writes one period's workbook.</summary>
        internal static FSharpValueOption<ExportError> writePeriodWorkbook(Dispatcher dispatcher, DelayCalculation.PartitionedDataset partitioned, DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache, DpiScale dpiScale, ReportData reportData, byte[] plusIcon, byte[] minusIcon, byte[] periodSummaryTableLegend, CancellationToken token, FSharpFunc<int, Unit> progress, string periodPath, PeriodData period)
        {
            // Follows the same order as the overview workbook: build the sheet, report 50, skip
            // the save if cancelled, otherwise save and report 100.
            using var workbook = new XLWorkbook();
            writePeriodWorksheet(dispatcher, partitioned, inputsOutputsCache, dpiScale, reportData, plusIcon, minusIcon, periodSummaryTableLegend, token, period, workbook.AddWorksheet(periodSheetName(period)));
            progress.Invoke(50);
            if (token.IsCancellationRequested)
                return FSharpValueOption<ExportError>.ValueNone;
            var result = saveWorkbook(workbook, periodPath);
            progress.Invoke(100);
            return result;
        }

        static void writePeriodWorksheet(Dispatcher dispatcher, DelayCalculation.PartitionedDataset partitioned, DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache, DpiScale dpiScale, ReportData reportData, byte[] plusIcon, byte[] minusIcon, byte[] legend, CancellationToken token, PeriodData period, IXLWorksheet sheet)
        {
            // Each call gets its own tile-args stack and its own streams over the shared icon
            // bytes. Readers on different sheets, or on parallel workers, therefore never share a
            // stream position. Near-critical columns follow whether the period has a threshold.
            new CreatePeriodSheetWriter(dispatcher, partitioned, inputsOutputsCache, dpiScale, reportData).Invoke(token).Invoke(MaxPeriodSheetPaths)
                .Invoke(period.nearCriticalThreshold.IsSome).Invoke(new Stack<GanttControlGeometry.ComputeTileGeometryArgs>())
                .Invoke(new MemoryStream(plusIcon)).Invoke(new MemoryStream(minusIcon)).Invoke(period).Invoke(sheet);
            // Runs after the sheet writer so the chart and legend go below the table it wrote. A
            // cancelled writer leaves the sheet empty, but this step still runs.
            createPeriodWorksheetPopulationFunc(dispatcher, token).Invoke(new MemoryStream(legend)).Invoke(period).Invoke(sheet);
        }

        /// <summary>
        /// Icons and legend are rendered once per export and turned into byte arrays, so every
        /// period sheet can wrap them in its own stream.
        /// </summary>
        static (byte[], byte[], byte[]) renderIcons(Dispatcher dispatcher, bool showNearCritical)
        {
            var (plus, minus) = dispatcher.Invoke(CreatePlusMinusIcons);
            return (plus.ToArray(), minus.ToArray(), renderPeriodTableLegendImage(dispatcher, showNearCritical, null).ToArray());
        }

        internal static FSharpValueOption<ExportError> exportConsolidated(Dispatcher dispatcher, CancellationToken token, FSharpFunc<int, Unit> reportProgressPercent, Types.DatabaseMetadata database, Guid datasetId, DelayCalculation.PartitionedDataset partitioned, bool showNearCritical, DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache, DpiScale dpiScale, ReportData reportData, int maxLongestPathFragments, string path)
        {
            // Consolidated mode builds one workbook: the overview sheet first, then one sheet per
            // period in order, then a single save.
            reportProgressPercent.Invoke(0);
            var (plusIcon, minusIcon, legend) = renderIcons(dispatcher, showNearCritical);
            var chart = render(dispatcher, s => RenderCurCumChart(reportData, s));
            using var workbook = new XLWorkbook();
            writeOverviewSheet(workbook.AddWorksheet("Overview"), reportData, validationMessages(partitioned, reportData), maxLongestPathFragments, new MemoryStream(chart));
            var periods = reportData.periods.rawArrayUnsafe;
            // The loop stops at the next period once cancellation is requested. The check after
            // the loop then returns without saving.
            for (var i = 0; i < periods.Length && !token.IsCancellationRequested; i++)
            {
                writePeriodWorksheet(dispatcher, partitioned, inputsOutputsCache, dpiScale, reportData, plusIcon, minusIcon, legend, token, periods[i], workbook.AddWorksheet(periodSheetName(periods[i])));
                // Integer division spreads 0 to 90 over the periods. With 4 periods the reports
                // are 22, 45, 67 and 90. With no periods the loop body, and so the division, never
                // runs.
                reportProgressPercent.Invoke((i + 1) * 90 / periods.Length);
            }
            if (token.IsCancellationRequested)
                return FSharpValueOption<ExportError>.ValueNone;
            var result = saveWorkbook(workbook, path);
            // The export is remembered only when the save returned no error.
            if (result.IsNone)
                rememberExport(database, datasetId, true, path);
            reportProgressPercent.Invoke(100);
            return result;
        }

        internal static FSharpValueOption<ExportError> exportToDirectory(Dispatcher dispatcher, CancellationToken token, FSharpFunc<int, Unit> reportProgressPercent, Types.DatabaseMetadata database, Guid datasetId, DelayCalculation.PartitionedDataset partitioned, bool showNearCritical, DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache, DpiScale dpiScale, ReportData reportData, int maxLongestPathFragments, string directory, Unit unitVar)
        {
            // Old workbooks are removed before anything is rendered; if that scan fails, the
            // export stops with its error and writes nothing.
            var scanError = clearPreviousExport(directory);
            if (scanError.IsSome)
                return scanError;
            var (plusIcon, minusIcon, legend) = renderIcons(dispatcher, showNearCritical);
            var periods = reportData.periods.rawArrayUnsafe;
            var percentCompleteByFuncIndex = new Dictionary<int, double>();
            // One share each for the overview and every period. With 0 periods the overview alone
            // carries the whole percentage (invNumFuncs = 1).
            var invNumFuncs = 1.0 / (periods.Length + 1);
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(token);
            var funcs = new FSharpFunc<Unit, FSharpValueOption<ExportError>>[periods.Length + 1];
            // Function 0 writes the overview file; function i + 1 writes period i's file. The
            // indices double as keys in the shared progress dictionary.
            funcs[0] = new ExportOverviewFunc(dispatcher, reportProgressPercent, partitioned, reportData, maxLongestPathFragments, percentCompleteByFuncIndex, invNumFuncs, linkedCts, Path.Combine(directory, OverviewFileName));
            for (var i = 0; i < periods.Length; i++)
                funcs[i + 1] = new ExportPeriodFunc(dispatcher, reportProgressPercent, partitioned, inputsOutputsCache, dpiScale, reportData, plusIcon, minusIcon, legend, percentCompleteByFuncIndex, invNumFuncs, linkedCts, periods[i], Path.Combine(directory, getPeriodFileName(periods[i])));
            // Parallel.Map runs all functions concurrently and returns only after every one has
            // finished. Their results are then reduced to one error by rank.
            var result = firstExportError(ArrayModule.Parallel.Map(InvokeExportFunc.Instance, funcs));
            // Cancelled functions also return ValueNone, so the token is checked as well before
            // recording the export as successful.
            if (result.IsNone && !token.IsCancellationRequested)
                rememberExport(database, datasetId, false, directory);
            return result;
        }

        /// <summary>Stores the dataset's last successful export: its mode and its path or directory.</summary>
        internal static void rememberExport(Types.DatabaseMetadata database, Guid datasetId, bool consolidated, string path)
        {
            // The mode flag is stored as "true"/"false". The path goes under the key of that mode
            // only, so the other mode's stored location is kept.
            Database.tryWriteDatasetSetting(database, datasetId, ReportDatasetLastSuccessfulExportWasConsolidated, consolidated ? "true" : "false");
            Database.tryWriteDatasetSetting(database, datasetId, consolidated ? ReportDatasetLastSuccessfulExportPath : ReportDatasetLastSuccessfulExportDirectory, path);
        }

        /// <summary>The error to show of several exports' results: the first by ExportErrorRank.</summary>
        internal static FSharpValueOption<ExportError> firstExportError(FSharpValueOption<ExportError>[] results)
        {
            // Choose keeps only the results that carry an error, and MinBy picks the one with the
            // lowest ExportErrorRank. With no errors the result is ValueNone.
            var errors = ArrayModule.Choose(ExportErrorToOption.Instance, results);
            return errors.Length == 0
                ? FSharpValueOption<ExportError>.ValueNone
                : FSharpValueOption<ExportError>.NewValueSome(ArrayModule.MinBy(ExportErrorRank.Instance, errors));
        }

        /// <summary>Deletes the workbooks a previous separated export left in the directory (the overview and the period files).</summary>
        internal static FSharpValueOption<ExportError> clearPreviousExport(string directory)
        {
            try
            {
                // Only *.xlsx files are considered. Of these, only the overview name and names
                // starting "Period " that contain "(Start DD = " are deleted; other workbooks in
                // the directory stay.
                foreach (var file in Directory.EnumerateFiles(directory, "*.xlsx"))
                {
                    var name = Path.GetFileName(file);
                    if (name == OverviewFileName || (name.StartsWith("Period ") && name.Contains("(Start DD = ")))
                        File.Delete(file);
                }
                return FSharpValueOption<ExportError>.ValueNone;
            }
            catch (Exception)
            {
                // Any failure, whether enumerating a missing directory or deleting one file, maps
                // to one error. Files deleted before the failure stay deleted.
                return FSharpValueOption<ExportError>.NewValueSome(ExportError.DirectoryOverwriteScanFailed);
            }
        }

        /// <summary>Saves a workbook, telling a locked file, a wrong extension and other failures apart.</summary>
        internal static FSharpValueOption<ExportError> saveWorkbook(XLWorkbook workbook, string path)
        {
            // The catch clauses are tried in order. An IOException counts as a lock only when the
            // file really is held. An ArgumentException counts as an extension error only when the
            // path does not end in .xlsx (compared case-insensitively). Other I/O-style exceptions
            // become SaveAsFailedUnknown, and anything else becomes Unknown.
            ExportError error;
            try
            {
                workbook.SaveAs(path);
                return FSharpValueOption<ExportError>.ValueNone;
            }
            catch (IOException) when (isLockedByOtherProcess(path))
            {
                error = ExportError.SaveAsFailedLockedByOtherProcess;
            }
            catch (ArgumentException) when (!string.Equals(Path.GetExtension(path), ".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                error = ExportError.SaveAsFailedDueToFileExtension;
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
            {
                error = ExportError.SaveAsFailedUnknown;
            }
            catch (Exception)
            {
                error = ExportError.Unknown;
            }
            return FSharpValueOption<ExportError>.NewValueSome(error);
        }

        static bool isLockedByOtherProcess(string path)
        {
            // A missing file cannot be locked. Otherwise an exclusive read-write open that fails
            // with IOException means another handle holds it. An exception of another type thrown
            // inside the catch filter makes that filter false, so the next clause is tried.
            if (!File.Exists(path))
                return false;
            try
            {
                using var stream = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        /// <summary>
        /// For example, period 7's sheet is named "Period 7".
        /// </summary>
        static string periodSheetName(PeriodData period) => "Period " + period.periodNumber.ToString();

        /// <summary>
        /// Covers numCols cells starting at col; for example, col 3 with numCols 2 styles cells 3
        /// and 4 and merges them. A single cell is styled but not merged.
        /// </summary>
        static void header(IXLWorksheet sheet, int row, int col, int numCols, string text)
        {
            var range = sheet.Range(row, col, row, col + numCols - 1);
            if (numCols > 1)
                range.Merge();
            range.FirstCell().Value = text;
            range.Style.Font.Bold = true;
            range.Style.Fill.BackgroundColor = headerBackground;
            range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
        }

        /// <summary>
        /// Values go into consecutive columns of one row, starting at col.
        /// </summary>
        static void writeRow(IXLWorksheet sheet, int row, int col, params XLCellValue[] values)
        {
            for (var i = 0; i < values.Length; i++)
                sheet.Cell(row, col + i).Value = values[i];
        }

        static void picture(IXLWorksheet sheet, Stream image, int row, int col)
        {
            // A missing or empty image is skipped silently.
            if (image == null || image.Length == 0)
                return;
            // Rewinding is needed because rendering leaves the stream at its end and the icon
            // streams are inserted many times.
            image.Position = 0;
            // The picture's top-left corner is anchored at the given cell.
            sheet.AddPicture(image).MoveTo(sheet.Cell(row, col));
        }

        /// <summary>
        /// The month abbreviation comes from the current culture.
        /// </summary>
        static string dateText(DateTime date) => date.ToString("MMM d, yyyy HH:mm");

        /// <summary>The lines of a period's validation errors.</summary>
        internal static string[] validationErrorLines(PeriodValidationErrors errors)
        {
            // The lines come out in a fixed order: progress, revision and net impact, then the XER
            // start and finish checks, then period alignment. A period without errors gives an
            // empty array.
            var lines = new List<string>();
            void impact(string what, FSharpValueOption<ImpactValidationError> e)
            {
                // Minutes become days at 1440 per day, shown with at most one decimal: 2160
                // minutes gives "1.5", and 1440 gives "1".
                if (e.IsSome)
                    lines.Add(what + " impact: the target finish moves from " + dateText(e.Value.date1) + " to " + dateText(e.Value.date2) + ", but the impacts add up to " + (e.Value.expectedTimeSpanMinutes / 1440.0).ToString("0.#") + " days.");
            }
            void xer(string when, FSharpValueOption<XerDateValidationError> e)
            {
                // Notes about RDA conversion and whole-hour alignment are appended to the same
                // line only when the error flags them.
                if (e.IsSome)
                    lines.Add("At period " + when + " the calculated finish is " + dateText(e.Value.actualDate) + ", the XER's " + dateText(e.Value.xerDate) + "."
                              + (e.Value.wasRdaConversion ? " Resource-dependent activities were converted." : "")
                              + (e.Value.wasActivityAlignment ? " Activities were aligned to whole hours." : ""));
            }
            impact("Progress", errors.progressNetImpactError);
            impact("Revision", errors.revisionNetImpactError);
            impact("Net", errors.overallNetImpactError);
            xer("start", errors.startDateXerError);
            xer("finish", errors.finishDateXerError);
            if (errors.finishDateAlignmentError.IsSome)
                lines.Add("The calculated finish at period end (" + dateText(errors.finishDateAlignmentError.Value.actualDate) + ") differs from the next period's start (" + dateText(errors.finishDateAlignmentError.Value.expectedDate) + ").");
            return lines.ToArray();
        }

        /// <summary>
        /// The overview sheet: the dataset's name, the import notes, the cumulative chart, then one row
        /// per period (dates, revisions, impacts, the driving path at its start, validation with the
        /// error text in a cell comment).
        /// </summary>
        internal static void writeOverviewSheet(IXLWorksheet sheet, ReportData reportData, string[] validationMessages, int maxLongestPathFragments, Stream chart)
        {
            // Row 1 holds the dataset name in bold 16 pt. Row 2 holds the import notes, only when
            // there are any. The chart is anchored at row 3, and the table starts at the header
            // rows given by the constants.
            var overview = reportData.overview;
            sheet.Cell(1, OverviewTableStartCol).Value = overview.datasetName;
            sheet.Cell(1, OverviewTableStartCol).Style.Font.Bold = true;
            sheet.Cell(1, OverviewTableStartCol).Style.Font.FontSize = 16;
            if (overview.HasImportNotifications)
                sheet.Cell(2, OverviewTableStartCol).Value =
                    overview.totalNumResourceDependentActivities + " resource-dependent activities in " + overview.totalNumSnapshotsWithResourceDependentActivities + " snapshots; "
                    + overview.totalNumUnalignedActivities + " activities not on whole hours in " + overview.totalNumSnapshotsWithUnalignedActivities + " snapshots.";
            picture(sheet, chart, 3, OverviewTableStartCol);

            var c = OverviewTableStartCol;
            // The four major headers span 3 + 2 + 2 + 2 = 9 columns, matching the nine minor
            // headers below them.
            header(sheet, OverviewMajorHeaderRow, c, 3, "Period");
            header(sheet, OverviewMajorHeaderRow, c + 3, 2, "Revisions");
            header(sheet, OverviewMajorHeaderRow, c + 5, 2, "Target finish impact (days)");
            header(sheet, OverviewMajorHeaderRow, c + 7, 2, "Driving path at period start");
            string[] minor = { "#", "Start", "Finish", "Count", "Impact (days)", "Current", "Cumulative", "Path", "Validation" };
            for (var i = 0; i < minor.Length; i++)
                header(sheet, OverviewMinorHeaderRow, c + i, 1, minor[i]);

            // The chart data, the period validation errors and validationMessages are all indexed
            // by the period's position i, so they must line up with the periods array.
            var chartData = overview.overallCurCumChartData;
            var periods = reportData.periods.rawArrayUnsafe;
            var sb = new System.Text.StringBuilder();
            for (var i = 0; i < periods.Length; i++)
            {
                var period = periods[i];
                var row = OverviewFirstContentRow + i;
                // The values fill the seven columns from # to Cumulative; start, finish and the
                // impacts are written as typed values and formatted after the loop.
                writeRow(sheet, row, c, period.periodNumber, period.periodStart, period.periodFinish, period.numScheduleRevisions, period.revisionImpactDays,
                         chartData.currentImpactDays[i], chartData.cumulativeImpactDays[i]);
                var start = period.summaryDrivingPaths.start;
                // Only the first maxLongestPathFragments fragments are rendered into the path
                // text. The shared StringBuilder is passed to the title builder for every row.
                var fragments = start.pathFragments.Take(maxLongestPathFragments).ToArray();
                sheet.Cell(row, c + 7).Value = appendValidateAggregatePathTitleToStringBuilder(sb, new List<(int, int)>(), new List<(int, int)>(), start.numPrimaryPathFragments, fragments)
                                               + (start.numOtherPaths > 0 ? " (+" + start.numOtherPaths + " other paths)" : "");
                var errorLines = validationErrorLines(overview.periodValidationErrors.rawArrayUnsafe[i]);
                var validation = sheet.Cell(row, c + 8);
                // The cell shows "OK" or "Check". For "Check", the comment lists the error lines,
                // a blank line, then that period's validation message.
                validation.Value = errorLines.Length == 0 ? "OK" : "Check";
                if (errorLines.Length > 0)
                {
                    validation.Style.Fill.BackgroundColor = errorBackgroundRed;
                    setCellComment(errorBackgroundRed, errorBorderRed, validation, errorLines.Append("").Append(validationMessages[i]).ToArray());
                }
            }
            // Start and finish columns get a date-time format; Count is left alone, and the impact
            // columns show one decimal.
            sheet.Range(OverviewFirstContentRow, c + 1, OverviewFirstContentRow + periods.Length, c + 2).Style.DateFormat.Format = "yyyy-mm-dd hh:mm";
            sheet.Range(OverviewFirstContentRow, c + 4, OverviewFirstContentRow + periods.Length, c + 6).Style.NumberFormat.Format = "0.0";
            sheet.Columns(c + 1, c + 2).Width = 17;
            sheet.Column(c + 7).Width = 80;
        }

        /// <summary>
        /// A period sheet: its title and timescale, the activity table (one row per activity), and
        /// the driving paths side by side to its right, an activity shared by neighbouring paths on
        /// one row, added ones marked with the plus icon and ones to be removed with the minus icon;
        /// past maxNumPaths the middle paths are trimmed and summed up in one column.
        /// </summary>
        internal static void writePeriodSheet(IXLWorksheet sheet, PeriodData period, int maxNumPaths, bool showNearCritical, Stream plusIcon, Stream minusIcon, Stream timescale, Stream[] tiles)
        {
            var c = PeriodTableStartCol;
            // The title joins the range fragments' text and names the target activity, or
            // "(project finish)" when there is none.
            sheet.Cell(1, c).Value = "Period " + period.periodNumber + ": " + string.Concat(period.rangeFragments.Select(f => f.text))
                                     + (period.targetActivityId.IsSome ? " (target " + period.targetActivityId.Value + ")" : " (project finish)");
            sheet.Cell(1, c).Style.Font.Bold = true;

            // There are seven fixed columns and an eighth when near-critical is shown. The
            // timeline column therefore moves one to the right in that case: with c = 1 it is
            // column 8, or 9.
            var columns = new List<string> { "ID", "Name", "At start", "At finish", "Available", "Empty", "Complete" };
            if (showNearCritical)
                columns.Add("Near-critical threshold");
            header(sheet, PeriodMajorHeaderRow, c, 2, "Activity");
            header(sheet, PeriodMajorHeaderRow, c + 2, 2, "Remaining duration (work days)");
            header(sheet, PeriodMajorHeaderRow, c + 4, 2, "Work days");
            for (var i = 0; i < columns.Count; i++)
                header(sheet, PeriodMinorHeaderRow, c + i, 1, columns[i]);
            var timelineCol = c + columns.Count;
            header(sheet, PeriodMajorHeaderRow, timelineCol, 1, "Timeline");
            // The timescale image sits in the minor header row, directly above the activity tiles.
            picture(sheet, timescale, PeriodMinorHeaderRow, timelineCol);
            sheet.Column(timelineCol).Width = 48;

            var acts = period.activitySummaries;
            for (var i = 0; i < acts.Length; i++)
            {
                var a = acts[i];
                var row = PeriodFirstContentRow + i;
                // Complete shows "yes" or stays empty. The threshold goes in the eighth column
                // only when the column exists and this activity has a value.
                writeRow(sheet, row, c, a.code, a.name, a.remDurationStartWorkDays, a.remDurationFinishWorkDays, a.totalAvailableWorkDays, a.emptyWorkDays, a.isComplete ? "yes" : "");
                if (showNearCritical && a.nearCriticalThreshold.IsSome)
                    sheet.Cell(row, c + 7).Value = a.nearCriticalThreshold.Value;
                // Tiles may be null, in which case no tile images are added. Otherwise tiles[i]
                // must exist for every activity row.
                if (tiles != null)
                    picture(sheet, tiles[i], row, timelineCol);
            }
            sheet.Range(PeriodFirstContentRow, c + 2, PeriodFirstContentRow + acts.Length, c + 5).Style.NumberFormat.Format = "0.0";
            sheet.Column(c + 1).Width = 40;

            // The driving-paths table starts PathsTableStartCol columns to the right of the
            // timeline column.
            writePathsTable(sheet, period, timelineCol + PathsTableStartCol, maxNumPaths, plusIcon, minusIcon);
        }

        static void writePathsTable(IXLWorksheet sheet, PeriodData period, int startCol, int maxNumPaths, Stream plusIcon, Stream minusIcon)
        {
            // With more paths than maxNumPaths, computeCrashedPathTrimExtents returns the paths to
            // show, the index where the summary column goes, and the summary. Otherwise all paths
            // are shown and nothing is trimmed.
            var (paths, trimmedAt, summary) = period.drivingPaths.Length > maxNumPaths
                ? computeCrashedPathTrimExtents(maxNumPaths, period, null)
                : (period.drivingPaths, FSharpValueOption<int>.ValueNone, FSharpValueOption<TrimmedPathsSummary<string, int, int, string, int>>.ValueNone);
            // ToDictionary throws on a duplicate key, so activity ids must be unique in the
            // summaries. Likewise, each path's lookup needs each activity at most once.
            var labels = period.activitySummaries.ToDictionary(a => a.id, a => "[" + a.code + "] " + a.name);
            var lookups = paths.Select(p => p.acts.Select((act, i) => (act.act, i)).ToDictionary(x => x.act, x => x.i)).ToArray();
            var yCoords = paths.Select(_ => new List<int>()).ToArray();
            // Rows are computed from each path's last activity. A path is skipped when its list
            // already has one row per activity.
            for (var p = 0; p < paths.Length; p++)
                if (yCoords[p].Count < paths[p].acts.Length)
                    computeStartYCoord(paths, lookups, yCoords, p, 0, paths[p].acts[^1].act);

            // The header spans the shown paths plus the summary column when one is inserted.
            // Math.Max keeps a one-cell header when there are no paths.
            header(sheet, PathsTableMajorHeaderRow, startCol, Math.Max(1, paths.Length + (trimmedAt.IsSome ? 1 : 0)), "Driving paths");
            var col = startCol;
            for (var p = 0; p < paths.Length; p++, col++)
            {
                // The summary column is inserted just before path trimmedAt, shifting that path
                // and the later ones one column right. For example, with trimmedAt 6, paths 0–5
                // fill startCol to startCol+5, the summary takes startCol+6, and path 6 lands at
                // startCol+7.
                if (trimmedAt.IsSome && p == trimmedAt.Value)
                {
                    var s = summary.Value;
                    sheet.Cell(PathsTableMajorHeaderRow + 1, col).Value = s.numTrimmedPaths + " paths not shown (" + s.firstTrimmedPathName + " to " + s.lastTrimmedPathName + ")";
                    col++;
                }
                var path = paths[p];
                sheet.Cell(PathsTableMajorHeaderRow + 1, col).Value = path.id + ": " + dateText(path.start) + " to " + dateText(path.finish);
                sheet.Cell(PathsTableMajorHeaderRow + 1, col).Style.Font.Bold = true;
                sheet.Column(col).Width = 36;
                for (var i = 0; i < path.acts.Length; i++)
                {
                    var act = path.acts[i];
                    // Activity rows start two below the major header, below the path's title row;
                    // an activity shared by paths gets the same y coordinate and so the same row.
                    var cell = sheet.Cell(PathsTableMajorHeaderRow + 2 + yCoords[p][i], col);
                    cell.Value = labels.TryGetValue(act.act, out var label) ? label : act.act.ToString();
                    // The icons are anchored at the activity's own cell.
                    if (act.wasAdded)
                        picture(sheet, plusIcon, cell.Address.RowNumber, col);
                    if (act.willBeRemoved)
                        picture(sheet, minusIcon, cell.Address.RowNumber, col);
                }
            }
        }

        static void addPeriodImages(IXLWorksheet sheet, PeriodData period, Stream impactChart, Stream legend)
        {
            // The chart goes two rows past the table's end, leaving those two rows empty. For
            // example, with the first content row 5 and 10 activities, the rows 5–14 are used and
            // the chart starts at row 17. The legend starts 12 rows lower, at row 29.
            var below = PeriodFirstContentRow + period.activitySummaries.Length + 2;
            picture(sheet, impactChart, below, PeriodTableStartCol);
            picture(sheet, legend, below + 12, PeriodTableStartCol);
        }
    }
}
