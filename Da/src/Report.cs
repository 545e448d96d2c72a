/*
 * Holds the report's settings keys, worksheet layout positions and helpers for paths, sets, dates
 * and xer checks. FollowPath walks from an activity to a sink by splitting a path index across
 * each successor's path count, and PathStrings turns that walk into code and name labels.
 * ValidateTargetDates and ValidateProjectDates compare simulated before and after finishes with
 * the dates in each snapshot. They return one optional error for each side.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Da;
using Da.Shared;
using UtilFs;
using UtilFs.Collections;
using Drarotro;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using ClosedXML.Excel;
using static ClosedXML.Excel.XLPredefinedFormat.DateTime;
using static System.ConsoleColor;

namespace Da
{
/// <summary>
///   Make reports!
/// </summary>
public static partial class Report
{
    /// <summary>
    /// These string keys name the mode, file path and folder of the last successful export.
    /// </summary>
    public const string ReportDatasetLastSuccessfulExportWasConsolidated = "report last export was consolidated";
    public const string ReportDatasetLastSuccessfulExportPath            = "report last export path";
    public const string ReportDatasetLastSuccessfulExportDirectory       = "report last export directory";

    /// <summary>
    /// Worksheet row and column numbers. The overview sheet's table starts at row 21, below the
    /// rows above it, while period sheets start at row 2.
    /// </summary>
    public const int OverviewMajorHeaderRow    = 21;
    public const int OverviewMinorHeaderRow    = 22;
    public const int OverviewFirstContentRow   = 24;
    public const int OverviewTableStartCol     = 2;

    public const int PeriodMajorHeaderRow      = 2;
    public const int PeriodMinorHeaderRow      = 3;
    public const int PeriodFirstContentRow     = 4;
    public const int PeriodTableStartCol       = 2;

    public const int PathsTableMajorHeaderRow  = 2;
    public const int PathsTableStartCol        = 2;

    /// <summary>The range shown where no period is loaded (the overview): one day.</summary>
    public static TimescaleRange noPeriodRange => TimescaleRange.day;

    /// <summary>
    /// numPaths[x] is used as the count of paths leaving x. Successors are tried in list order, and
    /// each one's count is subtracted until pathIdx falls within one. For example, successors B and
    /// C with counts 2 and 3 and pathIdx 3 skip B, leaving 1, and continue into C with index 1. The
    /// walk stops at an activity with no successors. It throws if pathIdx is not below the sum of
    /// the counts.
    /// </summary>
    internal static void FollowPath(Dictionary<int, List<int>> pathsSuccs, Dictionary<int, int> numPaths, int actId, int pathIdx, List<int> path)
    {
        while (true)
        {
            path.Add(actId);
            var succs = pathsSuccs[actId];
            if (succs.Count == 0)
                return;

            var remaining = pathIdx;
            var notFound  = true;
            var i         = 0;
            while (i < succs.Count && notFound)
            {
                var succPaths = numPaths[succs[i]];
                if (remaining < succPaths)
                    notFound = false;
                else
                {
                    remaining -= succPaths;
                    i++;
                }
            }
            if (notFound)
                throw new Exception("that pathIdx does not exist");

            // The loop moves to the chosen successor with the leftover index instead of recursing.
            actId   = succs[i];
            pathIdx = remaining;
        }
    }

    /// <summary>
    /// Clears and reuses both buffers, then labels each activity on the path with its code and its
    /// name, found through inputs.activityNames. The returned array is a new copy.
    /// </summary>
    internal static ActivityLabel<string, string>[] PathStrings(Types.UnifiedNetwork network, DelayCalculation.CachedScheduleInputsAndOutputs inputsAndOutputs, Dictionary<int, List<int>> pathsSuccs, Dictionary<int, int> numPaths, List<int> path, List<ActivityLabel<string, string>> pathStrings, int actId, int pathIdx)
    {
        path.Clear();
        FollowPath(pathsSuccs, numPaths, actId, pathIdx, path);
        pathStrings.Clear();
        foreach (var id in path)
        {
            var code    = network.activityCodes.rawArrayUnsafe[id];
            var nameIdx = inputsAndOutputs.inputs.activityNames.rawArrayUnsafe[id];
            pathStrings.Add(new ActivityLabel<string, string>(code, network.names.rawArrayUnsafe[nameIdx]));
        }
        return pathStrings.ToArray();
    }

    /// <summary>
    /// The set is not cleared. It keeps any earlier contents, gains ids1, and then loses every id
    /// in ids2.
    /// </summary>
    internal static void CollectUniqueTo1<T>(IEnumerable<T> ids1, IEnumerable<T> ids2, HashSet<T> uniqueTo1)
    {
        uniqueTo1.UnionWith(ids1);
        foreach (var id in ids2)
            uniqueTo1.Remove(id);
    }

    /// <summary>
    /// Returns a new array of path ids ordered by each id's rank in beforeOrdering.
    /// </summary>
    internal static int[] SortByOrdering(TypedIndexArray<int> beforeOrdering, int[] paths)
    {
        return ArrayModule.SortBy(FSharpFunc<int, int>.FromConverter(p => beforeOrdering.rawArrayUnsafe[p]), paths);
    }

    /// <summary>
    /// Each date is split so that the apostrophe and two-digit year get subtle emphasis while the
    /// month and day stay normal.
    /// </summary>
    internal static TextFragment[] DateRangeFragments(DateTime baseDate, int periodIdx, Customization.CustomizedDiff diff)
    {
        var from = baseDate.AddMinutes(diff.before.dataDate);
        var to   = baseDate.AddMinutes(diff.after.dataDate);
        return new[]
        {
            new TextFragment(from.ToString("MMM d "), TextFragmentEmphasis.Normal),
            new TextFragment(from.ToString("\\'yy"),  TextFragmentEmphasis.Subtle),
            new TextFragment(" to ",                  TextFragmentEmphasis.Normal),
            new TextFragment(to.ToString("MMM d "),   TextFragmentEmphasis.Normal),
            new TextFragment(to.ToString("\\'yy"),    TextFragmentEmphasis.Subtle),
        };
    }

    /// <summary>
    /// Reads targetActivityId.Item, so the caller must pass a value. An xer finish of int.MinValue
    /// means there is no date and raises no error. The two flags record whether that snapshot had
    /// warnings or errors.
    /// </summary>
    internal static (FSharpValueOption<XerDateValidationError>, FSharpValueOption<XerDateValidationError>) ValidateTargetDates(DateTime baseDate, FSharpValueOption<int> targetActivityId, Simulation.DiffSimulation sim)
    {
        var target = targetActivityId.Item;

        var beforeXer = sim.diff.before.activityFinishes.rawArrayUnsafe[target];
        var beforeError =
            beforeXer != int.MinValue && beforeXer != sim.beforeFinish
                ? FSharpValueOption<XerDateValidationError>.NewValueSome(new XerDateValidationError(baseDate.AddMinutes(sim.beforeFinish), baseDate.AddMinutes(beforeXer), sim.diff.before.warnings.Length > 0, sim.diff.before.errors.Length > 0))
                : FSharpValueOption<XerDateValidationError>.ValueNone;

        var afterXer = sim.diff.after.activityFinishes.rawArrayUnsafe[target];
        var afterError =
            afterXer != int.MinValue && afterXer != sim.afterFinish
                ? FSharpValueOption<XerDateValidationError>.NewValueSome(new XerDateValidationError(baseDate.AddMinutes(sim.afterFinish), baseDate.AddMinutes(afterXer), sim.diff.after.warnings.Length > 0, sim.diff.after.errors.Length > 0))
                : FSharpValueOption<XerDateValidationError>.ValueNone;

        return (beforeError, afterError);
    }

    /// <summary>
    /// A project finish missing from the snapshot raises no error on that side.
    /// </summary>
    internal static (FSharpValueOption<XerDateValidationError>, FSharpValueOption<XerDateValidationError>) ValidateProjectDates(DateTime baseDate, Simulation.DiffSimulation sim)
    {
        var beforeXer = sim.diff.before.projectFinish;
        var beforeError =
            beforeXer.IsSome && beforeXer.Item != sim.beforeFinish
                ? FSharpValueOption<XerDateValidationError>.NewValueSome(new XerDateValidationError(baseDate.AddMinutes(sim.beforeFinish), baseDate.AddMinutes(beforeXer.Item), sim.diff.before.warnings.Length > 0, sim.diff.before.errors.Length > 0))
                : FSharpValueOption<XerDateValidationError>.ValueNone;

        var afterXer = sim.diff.after.projectFinish;
        var afterError =
            afterXer.IsSome && afterXer.Item != sim.afterFinish
                ? FSharpValueOption<XerDateValidationError>.NewValueSome(new XerDateValidationError(baseDate.AddMinutes(sim.afterFinish), baseDate.AddMinutes(afterXer.Item), sim.diff.after.warnings.Length > 0, sim.diff.after.errors.Length > 0))
                : FSharpValueOption<XerDateValidationError>.ValueNone;

        return (beforeError, afterError);
    }
}
}
