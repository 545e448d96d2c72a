/*
 * Loading a dataset: the active snapshots of the dataset dialog, each one project of one XER file,
 * are read with XerScheduleReader.readSchedules (one base date for all) and ordered by data date into
 * a LoadedDataset, or a LoadFailureInfo naming the file and why it failed. Beside it the two
 * conversions the dialog's Submit steps apply (whole-hour alignment, resource-dependent to
 * task-dependent activities), the unification records and the closures of DelayCalculation.LoadedDatasetEqualityAndUnification.cs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Drarotro;
using Drarotro.Scheduling;
using Microsoft.FSharp.Core;
using Types;
using UtilFs.Collections;

namespace Da
{
    public static partial class DelayCalculation
    {
        /// <summary>The project projectId (the PROJECT table's proj_id) of the XER file filePath.</summary>
        public sealed record SnapshotToLoad(string filePath, int projectId);

        /// <summary>Why loading failed, and the file it failed on.</summary>
        public sealed record LoadFailureInfo(string filePath, string reason) : IStructuralEquatable
        {
            public bool Equals(object other, IEqualityComparer comparer) => Equals(other as LoadFailureInfo);

            public int GetHashCode(IEqualityComparer comparer) => GetHashCode();
        }

        /// <summary>
        /// The snapshots ordered by data date, their infos, ids (from the file's bytes and the
        /// project id) and schedules; the (snapshot index, count) pairs of resource-dependent
        /// activities and of activities not on whole hours, for the snapshots that have any; whether
        /// activities are to be aligned, the base date of the schedules' minutes, the dataset's name
        /// and how long loading took.
        /// </summary>
        public sealed record LoadedDataset(
            TypedIndexArray<SnapshotToLoad> snapshots,
            TypedIndexArray<ProjectInfoSDA> snapshotInfos,
            TypedIndexArray<Guid> snapshotIds,
            TypedIndexArray<Schedule> schedules,
            (int, int)[] resourceDependentCounts,
            (int, int)[] unalignedCounts,
            bool alignActivities,
            DateTime baseDate,
            string name,
            TimeSpan loadingTime) : IStructuralEquatable
        {
            public bool Equals(LoadedDataset other) => other is not null && loadedDatasetEquals(this, other, null);

            public override int GetHashCode() => loadedDatasetHash(LanguagePrimitives.GenericEqualityComparer, this, null);

            public bool Equals(object other, IEqualityComparer comparer) => other is LoadedDataset that && loadedDatasetEqualsWithComparer(this, that, comparer, null);

            public int GetHashCode(IEqualityComparer comparer) => loadedDatasetHash(comparer, this, null);
        }

        /// <summary>An activity as the unification sees it: its code, its names and its predecessors with the relationship types.</summary>
        public sealed record UnificationActivity(string code, List<string> names, List<(UnificationActivity, RelationshipType)> predecessors);

        /// <summary>The base date of every loaded dataset (minute 0 of its schedules), fixed before the dates that XER files hold.</summary>
        public static readonly DateTime baseDate = new DateTime(1990, 1, 1);

        /// <summary>Reads the snapshots into a dataset named name, or says which file failed and why.</summary>
        public static FSharpResult<LoadedDataset, LoadFailureInfo> loadDataset(SnapshotToLoad[] snapshotsToLoad, bool alignActivities, string name)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            var loaded = new List<(SnapshotToLoad snapshot, Schedule schedule, Guid id)>();
            foreach (var file in snapshotsToLoad.GroupBy(snapshot => snapshot.filePath))
            {
                Schedule[] schedules;
                byte[] contents;
                try
                {
                    var read = XerScheduleReader.readSchedules(file.Key, baseDate);
                    if (read.IsError)
                    {
                        return failure(file.Key, describe(read.ErrorValue));
                    }
                    schedules = read.ResultValue;
                    contents = File.ReadAllBytes(file.Key);
                }
                catch (Exception e)
                {
                    return failure(file.Key, "the file could not be read: " + e.Message);
                }
                foreach (var snapshot in file)
                {
                    var schedule = Array.Find(schedules, s => s.Project.ProjectId == snapshot.projectId);
                    if (schedule == null)
                    {
                        return failure(file.Key, $"the file holds no project with id {snapshot.projectId}");
                    }
                    if (schedule.Project.DataDate.IsNone)
                    {
                        return failure(file.Key, $"project {schedule.Project.ProjectName} has no data date");
                    }
                    loaded.Add((snapshot, schedule, snapshotId(contents, snapshot.projectId)));
                }
            }

            var ordered = loaded.OrderBy(s => s.schedule.Project.DataDate.Value).ToArray();
            var orderedSchedules = ordered.Select(s => s.schedule).ToArray();
            return FSharpResult<LoadedDataset, LoadFailureInfo>.NewOk(new LoadedDataset(
                new TypedIndexArray<SnapshotToLoad>(ordered.Select(s => s.snapshot).ToArray()),
                new TypedIndexArray<ProjectInfoSDA>(ordered.Select(s => new ProjectInfoSDA(s.schedule.Project.ProjectName,
                    $"{Path.GetFileName(s.snapshot.filePath)}, data date {s.schedule.Project.DataDate.Value:yyyy-MM-dd HH:mm}")).ToArray()),
                new TypedIndexArray<Guid>(ordered.Select(s => s.id).ToArray()),
                new TypedIndexArray<Schedule>(orderedSchedules),
                countsPerSnapshot(orderedSchedules, activity => activity.ActivityType == ActivityType.ResourceDependent),
                countsPerSnapshot(orderedSchedules, isUnaligned),
                alignActivities,
                baseDate,
                name,
                stopwatch.Elapsed));
        }

        /// <summary>
        /// Moves the actual starts and finishes and the remaining durations of the unaligned
        /// activities (unalignedCounts) to the nearest whole hour, a half hour going up.
        /// </summary>
        public static LoadedDataset alignUnalignedActivities(LoadedDataset dataset) =>
            dataset with { schedules = convertActivities(dataset.schedules, dataset.unalignedCounts, alignToWholeHours), unalignedCounts = Array.Empty<(int, int)>() };

        /// <summary>Makes the resource-dependent activities (resourceDependentCounts) task-dependent: the engine schedules both on the activity's calendar.</summary>
        public static LoadedDataset convertResourceDependentActivities(LoadedDataset dataset) =>
            dataset with
            {
                schedules = convertActivities(dataset.schedules, dataset.resourceDependentCounts,
                    activity => activity.ActivityType == ActivityType.ResourceDependent ? activity with { ActivityType = ActivityType.TaskDependent } : activity),
                resourceDependentCounts = Array.Empty<(int, int)>(),
            };

        /// <summary>An actual start or finish off the hour, or a remaining duration that is not whole hours.</summary>
        internal static bool isUnaligned(Activity activity) =>
            (activity.ActualStart.IsSome && activity.ActualStart.Value.Minute != 0)
            || (activity.ActualFinish.IsSome && activity.ActualFinish.Value.Minute != 0)
            || activity.RemainingDuration % 60 != 0;

        static Activity alignToWholeHours(Activity activity) =>
            activity with
            {
                ActualStart = nearestHour(activity.ActualStart),
                ActualFinish = nearestHour(activity.ActualFinish),
                RemainingDuration = (activity.RemainingDuration + 30) / 60 * 60,
            };

        static FSharpValueOption<DateTime> nearestHour(FSharpValueOption<DateTime> date) =>
            date.IsNone ? date : FSharpValueOption<DateTime>.NewValueSome(new DateTime((date.Value.Ticks + TimeSpan.TicksPerHour / 2) / TimeSpan.TicksPerHour * TimeSpan.TicksPerHour));

        static TypedIndexArray<Schedule> convertActivities(TypedIndexArray<Schedule> schedules, (int, int)[] counts, Converter<Activity, Activity> convert)
        {
            var converted = (Schedule[])schedules.rawArrayUnsafe.Clone();
            foreach (var (index, _) in counts)
            {
                converted[index] = converted[index] with { Activities = new TypedIndexArray<Activity>(Array.ConvertAll(converted[index].Activities.rawArrayUnsafe, convert)) };
            }
            return new TypedIndexArray<Schedule>(converted);
        }

        static (int, int)[] countsPerSnapshot(Schedule[] schedules, Func<Activity, bool> counted) =>
            schedules.Select((schedule, index) => (index, schedule.Activities.rawArrayUnsafe.Count(counted))).Where(pair => pair.Item2 > 0).ToArray();

        static Guid snapshotId(byte[] contents, int projectId)
        {
            using var hash = IncrementalHash.CreateHash(HashAlgorithmName.MD5);
            hash.AppendData(contents);
            hash.AppendData(BitConverter.GetBytes(projectId));
            return new Guid(hash.GetHashAndReset());
        }

        static FSharpResult<LoadedDataset, LoadFailureInfo> failure(string filePath, string reason) =>
            FSharpResult<LoadedDataset, LoadFailureInfo>.NewError(new LoadFailureInfo(filePath, reason));

        internal static string describe(XerCatalogParser.ParseFileCatalogError error) => error switch
        {
            XerCatalogParser.ParseFileCatalogError.FileNotFound => "the file was not found",
            XerCatalogParser.ParseFileCatalogError.MissingTable e => $"the file has no {e.tableName} table",
            XerCatalogParser.ParseFileCatalogError.TableMissingFieldsLine e => $"the {e.tableName} table has no %F line",
            XerCatalogParser.ParseFileCatalogError.TableIsMissingFields e => $"the {e.tableName} table lacks fields the program reads",
            XerCatalogParser.ParseFileCatalogError.FileOpenUnknown e => "the file could not be opened: " + e.Item.Message,
            XerCatalogParser.ParseFileCatalogError.Unknown e => "the file could not be read: " + e.Item.Message,
            _ => "the file is not an XER file (no ERMHDR line)",
        };

        /// <summary>Orders WBS child node ids by short code, then by id.</summary>
        internal sealed class WbsChildOrder : OptimizedClosures.FSharpFunc<int, int, int>
        {
            readonly TypedIndexArray<WbsNode> nodes;

            internal WbsChildOrder(TypedIndexArray<WbsNode> nodes) => this.nodes = nodes;

            public override int Invoke(int a, int b)
            {
                var byCode = string.CompareOrdinal(nodes.rawArrayUnsafe[a].ShortCode, nodes.rawArrayUnsafe[b].ShortCode);
                return byCode != 0 ? byCode : a.CompareTo(b);
            }
        }

        /// <summary>A date as minutes from baseDate (Calendars.dateTimeToMin); RemainingStartToMinutes..ActualFinishToMinutes are the same closure for each date of externalRelationshipWithDrivingDate.</summary>
        internal class DateToMinutes : FSharpFunc<DateTime, int>
        {
            readonly DateTime baseDate;

            internal DateToMinutes(DateTime baseDate) => this.baseDate = baseDate;

            public override int Invoke(DateTime date) => Calendars.dateTimeToMin(baseDate, date);
        }

        internal sealed class RemainingStartToMinutes(DateTime baseDate) : DateToMinutes(baseDate);

        internal sealed class RemainingFinishToMinutes(DateTime baseDate) : DateToMinutes(baseDate);

        internal sealed class ActualStartToMinutes(DateTime baseDate) : DateToMinutes(baseDate);

        internal sealed class ActualFinishToMinutes(DateTime baseDate) : DateToMinutes(baseDate);
    }
}
