/*
 * Runs the schedule export and reports the outcome as a Result, turning thrown failures into
 * ExportScheduleError values while letting cancellation escape as an exception.
 */
namespace Drarotro;

using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.FSharp.Core;

public static partial class XerOutput
{
    public const int LineCheckMask = 2047;

    public static FSharpResult<Unit, ExportScheduleError> exportModifiedSchedule<T>(
        CancellationToken token,
        ProjectInfo project,
        int[] externalProjects,
        Dictionary<int, int> modifiedActs,
        DateTime baseDate,
        Scheduling.ScheduleInputs<T> currentSchedule,
        string exportPath
    )
    {
        try
        {
            exportModifiedScheduleInternal(
                token,
                project,
                externalProjects,
                modifiedActs,
                baseDate,
                currentSchedule,
                exportPath
            );
            // F# unit is represented as null at runtime, so this Ok carries no value.
            return FSharpResult<Unit, ExportScheduleError>.NewOk(null!);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            // The catch filter lets OperationCanceledException propagate. An
            // ExportScheduleErrorException gives back its own wrapped error, and any other
            // exception becomes Unknown holding that exception.
            return e switch
            {
                ExportScheduleErrorException exportError => FSharpResult<Unit, ExportScheduleError>.NewError(exportError.Data0),
                _ => FSharpResult<Unit, ExportScheduleError>.NewError(ExportScheduleError.NewUnknown(e)),
            };
        }
    }
}
