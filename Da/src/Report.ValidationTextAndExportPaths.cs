/*
 * Checks each period's simulated target-finish dates against xer dates, the impact statistics and
 * the next period's start, and turns the flags into message text. All dates are minute offsets
 * added to baseDate. The file also builds export file and folder paths from a cleaned-up dataset
 * name. goToSection switches the loaded section: it saves the outgoing section's timeline zoom and
 * restores or resets the incoming one. Path-title text with highlight spans and styled cell
 * comments are made here for the export.
 */
using System;
using System.Collections.Generic;
using ClosedXML.Excel;
using Da.Shared;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Da;

public static partial class Report {
    /// <summary>
    /// targetActivityId chooses between checking one activity's finish and checking the project
    /// finish. Each result is ValueNone when its check passes.
    /// </summary>
    internal static Report.PeriodValidationErrors validateImpactPeriodDates(DelayCalculation.PartitionedDataset partitioned, System.DateTime baseDate, Microsoft.FSharp.Core.FSharpValueOption<int> targetActivityId, int periodIdx, Simulation.DiffSimulation sim) {
        var xerErrors = targetActivityId.IsSome ? ValidateTargetDates(baseDate, targetActivityId, sim) : ValidateProjectDates(baseDate, sim);
        var xerStartError = xerErrors.Item1; var xerFinishError = xerErrors.Item2;
        // Alignment is checked only when a later period exists, so the last period is skipped.
        // Otherwise this period's finishAtEnd must equal the next period's finishAtStart. For
        // example, 1000 against 1020 records both dates.
        var dateAlignmentError = periodIdx != partitioned.simulation.periodSimulations.rawArrayUnsafe.Length - 1 && sim.finishAtEnd != partitioned.simulation.periodSimulations.rawArrayUnsafe[periodIdx + 1].finishAtStart ? FSharpValueOption<DateAligmentValidationError>.NewValueSome(new Report.DateAligmentValidationError(baseDate.AddMinutes(sim.finishAtEnd), baseDate.AddMinutes(partitioned.simulation.periodSimulations.rawArrayUnsafe[periodIdx + 1].finishAtStart))) : FSharpValueOption<DateAligmentValidationError>.ValueNone;
        var periodNodeType = partitioned.timeline.periodRoots.rawArrayUnsafe[sim.diff.periodIndex].ty;
        // Only TimelinePeriod roots carry targetFinishStats, and any other node type throws. The
        // root is found by sim.diff.periodIndex.
        var targetFinishStats = periodNodeType is TimelineNodeType.TimelinePeriod timelinePeriod ? timelinePeriod.item.targetFinishStats : throw new System.Exception("impossible");
        // The move from finishAtStart to finishAtMid must equal startDelay minus startRecovery.
        // For example, start 0 and mid 2880 with delay 3000 and recovery 120 gives 2880 on both
        // sides, so there is no error.
        var startImpactMismatch = sim.finishAtMid - sim.finishAtStart != targetFinishStats.startDelay - targetFinishStats.startRecovery ? FSharpValueOption<ImpactValidationError>.NewValueSome(new Report.ImpactValidationError(baseDate.AddMinutes(sim.finishAtStart), baseDate.AddMinutes(sim.finishAtMid), targetFinishStats.startDelay - targetFinishStats.startRecovery)) : FSharpValueOption<ImpactValidationError>.ValueNone;
        // The move from finishAtMid to finishAtEnd must equal finishDelay minus finishRecovery.
        var endImpactMismatch = sim.finishAtEnd - sim.finishAtMid != targetFinishStats.finishDelay - targetFinishStats.finishRecovery ? FSharpValueOption<ImpactValidationError>.NewValueSome(new Report.ImpactValidationError(baseDate.AddMinutes(sim.finishAtMid), baseDate.AddMinutes(sim.finishAtEnd), targetFinishStats.finishDelay - targetFinishStats.finishRecovery)) : FSharpValueOption<ImpactValidationError>.ValueNone;
        // The net check runs on its own, so it can report a mismatch alongside or apart from the
        // two partial checks.
        var netImpactMismatch = sim.finishAtEnd - sim.finishAtStart != targetFinishStats.netImpact ? FSharpValueOption<ImpactValidationError>.NewValueSome(new Report.ImpactValidationError(baseDate.AddMinutes(sim.finishAtStart), baseDate.AddMinutes(sim.finishAtEnd), targetFinishStats.netImpact)) : FSharpValueOption<ImpactValidationError>.ValueNone;
        return new Report.PeriodValidationErrors(startImpactMismatch, endImpactMismatch, netImpactMismatch, xerStartError, xerFinishError, dateAlignmentError);
    }

    /// <summary>
    /// Builds the message from flags the caller has already worked out. cumStart and cumFinish are
    /// minute offsets. xerCumStart or xerCumFinish is read with .Value when its date check failed,
    /// so it must be ValueSome then.
    /// </summary>
    internal static string getValidationString(DelayCalculation.PartitionedDataset partitioned, System.DateTime baseDate, Microsoft.FSharp.Core.FSharpValueOption<string> targetActivityIdString, int periodIdx, Simulation.DiffSimulation sim, TargetFinishStats targetFinishStats, int cumStart, int cumFinish, Microsoft.FSharp.Core.FSharpValueOption<int> xerCumStart, Microsoft.FSharp.Core.FSharpValueOption<int> xerCumFinish, bool startMatchesPrevFinish, bool startDatesMatch, bool finishDatesMatch, bool netAgreesWithDates, Microsoft.FSharp.Core.Unit unitVar) {
        var message = new System.Text.StringBuilder();
        // This reads the previous period, so periodIdx must be at least 1 whenever
        // startMatchesPrevFinish is false.
        if (!startMatchesPrevFinish) { message.AppendLine("The calculated target finish date at the end of the previous period (" + baseDate.AddMinutes(partitioned.simulation.periodSimulations.rawArrayUnsafe[periodIdx - 1].finishAtEnd).ToString() + ") does not match the calculated target finish date at the start of the current period (" + baseDate.AddMinutes(cumStart).ToString() + ").").AppendLine(); }
        if (!startDatesMatch) {
            // A start mismatch points to the before snapshot's file, and a finish mismatch below
            // points to the after snapshot's file.
            if (targetActivityIdString.IsSome) { message.Append("Calculated target finish date at period start is " + baseDate.AddMinutes(cumStart).ToString() + ", which does not match xer date for activity '" + targetActivityIdString.Item + "' of " + baseDate.AddMinutes(xerCumStart.Value).ToString() + ". ").AppendLine("Please verify that the .xer file (" + sim.diff.before.source.filePath + ") has up-to-date dates (i.e. the schedule was recalculated before exporting).").AppendLine(); }
            else { message.Append("Calculated project finish date at period start is " + baseDate.AddMinutes(cumStart).ToString() + ", which does not match xer date of " + baseDate.AddMinutes(xerCumStart.Value).ToString() + ". ").AppendLine("Please verify that the .xer file (" + sim.diff.before.source.filePath + ") has up-to-date dates (i.e. the schedule was recalculated before exporting).").AppendLine(); }
        }
        if (!finishDatesMatch) {
            if (targetActivityIdString.IsSome) { message.Append("Calculated target finish date at period finish is " + baseDate.AddMinutes(cumFinish).ToString() + ", which does not match xer date for activity '" + targetActivityIdString.Item + "' of " + baseDate.AddMinutes(xerCumFinish.Value).ToString() + ". ").AppendLine("Please verify that the .xer file (" + sim.diff.after.source.filePath + ") has up-to-date dates (i.e. the schedule was recalculated before exporting).").AppendLine(); }
            else { message.Append("Calculated project finish date at period finish is " + baseDate.AddMinutes(cumFinish).ToString() + ", which does not match xer date of " + baseDate.AddMinutes(xerCumFinish.Value).ToString() + ". ").AppendLine("Please verify that the .xer file (" + sim.diff.after.source.filePath + ") has up-to-date dates (i.e. the schedule was recalculated before exporting).").AppendLine(); }
        }
        // The net-impact text appears only when both xer date checks passed. Minutes are shown as
        // days with at most one decimal: 2160 becomes "1.5" and 2880 becomes "2".
        if (startDatesMatch && finishDatesMatch && !netAgreesWithDates) { message.AppendLine("The calculated net impact to the target finish date (" + (targetFinishStats.netImpact / 1440.0).ToString("0.#") + " days) does not match the actual delta of that date from period start to period finish (" + ((cumFinish - cumStart) / 1440.0).ToString("0.#") + " days).").AppendLine(); }
        // The closing line is worded by whether both date checks passed.
        if (startDatesMatch && finishDatesMatch) { message.Append("Please contact Belrovel."); }
        else { message.Append("Please contact Belrovel if the source of the problem is not apparent."); }
        return message.ToString();
    }

    /// <summary>
    /// The chain goes from the activity's calendar id to its unified calendar, then to the version
    /// used in the diff's before snapshot, then to that version's processed calendar. Any index out
    /// of range throws.
    /// </summary>
    internal static Drarotro.Scheduling.Calendars.ProcessedCalendar getPeriodCalendar(UtilFs.Collections.TypedIndexArray<Types.UnifiedCalendar> unifiedCalendars, UtilFs.Collections.TypedIndexArray<Types.UnifiedCalendarVersion> calendarVersions, UtilFs.Collections.TypedIndexArray<Drarotro.Scheduling.Calendars.ProcessedCalendar> processedCalendars, Customization.CustomizedDiff diff, UtilFs.Collections.TypedIndexArray<int> activityCalendarIds, int actId) => processedCalendars.rawArrayUnsafe[calendarVersions.rawArrayUnsafe[unifiedCalendars.rawArrayUnsafe[activityCalendarIds.rawArrayUnsafe[actId]].versionIdsBySnapshot.rawArrayUnsafe[diff.before.snapshotIndex]].processedCalendarId];

    /// <summary>
    /// Each character other than a letter, digit, space, '_', '-', '#' or '.' becomes '-'. For
    /// example, "Q1/Q2: Plan" gives "Q1-Q2- Plan.xlsx".
    /// </summary>
    internal static string getExportFilePath(string datasetName, DelayCalculation.PartitionedDataset partitioned, Microsoft.FSharp.Core.Unit unitVar) {
        var chars = datasetName.ToCharArray();
        for (var i = 0; i < chars.Length; i = i + 1) {
            var ch = chars[i];
            if (!char.IsLetterOrDigit(ch) && ch != ' ' && ch != '_' && ch != '-' && ch != '#' && ch != '.') { chars[i] = '-'; }
        }
        var safeName = new string(chars);
        string folder;
        // The export goes next to the first snapshot's source file. If that lookup throws, the
        // Desktop folder is used.
        try { folder = System.IO.Path.GetDirectoryName(partitioned.dataset.snapshots.rawArrayUnsafe[0].source.filePath); }
        catch (System.Exception) { folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop); }
        // An empty dataset name gives "export.xlsx".
        return System.IO.Path.Combine(folder, safeName.Length == 0 ? "export.xlsx" : safeName + ".xlsx");
    }

    /// <summary>
    /// This uses the same cleaning and folder choice as getExportFilePath, but returns a folder
    /// named "export_" plus the name, or "export" when the name is empty.
    /// </summary>
    internal static string getExportFolderPath(string datasetName, DelayCalculation.PartitionedDataset partitioned, Microsoft.FSharp.Core.Unit unitVar) {
        var chars = datasetName.ToCharArray();
        for (var i = 0; i < chars.Length; i = i + 1) {
            var ch = chars[i];
            if (!char.IsLetterOrDigit(ch) && ch != ' ' && ch != '_' && ch != '-' && ch != '#' && ch != '.') { chars[i] = '-'; }
        }
        var safeName = new string(chars);
        string folder;
        try { folder = System.IO.Path.GetDirectoryName(partitioned.dataset.snapshots.rawArrayUnsafe[0].source.filePath); }
        catch (System.Exception) { folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop); }
        return System.IO.Path.Combine(folder, safeName.Length == 0 ? "export" : "export_" + safeName);
    }

    /// <summary>
    /// sectionId 0 is the overview and n ≥ 1 is periods[n-1]. Asking for the section already loaded
    /// returns the report unchanged.
    /// </summary>
    public static global::Da.Report.ReportData goToSection(global::Controls.SuperListBoxController controller, global::Da.Report.ReportData report, int sectionId) {
      if (sectionId != report.loadedSection) {
        var resetTransform = new global::Da.Shared.ActivityTimelineTransform(0.0, 1.0, 0.0, 1.0);
        // The outgoing section's zoom is saved under its ordinal. If the transform equals the
        // reset transform, the entry is removed instead, so that section later opens with the
        // defaults.
        var newTransforms = (report.vm.currentTransform.Equals(resetTransform, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) ? ((global::Microsoft.FSharp.Collections.MapModule.Remove<int, global::System.ValueTuple<global::Da.Shared.ActivityTimelineTransform, global::Da.Shared.TimescaleRange>>(report.loadedSection, report.storedTimelineAdjustments))) : ((global::Microsoft.FSharp.Collections.MapModule.Add<int, global::System.ValueTuple<global::Da.Shared.ActivityTimelineTransform, global::Da.Shared.TimescaleRange>>(report.loadedSection, new global::System.ValueTuple<global::Da.Shared.ActivityTimelineTransform, global::Da.Shared.TimescaleRange>(report.vm.currentTransform, report.vm.currentRange), report.storedTimelineAdjustments)));
        if (sectionId == 0) {
          // The overview has no period bounds, so both are set to DateTime.MinValue.
          report.vm.PeriodStart = global::System.DateTime.MinValue;
          report.vm.PeriodFinish = global::System.DateTime.MinValue;
        }
        else {
          var period = report.periods.rawArrayUnsafe[sectionId - 1];
          report.vm.PeriodStart = period.periodStart;
          report.vm.PeriodFinish = period.periodFinish;
        }
        {
          // The lookup uses the old map. Since sectionId differs from loadedSection here, the
          // entry just saved or removed does not affect it.
          var storedAdjustment = global::UtilFs.General.Map.tryGetv<int, global::System.ValueTuple<global::Da.Shared.ActivityTimelineTransform, global::Da.Shared.TimescaleRange>>(sectionId, report.storedTimelineAdjustments);
          if (storedAdjustment.IsSome) {
            var newTransform = storedAdjustment.Item.Item1;
            var newRange = storedAdjustment.Item.Item2;
            report.vm.CurrentTransform = newTransform;
            report.vm.CurrentRange = newRange;
          }
          else {
            // With nothing stored, the section gets the reset transform and a range spanning its
            // period, or noPeriodRange for the overview.
            var newRange = (sectionId == 0) ? noPeriodRange : new global::Da.Shared.TimescaleRange(report.periods.rawArrayUnsafe[sectionId - 1].periodStart, report.periods.rawArrayUnsafe[sectionId - 1].periodFinish);
            report.vm.CurrentTransform = new global::Da.Shared.ActivityTimelineTransform(0.0, 1.0, 0.0, 1.0);
            report.vm.CurrentRange = newRange;
          }
        }
        // The old section's list row gets template 0 and the new one template 1.
        controller.UpdateTemplateId(report.loadedSection, 0);
        controller.UpdateTemplateId(sectionId, 1);
        // The vm was changed in place above. The returned copy records the new section and the
        // updated zoom map.
        return report with { loadedSection = sectionId, storedTimelineAdjustments = newTransforms };
      }
      else {
        return report;
      }
    }

    /// <summary>
    /// Returns the filename corresponding to the specified period.
    /// </summary>
    public static string getPeriodFileName(Da.Report.PeriodData period) { return "Period " + period.periodNumber.ToString() + " (Start DD = " + period.periodStart.ToString("MMM-dd-yy") + ").xlsx"; }

    /// <summary>
    /// Clears and refills the builder and both span lists, so they can be reused across calls.
    /// Spans are (start, length) pairs. A "Path i of N: " prefix and its span are added only when
    /// totalNumFragments &gt; 1. Each "[id]" gets a span of id length + 2. For example, labels A1
    /// Dig and B2 Pour give "[A1] Dig ▸ [B2] Pour" with id spans (0,4) and (11,4). Fragments are
    /// split by a blank line.
    /// </summary>
    internal static string appendValidateAggregatePathTitleToStringBuilder(System.Text.StringBuilder sb, System.Collections.Generic.List<(int, int)> fragmentStringPathNumSpans, System.Collections.Generic.List<(int, int)> fragmentStringActIdSpans, int totalNumFragments, ActivityLabel<string, string>[][] fragments) {
        sb.Clear(); fragmentStringPathNumSpans.Clear(); fragmentStringActIdSpans.Clear();
        for (var i = 0; i < fragments.Length; i = i + 1) {
            if (i > 0) { sb.AppendLine().AppendLine(); }
            if (totalNumFragments > 1) {
                var prevLength = sb.Length;
                sb.Append("Path ").Append(i + 1).Append(" of ").Append(totalNumFragments).Append(": ");
                fragmentStringPathNumSpans.Add(new System.ValueTuple<int, int>(prevLength, sb.Length - prevLength));
            }
            var fragment = fragments[i];
            for (var j = 0; j < fragment.Length; j = j + 1) {
                var label = fragment[j];
                fragmentStringActIdSpans.Add(new System.ValueTuple<int, int>(sb.Length, label.actId.Length + 2));
                sb = sb.Append('[');
                sb = sb.Append(label.actId);
                sb = sb.Append(']').Append(' ').Append(label.actName).Append(" ▸ ");
            }
            // This drops the trailing " ▸ ", which is three characters, and only for a fragment
            // that has labels.
            if (fragment.Length > 0) { sb = sb.Remove(sb.Length - 3, 3); }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Helper method to assign a comment to a cell
    /// </summary>
    internal static void setCellComment(ClosedXML.Excel.XLColor errorBackgroundRed, ClosedXML.Excel.XLColor errorBorderRed, ClosedXML.Excel.IXLCell cell, string[] lines) {
        // An empty entry in lines adds only a line break, which leaves a blank line in the
        // comment.
        var comment = cell.CreateComment();
        for (var i = 0; i < lines.Length; i = i + 1) {
            if (i > 0) { comment.AddNewLine(); }
            if (!string.Equals(lines[i], "")) { comment.AddText(lines[i]); }
        }
        comment.Style.Size.SetAutomaticSize();
        comment.Style.ColorsAndLines.FillColor = errorBackgroundRed;
        comment.Style.ColorsAndLines.LineColor = errorBorderRed;
    }

    /// <summary>A function to populate worksheets with information about a period.</summary>
    internal static Microsoft.FSharp.Core.FSharpFunc<System.IO.Stream, Microsoft.FSharp.Core.FSharpFunc<Da.Report.PeriodData, Microsoft.FSharp.Core.FSharpFunc<ClosedXML.Excel.IXLWorksheet, Microsoft.FSharp.Core.Unit>>> createPeriodWorksheetPopulationFunc(System.Windows.Threading.Dispatcher dispatcher, System.Threading.CancellationToken token) => new Report.PeriodWorksheetPopulator(dispatcher);
}
