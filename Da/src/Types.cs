/*
 * Records shared across the program (namespace Types). Times are int minutes from the dataset's
 * base date.
 */
using System.Collections.Generic;
using Drarotro;
using Microsoft.FSharp.Core;

namespace Types
{
    /// <summary>A loaded snapshot as the dialogs list it: the project's short name, and the file and data date it was read from.</summary>
    public sealed record ProjectInfoSDA(string name, string description);

    /// <summary>
    /// A WBS node unified over the snapshots: its id, its short code, its full code (the short
    /// codes from the root down), the id of its name, its level (0 at a root), its parent and its
    /// children.
    /// </summary>
    public sealed record UnifiedWbsNode(int id, string shortCode, string fullCode, int nameId, int level, FSharpValueOption<UnifiedWbsNode> parent, List<UnifiedWbsNode> children);

    /// <summary>A relationship between unified activities.</summary>
    public readonly record struct UnifiedRel(int id, int predId, int succId, RelationshipType relType);

    /// <summary>One activity's block of relationships in an array of them: its first index and its length.</summary>
    public readonly record struct RelsHandle(int start, int count);

    /// <summary>
    /// A predecessor in another project, with that project's data date, the predecessor's dates,
    /// the calendar used for the lag and the date it drives its successor to.
    /// </summary>
    public sealed record ExternalRelationshipWithDrivingDate(
        int projectId,
        string projectName,
        FSharpValueOption<int> projectDataDate,
        string activityId,
        string activityName,
        FSharpValueOption<int> remainingStart,
        FSharpValueOption<int> remainingFinish,
        FSharpValueOption<int> actualStart,
        FSharpValueOption<int> actualFinish,
        RelationshipType relType,
        int lag,
        FSharpValueOption<int> calendarId,
        FSharpValueOption<int> drivingDate);
}
