/*
 * Names the Gantt settings as string constants and turns a schedule's relationships into the
 * incoming and outgoing link lists of one row's geometry. Each RelationshipInputs packs an id, a
 * relationship type and an exists flag into one int, which the small decoders unpack.
 * updateRowLinks walks an activity's predecessor and successor relationships and calls
 * makeLinkData for each one. makeLinkData picks a LinkStyle, through drivingLinkStyle only when
 * the relationship's driving date is active, and the dates to draw. Per-relationship arrays are
 * indexed by the decoded id and per-activity arrays by activity id, so both must be valid indexes.
 */
using System;
using Drarotro;
using Drarotro.Scheduling;
using UtilFs.Collections;
using Da.Shared;
using DrarotroHelpers = Drarotro.Helpers;

namespace Da
{
    public static partial class Gantt
    {
        /// <summary>
        /// Setting names as plain strings; any code that reads or writes a setting must use the
        /// same constant text.
        /// </summary>
        public const string GanttShowDelayAnnotationsSetting = "gantt show delay annotations";
        public const string GanttShowExceptionLinesSetting = "gantt show exception lines";
        public const string GanttSortFieldSetting = "gantt sort field";
        public const string GanttSortFieldIsAscendingSetting = "gantt sort field is ascending";
        public const string GanttIsGroupedByWbsSetting = "gantt is grouped by wbs";
        public const string GanttIsFilteringEnabledSetting = "gantt filtering enabled";
        public const string GanttMustMatchAllFiltersSetting = "gantt filtering must match all";
        public const string GanttBuiltInFilterDrivingPathSetting = "gantt built-in filter: driving path";
        public const string GanttBuiltInFilterDrivingPathPeriodSetting = "gantt built-in filter: any driving path in period";
        public const string GanttBuiltInFilterDrivingPathAllPeriodsSetting = "gantt built-in filter: any driving path in all periods";
        public const string GanttBuiltInFilterCriticalSetting = "gantt built-in filter: critical";
        public const string GanttBuiltInFilterNearCriticalSetting = "gantt built-in filter: near-critical";
        public const string GanttBuiltInFilterNonCriticalSetting = "gantt built-in filter: non-critical";
        public const string GanttBuiltInFilterUnstartedSetting = "gantt built-in filter: unstarted";
        public const string GanttBuiltInFilterInProgressSetting = "gantt built-in filter: in-progress";
        public const string GanttBuiltInFilterCompleteSetting = "gantt built-in filter: complete";
        public const string GanttCollapsedWbsIdsSetting = "gantt collapsed wbs ids";
        public const string GanttLastSuccessfulExportDirectory = "gantt last export directory";
        public const string GanttLastExportContainedPeriodStart = "gantt export period start";
        public const string GanttLastExportContainedHalfStep = "gantt export halfstep";

        /// <summary>
        /// Returns the sortFields array itself, so a caller that overwrites an element changes the
        /// order seen by every other caller.
        /// </summary>
        public static ActivitySortField[] orderedSortFields => sortFields;

        /// <summary>
        /// The low 25 bits hold the relationship id, so ids range from 0 to 33,554,431.
        /// </summary>
        static int relationshipId(RelationshipInputs rel) =>
            rel.exists_ignored_hasLag_unused_isFinal_relType_id & 0x1FFFFFF;

        /// <summary>
        /// Shift binds tighter than &amp;, so this reads bits 25 and 26; the &amp; 3 also drops the
        /// sign-extended bits when the top bit is set. Example: 0x82000005 decodes to id 5, type
        /// value 1 and exists true.
        /// </summary>
        static RelationshipType relationshipType(RelationshipInputs rel) =>
            (RelationshipType)(rel.exists_ignored_hasLag_unused_isFinal_relType_id >> 25 & 3);

        /// <summary>
        /// Tests the top (sign) bit alone, so the result is true exactly when the packed int is
        /// negative.
        /// </summary>
        static bool relationshipExists(RelationshipInputs rel) =>
            (rel.exists_ignored_hasLag_unused_isFinal_relType_id & int.MinValue) != 0;

        /// <summary>
        /// A relationship that is not driving is NonDriving. A driving one is CriticalDriving only
        /// when the predecessor's end it leaves from is weakly critical and the successor is weakly
        /// critical at either end. Every other driving relationship is Driving.
        /// </summary>
        internal static LinkStyle drivingLinkStyle(TypedIndexArray<bool> relIsDriving, TypedIndexArray<bool> actStartIsWeaklyCritical, TypedIndexArray<bool> actFinishIsWeaklyCritical, int predActId, int succActId, RelationshipInputs rel, int relId)
        {
            if (!relIsDriving.rawArrayUnsafe[relId])
                return LinkStyle.NonDriving;

            // The successor counts as critical if either its start or its finish is; the
            // predecessor only counts at the end chosen by the relationship type below.
            bool succIsCritical = actStartIsWeaklyCritical.rawArrayUnsafe[succActId] || actFinishIsWeaklyCritical.rawArrayUnsafe[succActId];
            bool predStartIsCritical = actStartIsWeaklyCritical.rawArrayUnsafe[predActId];
            bool predFinishIsCritical = actFinishIsWeaklyCritical.rawArrayUnsafe[predActId];

            bool predEndIsCritical;
            // Finish-to-start and finish-to-finish leave from the predecessor's finish;
            // start-to-start and start-to-finish leave from its start.
            switch (relationshipType(rel))
            {
                case RelationshipType.FinishToStart:
                case RelationshipType.FinishToFinish:
                    predEndIsCritical = predFinishIsCritical;
                    break;
                case RelationshipType.StartToStart:
                case RelationshipType.StartToFinish:
                    predEndIsCritical = predStartIsCritical;
                    break;
                // Any decoded type value outside the four named cases counts as not critical, so a
                // driving link then gets Driving.
                default:
                    predEndIsCritical = false;
                    break;
            }

            return predEndIsCritical && succIsCritical ? LinkStyle.CriticalDriving : LinkStyle.Driving;
        }

        /// <summary>
        /// An inactive driving date short-circuits to Inactive without consulting drivingLinkStyle
        /// or its criticality arrays.
        /// </summary>
        static LinkData makeLinkData(TypedIndexArray<int> remLags, TypedIndexArray<int> relDrivingDates, TypedIndexArray<bool> relDrivingDateIsActive, TypedIndexArray<bool> relIsDriving, TypedIndexArray<bool> actStartIsWeaklyCritical, TypedIndexArray<bool> actFinishIsWeaklyCritical, RelationshipInputs rel, int predActId, int succActId)
        {
            int relId = relationshipId(rel);
            LinkStyle style = relDrivingDateIsActive.rawArrayUnsafe[relId]
                ? drivingLinkStyle(relIsDriving, actStartIsWeaklyCritical, actFinishIsWeaklyCritical, predActId, succActId, rel, relId)
                : LinkStyle.Inactive;
            // A zero remaining lag gives NaN for the lag date; otherwise lag and driving dates are
            // the same value. Example: remaining lag 3 with driving date 120 gives 120.0 for both.
            double lagDate = remLags.rawArrayUnsafe[relId] == 0 ? double.NaN : relDrivingDates.rawArrayUnsafe[relId];
            double drivingDate = relDrivingDates.rawArrayUnsafe[relId];
            // rel.relatedId is the activity at the far end of the link, in both directions.
            return new LinkData(rel.relatedId, relationshipType(rel), lagDate, drivingDate, relationshipExists(rel), style);
        }

        /// <summary>
        /// Rebuilds both link lists of the given geometry from the schedule. Clearing first keeps
        /// repeated calls on the same geometry from piling up links, and an activity with no
        /// relationships ends with two empty lists.
        /// </summary>
        internal static void updateRowLinks(ScheduleInputs<Types.UnifiedCalendarVersion> schedule, TypedIndexArray<int> remLags, TypedIndexArray<int> relDrivingDates, TypedIndexArray<bool> relDrivingDateIsActive, TypedIndexArray<bool> relIsDriving, TypedIndexArray<bool> actStartIsWeaklyCritical, TypedIndexArray<bool> actFinishIsWeaklyCritical, RowGeometry geom, int actId, ActivityInputs activity)
        {
            geom.incomingLinks.Clear();
            Span<RelationshipInputs> predecessors = DrarotroHelpers.getActivityPredecessorRelationships<Types.UnifiedCalendarVersion>(schedule, activity);
            for (int i = 0; i < predecessors.Length; i++)
            {
                RelationshipInputs rel = predecessors[i];
                // For an incoming link the related activity is the predecessor and actId the
                // successor; the outgoing loop swaps them, so the criticality checks read the
                // correct activity at each end.
                geom.incomingLinks.Add(makeLinkData(remLags, relDrivingDates, relDrivingDateIsActive, relIsDriving, actStartIsWeaklyCritical, actFinishIsWeaklyCritical, rel, rel.relatedId, actId));
            }

            geom.outgoingLinks.Clear();
            Span<RelationshipInputs> successors = DrarotroHelpers.getActivitySuccessorRelationships<Types.UnifiedCalendarVersion>(schedule, activity);
            for (int i = 0; i < successors.Length; i++)
            {
                RelationshipInputs rel = successors[i];
                geom.outgoingLinks.Add(makeLinkData(remLags, relDrivingDates, relDrivingDateIsActive, relIsDriving, actStartIsWeaklyCritical, actFinishIsWeaklyCritical, rel, actId, rel.relatedId));
            }
        }
    }
}
