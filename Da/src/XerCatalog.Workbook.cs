/*
 * Writes the XER catalog workbook: a "Catalog" sheet with one row per project of every file
 * that was read, and a "Failed Files" sheet with each file that could not be read (or whose
 * project rows could not all be read) and why.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ClosedXML.Excel;
using Microsoft.FSharp.Core;
using Drarotro;

namespace Da
{
    public static partial class XerCatalog
    {
        public partial class ExportXerCatalogVM
        {
            /// <summary>
            /// fileNames holds each file's name; when hasSubfolderFiles (some file lies in a
            /// subfolder) a file is named by its path relative to baseDirectory instead.
            /// The chosen ids' columns follow the order of the selected ids.
            /// </summary>
            internal void exportWorkbook<TError>(CancellationToken token, bool hasSubfolderFiles, string[] fileNames, string baseDirectory,
                (string, FSharpResult<XerCatalogParser.FileCatalog, TError>)[] results, string exportPath)
            {
                // Snapshots the selected ids once, so the header and the date-format range below
                // agree on their number and order.
                var ids = selectedActivityIds.ToArray();
                using var workbook = new XLWorkbook();
                var catalog = workbook.Worksheets.Add("Catalog");
                var failed = workbook.Worksheets.Add("Failed Files");
                // Ten fixed columns come first, then one per selected id from column 11, then
                // External Projects last. The cells built per project must follow this same order.
                var headers = new[] { "File", "Project ID", "Project Name", "Data Date", "Planned Start", "Current Finish", "Must Finish By", "External", "# Activities", "Last Activities" }
                    .Concat(ids).Append("External Projects").ToArray();
                for (var c = 0; c < headers.Length; c++) catalog.Cell(1, c + 1).Value = headers[c];
                failed.Cell(1, 1).Value = "File";
                failed.Cell(1, 2).Value = "Error";

                // Both counters start on the header row and are advanced before each write.
                var row = 1;
                var failedRow = 1;
                for (var i = 0; i < results.Length; i++)
                {
                    // Checked once per file. Cancelling throws before anything is saved, so no
                    // file is written.
                    token.ThrowIfCancellationRequested();
                    var (file, result) = results[i];
                    // The relative path loses its extension. Example: sub/a.xer under
                    // baseDirectory becomes sub/a.
                    var name = hasSubfolderFiles ? Path.ChangeExtension(Path.GetRelativePath(baseDirectory, file), null) : fileNames[i];
                    // A file that failed to read gets one Failed Files row with the error text and
                    // no catalog rows.
                    if (result.IsError)
                    {
                        failedRow++;
                        failed.Cell(failedRow, 1).Value = name;
                        failed.Cell(failedRow, 2).Value = $"{result.ErrorValue}";
                        continue;
                    }
                    // A file with some unreadable project rows is listed in Failed Files, yet its
                    // readable projects still get catalog rows.
                    if (result.ResultValue.numFailedProjects > 0)
                    {
                        failedRow++;
                        failed.Cell(failedRow, 1).Value = name;
                        failed.Cell(failedRow, 2).Value = $"{result.ResultValue.numFailedProjects} project rows could not be read";
                    }
                    foreach (var project in result.ResultValue.projects)
                    {
                        row++;
                        // An absent project name becomes an empty string. When LastActivities is
                        // an error, the cell holds the logic-loop text instead of the activity
                        // list.
                        var cells = new XLCellValue[]
                        {
                            name, project.ProjectId, project.ProjectName.IsSome ? project.ProjectName.Item : "",
                            date(project.DataDate), date(project.PlannedStart), date(project.CurrentFinish), date(project.MustFinishBy),
                            project.IsExternalStub, project.NumActivities,
                            project.LastActivities.IsOk
                                ? string.Join(Environment.NewLine, project.LastActivities.ResultValue.Select(a => $"{a.actId}: {a.actName}"))
                                : "Logic loop: no last activity",
                        }
                        .Concat(project.SelectedActivityDates.Select(date))
                        .Append(string.Join(Environment.NewLine, project.Externals.Select(e => $"{e.projId} ({e.numExternalRelationships})")))
                        .ToArray();
                        // Columns are 1-based, so cells[0] goes to column 1.
                        for (var c = 0; c < cells.Length; c++) catalog.Cell(row, c + 1).Value = cells[c];
                    }
                }
                // Columns 4 to 7 are the four project dates in the header.
                catalog.Columns(4, 7).Style.DateFormat.Format = "yyyy-mm-dd hh:mm";
                // The selected-id columns span 11 to 10 + ids.Length, right after the ten fixed
                // columns.
                catalog.Columns(11, 10 + ids.Length).Style.DateFormat.Format = "yyyy-mm-dd hh:mm";
                catalog.Row(1).Style.Font.Bold = true;
                failed.Row(1).Style.Font.Bold = true;
                workbook.SaveAs(exportPath);
            }

            /// <summary>
            /// A missing date becomes an empty cell instead of a default date.
            /// </summary>
            private static XLCellValue date(ParsedDateTime value) => value.IsNone ? Blank.Value : value.dateTime;
        }
    }
}
