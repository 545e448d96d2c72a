/*
 * Trims and lays out driving paths for a period report, runs the workbook export, and defines two
 * comparable date-validation error records. computeCrashedPathTrimExtents shortens an over-long
 * path list by cutting out its middle and re-flagging the two paths that become neighbours.
 * computeStartYCoord assigns rows to activities path by path. computeStartEndXExtents turns a
 * start and finish into a horizontal scale and offset. export chooses consolidated or separated
 * output, logs the outcome with its elapsed time, and then gives cancellation priority over any
 * result; exportSeparated first makes sure the target directory exists and then hands off to
 * exportToDirectory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ClosedXML.Excel;
using Framework;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Report
    {
        /// <summary>
        /// Keeps the first maxNumPaths / 2 paths and the tail after the cut, and summarises the
        /// removed middle. Example: 10 paths and maxNumPaths 6 give halfMaxNumPaths 3 and numToTrim
        /// 4, so indexes 0–2 and 7–9 are kept and 3–6 are summarised. The returned int is
        /// halfMaxNumPaths, the index in the new array just after the cut. A maxNumPaths below 2
        /// makes halfMaxNumPaths - 1 negative and the first index throws; period.drivingPaths
        /// itself is not modified.
        /// </summary>
        internal static (DrivingPathInfo[], FSharpValueOption<int>, FSharpValueOption<TrimmedPathsSummary<string, int, int, string, int>>) computeCrashedPathTrimExtents(int maxNumPaths, PeriodData period, Unit unitVar)
        {
            int halfMaxNumPaths = maxNumPaths / 2;
            int numToTrim = period.drivingPaths.Length - maxNumPaths;
            // These are indexes 2 and 7 in the example, which sit next to each other once the
            // middle is removed.
            DrivingPathInfo lastLeftDisplayedPath = period.drivingPaths[halfMaxNumPaths - 1];
            DrivingPathInfo firstRightDisplayedPath = period.drivingPaths[halfMaxNumPaths + numToTrim];

            // Filled by CollectUniqueTo1 from the right path's activity ids, checked against the
            // left path's ids; it supplies the right path's recomputed wasAdded flags below.
            var activitiesFirstRight = new HashSet<int>();
            CollectUniqueTo1(
                firstRightDisplayedPath.acts.Select(act => act.act),
                lastLeftDisplayedPath.acts.Select(act => act.act),
                activitiesFirstRight);

            // The same call with the two paths swapped; it supplies the left path's recomputed
            // flags.
            var activitiesLastLeft = new HashSet<int>();
            CollectUniqueTo1(
                lastLeftDisplayedPath.acts.Select(act => act.act),
                firstRightDisplayedPath.acts.Select(act => act.act),
                activitiesLastLeft);

            // The left path keeps each act's wasAdded and takes its third flag from
            // activitiesLastLeft in place of willBeRemoved, because its real successor in the full
            // list has been cut.
            DrivingPathActInfo[] leftActs = Array.ConvertAll(
                lastLeftDisplayedPath.acts,
                act => new DrivingPathActInfo(act.act, act.wasAdded, activitiesLastLeft.Contains(act.act)));
            // A new DrivingPathInfo that copies every other field, so the entry still held in
            // period.drivingPaths keeps its original flags.
            var trimmedLeftPath = new DrivingPathInfo(
                lastLeftDisplayedPath.id,
                lastLeftDisplayedPath.start,
                lastLeftDisplayedPath.finish,
                lastLeftDisplayedPath.startIdx,
                lastLeftDisplayedPath.finishIdx,
                lastLeftDisplayedPath.startInstant,
                lastLeftDisplayedPath.finishInstant,
                lastLeftDisplayedPath.useBeforeNames,
                leftActs,
                lastLeftDisplayedPath.orderDiffersFromPrevious);

            // Mirror of the left side: wasAdded is recomputed from activitiesFirstRight and
            // willBeRemoved is kept as it was.
            DrivingPathActInfo[] rightActs = Array.ConvertAll(
                firstRightDisplayedPath.acts,
                act => new DrivingPathActInfo(act.act, activitiesFirstRight.Contains(act.act), act.willBeRemoved));
            var trimmedRightPath = new DrivingPathInfo(
                firstRightDisplayedPath.id,
                firstRightDisplayedPath.start,
                firstRightDisplayedPath.finish,
                firstRightDisplayedPath.startIdx,
                firstRightDisplayedPath.finishIdx,
                firstRightDisplayedPath.startInstant,
                firstRightDisplayedPath.finishInstant,
                firstRightDisplayedPath.useBeforeNames,
                rightActs,
                firstRightDisplayedPath.orderDiffersFromPrevious);

            // Take plus Skip yields halfMaxNumPaths + (length - halfMaxNumPaths - numToTrim) =
            // maxNumPaths items; in the example that is indexes 0–2 followed by 7–9.
            DrivingPathInfo[] drivingPaths =
                period.drivingPaths.Take(halfMaxNumPaths)
                    .Concat(period.drivingPaths.Skip(halfMaxNumPaths + numToTrim))
                    .ToArray();
            // The two boundary slots, halfMaxNumPaths - 1 and halfMaxNumPaths, are replaced with
            // the re-flagged copies.
            drivingPaths[halfMaxNumPaths - 1] = trimmedLeftPath;
            drivingPaths[halfMaxNumPaths] = trimmedRightPath;

            // The first and last removed paths (indexes 3 and 6 in the example) bound the gap. The
            // summary takes the last one's id and finish instant, the count, and the first one's
            // id and start instant, in the order the TrimmedPathsSummary constructor expects.
            DrivingPathInfo firstTrimmedPath = period.drivingPaths[halfMaxNumPaths];
            DrivingPathInfo lastTrimmedPath = period.drivingPaths[halfMaxNumPaths + numToTrim - 1];
            var summary = new TrimmedPathsSummary<string, int, int, string, int>(
                lastTrimmedPath.id,
                lastTrimmedPath.finishInstant,
                numToTrim,
                firstTrimmedPath.id,
                firstTrimmedPath.startInstant);

            return (
                drivingPaths,
                FSharpValueOption<int>.NewValueSome(halfMaxNumPaths),
                FSharpValueOption<TrimmedPathsSummary<string, int, int, string, int>>.NewValueSome(summary));
        }

        /// <summary>
        /// Gives an activity a row in one path and returns it, appending rows to
        /// actYCoordinateLookups[pathIdx] in act order up to the act's index. The list's count is
        /// therefore how many acts of that path already have rows. When an act also appears in the
        /// next path, the call recurses there with the current row as the minimum, and the row
        /// chosen there is stored here too, so a shared activity lines up across neighbouring
        /// paths. actId must be a key of pathActIndexLookups[pathIdx], or the dictionary lookup
        /// throws.
        /// </summary>
        internal static int computeStartYCoord(DrivingPathInfo[] drivingPaths, Dictionary<int, int>[] pathActIndexLookups, List<int>[] actYCoordinateLookups, int pathIdx, int minYCoord, int actId)
        {
            DrivingPathActInfo[] pathActs = drivingPaths[pathIdx].acts;
            Dictionary<int, int> pathActIndexLookup = pathActIndexLookups[pathIdx];
            List<int> pathActIdYCoords = actYCoordinateLookups[pathIdx];

            int actIdx = pathActIndexLookup[actId];
            // Next free row: one past the last row given in this path, or 0 when none has been
            // given yet.
            int lastYCoord = pathActIdYCoords.Count == 0 ? 0 : pathActIdYCoords[pathActIdYCoords.Count - 1] + 1;
            int locYCoord = lastYCoord;

            // In the last path there is nothing further to align with, so pending acts get
            // consecutive rows and the target act gets at least minYCoord. Example: an empty list,
            // actIdx 2 and minYCoord 5 add rows 0 and 1, then 5, and return 5.
            if (pathIdx == pathActIndexLookups.Length - 1)
            {
                if (actIdx < pathActIdYCoords.Count)
                {
                    return minYCoord;
                }
                for (int i = pathActIdYCoords.Count; i < actIdx; i++)
                {
                    pathActIdYCoords.Add(locYCoord);
                    locYCoord = locYCoord + 1;
                }
                pathActIdYCoords.Add(locYCoord < minYCoord ? minYCoord : locYCoord);
                return pathActIdYCoords[actIdx];
            }

            int nextPathIdx = pathIdx + 1;
            Dictionary<int, int> nextPathActIndexLookup = pathActIndexLookups[nextPathIdx];
            // Acts before the target that have no row yet are placed first, so rows within a path
            // stay in act order.
            for (int pathActIdx = pathActIdYCoords.Count; pathActIdx < actIdx; pathActIdx++)
            {
                int pathActId = pathActs[pathActIdx].act;
                if (nextPathActIndexLookup.ContainsKey(pathActId))
                {
                    // For an act shared with the next path, that path chooses the row, no lower
                    // than locYCoord, and placement here continues one row below it.
                    int yCoord = computeStartYCoord(drivingPaths, pathActIndexLookups, actYCoordinateLookups, nextPathIdx, locYCoord, pathActId);
                    pathActIdYCoords.Add(yCoord);
                    locYCoord = yCoord + 1;
                }
                else
                {
                    pathActIdYCoords.Add(locYCoord);
                    locYCoord = locYCoord + 1;
                }
            }

            // minYCoord raises the target's row when the caller needs it level with a row already
            // used in the previous path.
            int startYCoord = locYCoord < minYCoord ? minYCoord : locYCoord;

            if (nextPathActIndexLookup.ContainsKey(actId))
            {
                // A shared target act takes the row the next path assigns, so both paths record
                // the same value.
                pathActIdYCoords.Add(computeStartYCoord(drivingPaths, pathActIndexLookups, actYCoordinateLookups, nextPathIdx, startYCoord, actId));
            }
            else
            {
                pathActIdYCoords.Add(startYCoord);
            }

            return pathActIdYCoords[actIdx];
        }

        /// <summary>
        /// Returns (scale, offset) such that x * scale + offset maps the adjusted start to
        /// startMarginXRS and the adjusted finish to 300 - finishMarginXRS. Example: start 10,
        /// finish 20 and margins 20 and 30 give offset (270·10 − 20·20) / (10 − 20) = −230 and
        /// scale (270 + 230) / 20 = 25; 10 then maps to 20 and 20 maps to 270.
        /// </summary>
        internal static (double, double) computeStartEndXExtents(double startXIS, double finishXIS, double startMarginXRS, double finishMarginXRS)
        {
            (double, double) extents;
            // Equal start and finish would give a zero range, so both ends are widened by 1. When
            // start is below 1, the fixed window (0, 2) is used instead, which keeps the start
            // from going negative.
            if (startXIS == finishXIS)
            {
                extents = startXIS < 1d ? (0d, 2d) : (startXIS - 1d, finishXIS + 1d);
            }
            else if (startXIS > finishXIS)
            {
                // A reversed range is replaced by the same fixed (0, 2) window.
                extents = (0d, 2d);
            }
            else
            {
                extents = (startXIS, finishXIS);
            }

            var (adjustedStartXIS, adjustedFinishXIS) = extents;
            // A finish below 1 is treated as 1, which keeps the scale's divisor from being zero.
            double clampedFinishXIS = Math.Max(1d, adjustedFinishXIS);
            // This is normally negative because start is below finish. The offset is the solution
            // of the two linear equations that pin the start and the finish to their target
            // positions.
            double rangeXIS = adjustedStartXIS - clampedFinishXIS;
            double finishXRS = 300 - finishMarginXRS;
            double offsetXRS = (finishXRS * adjustedStartXIS - startMarginXRS * clampedFinishXIS) / rangeXIS;
            return ((finishXRS - offsetXRS) / clampedFinishXIS, offsetXRS);
        }

        /// <summary>
        /// Captures the shared export context in a PeriodSheetWriter and returns it as a curried F#
        /// function; the int, bool, geometry stack, two streams, period and worksheet are supplied
        /// on each call.
        /// </summary>
        internal static FSharpFunc<int, FSharpFunc<bool, FSharpFunc<Stack<Da.Views.GanttControlGeometry.ComputeTileGeometryArgs>, FSharpFunc<Stream, FSharpFunc<Stream, FSharpFunc<PeriodData, FSharpFunc<IXLWorksheet, Unit>>>>>>> createPeriodSheetWriter(Dispatcher dispatcher, DelayCalculation.PartitionedDataset partitioned, DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache, DpiScale dpiScale, ReportData reportData, CancellationToken token)
        {
            return new PeriodSheetWriter(dispatcher, partitioned, inputsOutputsCache, dpiScale, reportData, token);
        }

        /// <summary>
        /// Runs PeriodTableLegendWriter through Dispatcher.Invoke, which executes it on the
        /// dispatcher's thread and blocks until it finishes, so the writer has run by the time the
        /// stream is returned. The caller owns the returned MemoryStream.
        /// </summary>
        internal static MemoryStream renderPeriodTableLegendImage(Dispatcher dispatcher, bool showNearCritical, Unit unitVar0)
        {
            var stream = new MemoryStream();
            dispatcher.Invoke<Unit>(new Func<Unit>(new PeriodTableLegendWriter(showNearCritical, stream).Invoke));
            return stream;
        }

        /// <summary>
        /// Wraps reportProgressPercent in a ReportFuncProgress bound to one index. Reporters built
        /// with the same dictionary all share percentCompleteByFuncIndex, along with the
        /// invNumFuncs factor.
        /// </summary>
        internal static FSharpFunc<int, Unit> createProgressReporter(FSharpFunc<int, Unit> reportProgressPercent, Dictionary<int, double> percentCompleteByFuncIndex, double invNumFuncs, int index)
        {
            return new ReportFuncProgress(reportProgressPercent, percentCompleteByFuncIndex, invNumFuncs, index);
        }

        /// <summary>
        /// Reports 0 percent, makes sure the output directory exists, and then writes through
        /// exportToDirectory with a null final argument. Any exception while checking or creating
        /// the directory is returned as CouldNotCreateDirectory, and in that case nothing is
        /// written.
        /// </summary>
        internal static FSharpValueOption<ExportError> exportSeparated(Dispatcher dispatcher, CancellationToken token, FSharpFunc<int, Unit> reportProgressPercent, Types.DatabaseMetadata database, Guid datasetId, DelayCalculation.PartitionedDataset partitioned, bool showNearCritical, DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache, DpiScale dpiScale, ReportData reportData, int maxLongestPathFragments, string directory)
        {
            reportProgressPercent.Invoke(0);

            FSharpValueOption<ExportError> directoryError;
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                directoryError = FSharpValueOption<ExportError>.ValueNone;
            }
            catch (Exception)
            {
                directoryError = FSharpValueOption<ExportError>.NewValueSome(ExportError.CouldNotCreateDirectory);
            }

            if (directoryError.IsSome)
            {
                return directoryError;
            }

            return exportToDirectory(dispatcher, token, reportProgressPercent, database, datasetId, partitioned, showNearCritical, inputsOutputsCache, dpiScale, reportData, maxLongestPathFragments, directory, null);
        }

        /// <summary>
        /// Runs the selected export and logs its outcome along with the elapsed milliseconds. A
        /// mode that is not Consolidated is cast to ExportMode.Separated, so any other case throws
        /// InvalidCastException.
        /// </summary>
        public static Types.Cancellable<FSharpValueOption<ExportError>> export(Dispatcher dispatcher, CancellationToken token, FSharpFunc<int, Unit> reportProgressPercent, Types.DatabaseMetadata database, Guid datasetId, DelayCalculation.PartitionedDataset partitioned, bool showNearCritical, DelayCalculation.ScheduleInputsOutputsCache inputsOutputsCache, DpiScale dpiScale, ReportData reportData, int maxLongestPathFragments, ExportMode mode)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            FSharpValueOption<ExportError> result =
                mode is ExportMode.Consolidated consolidated
                    ? exportConsolidated(dispatcher, token, reportProgressPercent, database, datasetId, partitioned, showNearCritical, inputsOutputsCache, dpiScale, reportData, maxLongestPathFragments, consolidated.path)
                    : exportSeparated(dispatcher, token, reportProgressPercent, database, datasetId, partitioned, showNearCritical, inputsOutputsCache, dpiScale, reportData, maxLongestPathFragments, ((ExportMode.Separated)mode).directory);

            if (result.IsSome)
            {
                string reason;
                // Maps each error case to a short reason string for the log; a case not listed
                // here logs "unknown".
                switch (result.Item.Tag)
                {
                    case ExportError.Tags.CouldNotCreateDirectory:
                        reason = "couldn't create output dir";
                        break;
                    case ExportError.Tags.DirectoryOverwriteScanFailed:
                        reason = "dir scan failed";
                        break;
                    case ExportError.Tags.SaveAsFailedLockedByOtherProcess:
                        reason = "process lock";
                        break;
                    case ExportError.Tags.SaveAsFailedUnknown:
                        reason = "unknown save as";
                        break;
                    case ExportError.Tags.SaveAsFailedDueToFileExtension:
                        reason = "save as failed due to file extension";
                        break;
                    default:
                        reason = "unknown";
                        break;
                }
                Log.Error("report export failed after {reportExportTimeMs} ms for reason: {reportExportFailureReason}", stopwatch.ElapsedMilliseconds, reason);
            }
            else
            {
                // On success, the log records the number of periods and activities, read from the
                // partitioned dataset.
                Log.Information("report exported with {numDatasetPeriods} periods with {numDatasetActivities} activities in {reportExportTimeMs} ms", partitioned.timeline.periodRoots.rawArrayUnsafe.Length, partitioned.dataset.schedule.data.network.activityCodes.rawArrayUnsafe.Length, stopwatch.ElapsedMilliseconds);
            }

            // Cancellation is checked after logging, so a cancelled run is still logged, but it
            // returns Canceled and drops any result or error.
            if (token.IsCancellationRequested)
            {
                return Types.Cancellable<FSharpValueOption<ExportError>>.Canceled;
            }
            return Types.Cancellable<FSharpValueOption<ExportError>>.NewComplete(result);
        }

        /// <summary>
        /// An immutable record of a date check: the actual date, the xer date and two flags.
        /// Ordering compares actualDate, then xerDate, then wasRdaConversion, then
        /// wasActivityAlignment; equality and hashing use the same four fields.
        /// </summary>
        [Serializable]
        public sealed class XerDateValidationError : IEquatable<XerDateValidationError>, IStructuralEquatable, IComparable<XerDateValidationError>, IComparable, IStructuralComparable
        {
            public DateTime actualDate { get; }
            public DateTime xerDate { get; }
            public bool wasRdaConversion { get; }
            public bool wasActivityAlignment { get; }

            public XerDateValidationError(DateTime actualDate, DateTime xerDate, bool wasRdaConversion, bool wasActivityAlignment)
            {
                this.actualDate = actualDate;
                this.xerDate = xerDate;
                this.wasRdaConversion = wasRdaConversion;
                this.wasActivityAlignment = wasActivityAlignment;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<XerDateValidationError, string>>(
                    new PrintfFormat<FSharpFunc<XerDateValidationError, string>, Unit, string, string, XerDateValidationError>("%+A")).Invoke(this);
            }

            /// <summary>
            /// A null argument returns 1, so null sorts before any instance.
            /// </summary>
            public int CompareTo(XerDateValidationError obj)
            {
                if (obj is null)
                {
                    return 1;
                }
                int result = DateTime.Compare(actualDate, obj.actualDate);
                if (result != 0)
                {
                    return result;
                }
                result = DateTime.Compare(xerDate, obj.xerDate);
                if (result != 0)
                {
                    return result;
                }
                // Subtracting the 0/1 values gives -1, 0 or 1, so false orders before true.
                result = (wasRdaConversion ? 1 : 0) - (obj.wasRdaConversion ? 1 : 0);
                if (result != 0)
                {
                    return result;
                }
                return (wasActivityAlignment ? 1 : 0) - (obj.wasActivityAlignment ? 1 : 0);
            }

            /// <summary>
            /// Casts and delegates to the typed overload: null returns 1, and an object of another
            /// type throws InvalidCastException.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((XerDateValidationError)obj);
            }

            /// <summary>
            /// The comparer argument is ignored; the fields are compared by the typed CompareTo.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                return CompareTo((XerDateValidationError)obj);
            }

            /// <summary>
            /// Mixes the fields in reverse order, wasActivityAlignment first and actualDate last,
            /// with a shift-and-add step; the comparer argument is not used.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + ((wasActivityAlignment ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((wasRdaConversion ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (xerDate.GetHashCode() + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (actualDate.GetHashCode() + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Ignores the comparer and falls back to the typed Equals, so null and any object of
            /// another type are unequal.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                return Equals(obj as XerDateValidationError);
            }

            public bool Equals(XerDateValidationError obj)
            {
                return obj is not null
                    && DateTime.Equals(actualDate, obj.actualDate)
                    && DateTime.Equals(xerDate, obj.xerDate)
                    && wasRdaConversion == obj.wasRdaConversion
                    && wasActivityAlignment == obj.wasActivityAlignment;
            }

            public override bool Equals(object obj)
            {
                return obj is XerDateValidationError other && Equals(other);
            }
        }

        [Serializable]
        public sealed partial class DateAligmentValidationError : IEquatable<DateAligmentValidationError>, IStructuralEquatable, IComparable<DateAligmentValidationError>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Pairs the actual date with the expected one. Ordering compares actualDate first and
            /// then expectedDate, and equality and hashing use the same two fields.
            /// </summary>
            public DateTime actualDate { get; }
            public DateTime expectedDate { get; }

            public DateAligmentValidationError(DateTime actualDate, DateTime expectedDate)
            {
                this.actualDate = actualDate;
                this.expectedDate = expectedDate;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DateAligmentValidationError, string>>(
                    new PrintfFormat<FSharpFunc<DateAligmentValidationError, string>, Unit, string, string, DateAligmentValidationError>("%+A")).Invoke(this);
            }

            /// <summary>
            /// A null argument returns 1, so null sorts first.
            /// </summary>
            public int CompareTo(DateAligmentValidationError obj)
            {
                if (obj is null)
                {
                    return 1;
                }
                int result = DateTime.Compare(actualDate, obj.actualDate);
                if (result != 0)
                {
                    return result;
                }
                return DateTime.Compare(expectedDate, obj.expectedDate);
            }

            public int CompareTo(object obj)
            {
                return CompareTo((DateAligmentValidationError)obj);
            }

            /// <summary>
            /// The comparer is ignored; a non-null object of another type throws
            /// InvalidCastException from the cast.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                return CompareTo((DateAligmentValidationError)obj);
            }

            /// <summary>
            /// Uses the same mixing step as XerDateValidationError, with expectedDate mixed first
            /// and actualDate last.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (expectedDate.GetHashCode() + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (actualDate.GetHashCode() + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Ignores the comparer; null and any object of another type are unequal.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                return Equals(obj as DateAligmentValidationError);
            }

            public bool Equals(DateAligmentValidationError obj)
            {
                return obj is not null
                    && DateTime.Equals(actualDate, obj.actualDate)
                    && DateTime.Equals(expectedDate, obj.expectedDate);
            }
        }
    }
}
