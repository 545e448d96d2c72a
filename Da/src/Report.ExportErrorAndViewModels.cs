/*
 * Holds the report view models and the export error type. ReportDataVM turns a visible window
 * given as fractions (CurrentTransform) into an absolute time range over
 * PeriodStart..PeriodFinish, and raises change notifications only when a value really changes.
 * ExportError is a six-case union with one shared instance per case; it is compared, hashed and
 * named by its integer tag. ExportVM holds the export panel's mode, paths, progress and result
 * message. StartExport and StopExport bracket an export run, and SetResult turns a cancellable
 * outcome into a user-facing message. ActivitySummary exposes read-only per-activity data.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Da
{
    public static partial class Report
    {
        // --- Types ---

        /// The data required to provide a view of the report.
        public partial class ReportDataVM
        {
            /// <summary>
            /// Setting PeriodStart or PeriodFinish raises no notification and does not recompute
            /// CurrentRange, so set both before assigning CurrentTransform, whose setter reads
            /// them.
            /// </summary>
            public DateTime PeriodStart
            {
                get { return _periodStart; }
                set { _periodStart = value; }
            }

            public DateTime PeriodFinish
            {
                get { return _periodFinish; }
                set { _periodFinish = value; }
            }

            /// <summary>
            /// Set-only; when the transform changes it turns the visible fractions into dates.
            /// Example: a 10-day period is 14400 minutes, so fractions 0.25 and 0.5 give start =
            /// PeriodStart + 3600 minutes (2.5 days) and finish = PeriodStart + 7200 minutes (5
            /// days).
            /// </summary>
            public Shared.ActivityTimelineTransform CurrentTransform
            {
                set
                {
                    // Compares with F# structural equality before the old value is overwritten;
                    // assigning an equal transform stores it but changes neither the range nor any
                    // notification.
                    bool hasChanged = !value.Equals(currentTransform, LanguagePrimitives.GenericEqualityComparer);
                    currentTransform = value;

                    if (hasChanged)
                    {
                        double totalMinutes = (PeriodFinish - PeriodStart).TotalMinutes;

                        // Math.Round snaps to whole minutes with its default banker's rounding, so
                        // a product of 2.5 minutes becomes 2, not 3.
                        DateTime start = PeriodStart.AddMinutes(Math.Round(totalMinutes * currentTransform.visibleStartFraction));

                        DateTime finish = PeriodStart.AddMinutes(Math.Round(totalMinutes * currentTransform.visibleFinishFraction));

                        // The CurrentRange setter raises its own notification when the range
                        // changes, so "CurrentRange" fires before "CurrentTransform".
                        CurrentRange = new Shared.TimescaleRange(start, finish);

                        propertyChanged.Trigger(this, new PropertyChangedEventArgs("CurrentTransform"));
                    }
                }
            }

            /// <summary>
            /// Set-only; notifies only when the new range differs structurally from the stored one.
            /// </summary>
            public Shared.TimescaleRange CurrentRange
            {
                set
                {
                    bool hasChanged = !value.Equals(currentRange, LanguagePrimitives.GenericEqualityComparer);
                    currentRange = value;

                    if (hasChanged)
                    {
                        propertyChanged.Trigger(this, new PropertyChangedEventArgs("CurrentRange"));
                    }
                }
            }
        }

        [Serializable]
        public sealed class ExportError : IEquatable<ExportError>, IStructuralEquatable, IComparable<ExportError>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Indexed by tag, so this order must match the constructor tags and the Tags
            /// constants; ToString returns these names.
            /// </summary>
            private static readonly string[] caseNames =
            {
                "CouldNotCreateDirectory",
                "DirectoryOverwriteScanFailed",
                "SaveAsFailedLockedByOtherProcess",
                "SaveAsFailedUnknown",
                "SaveAsFailedDueToFileExtension",
                "Unknown"
            };

            /// <summary>
            /// One shared instance per case, returned by the static properties. The constructor is
            /// internal, so other instances with the same tag can exist, which is why equality goes
            /// by tag rather than by reference.
            /// </summary>
            private static readonly ExportError couldNotCreateDirectory = new ExportError(0);
            private static readonly ExportError directoryOverwriteScanFailed = new ExportError(1);
            private static readonly ExportError saveAsFailedLockedByOtherProcess = new ExportError(2);
            private static readonly ExportError saveAsFailedUnknown = new ExportError(3);
            private static readonly ExportError saveAsFailedDueToFileExtension = new ExportError(4);
            private static readonly ExportError unknown = new ExportError(5);

            private readonly int tag;

            internal ExportError(int tag)
            {
                this.tag = tag;
            }

            public static ExportError CouldNotCreateDirectory => couldNotCreateDirectory;
            public bool IsCouldNotCreateDirectory => Tag == 0;

            public static ExportError DirectoryOverwriteScanFailed => directoryOverwriteScanFailed;
            public bool IsDirectoryOverwriteScanFailed => Tag == 1;

            public static ExportError SaveAsFailedLockedByOtherProcess => saveAsFailedLockedByOtherProcess;
            public bool IsSaveAsFailedLockedByOtherProcess => Tag == 2;

            public static ExportError SaveAsFailedUnknown => saveAsFailedUnknown;
            public bool IsSaveAsFailedUnknown => Tag == 3;

            public static ExportError SaveAsFailedDueToFileExtension => saveAsFailedDueToFileExtension;
            public bool IsSaveAsFailedDueToFileExtension => Tag == 4;

            public static ExportError Unknown => unknown;
            public bool IsUnknown => Tag == 5;

            public int Tag => tag;

            /// <summary>
            /// Integer tags for switch statements, as used in ExportErrorRank.
            /// </summary>
            public static class Tags
            {
                public const int CouldNotCreateDirectory = 0;
                public const int DirectoryOverwriteScanFailed = 1;
                public const int SaveAsFailedLockedByOtherProcess = 2;
                public const int SaveAsFailedUnknown = 3;
                public const int SaveAsFailedDueToFileExtension = 4;
                public const int Unknown = 5;
            }

            public override string ToString()
            {
                return caseNames[tag];
            }

            /// <summary>
            /// A null argument counts as smaller than any case; otherwise the result is the
            /// difference in tags, for example Unknown (5) against CouldNotCreateDirectory (0)
            /// gives 5. This declaration order differs from the priorities in ExportErrorRank.
            /// </summary>
            public int CompareTo(ExportError obj)
            {
                if (obj == null)
                {
                    return 1;
                }

                return tag == obj.tag ? 0 : tag - obj.tag;
            }

            /// <summary>
            /// The cast throws InvalidCastException for a non-ExportError argument; the comparer
            /// overload below ignores its comparer.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((ExportError)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                return CompareTo((ExportError)obj);
            }

            /// <summary>
            /// The hash is just the tag, 0 to 5, which fits equality by tag.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return tag;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is ExportError other && tag == other.tag;
            }

            public bool Equals(ExportError obj)
            {
                return obj != null && tag == obj.tag;
            }

            public override bool Equals(object obj)
            {
                return obj is ExportError other && Equals(other);
            }
        }

        /// Represents the data relevant to the Export section of the UI.
        [Serializable]
        public partial class ExportVM : INotifyPropertyChanged
        {
            /// <summary>
            /// Backing event behind the explicit INotifyPropertyChanged implementation at the end
            /// of the class.
            /// </summary>
            internal FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> propertyChanged =
                new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();

            internal BrowseExportPathCommand browseCommand;
            internal bool isInConsolidatedMode;
            /// <summary>
            /// Both paths start empty, so CanExport is false until the user supplies the path for
            /// the current mode.
            /// </summary>
            internal string consolidatedPath = "";
            internal string separatedDirectory = "";
            internal int percentComplete;
            internal bool isExporting;
            internal bool autoOpen;
            internal string resultMessage = "";
            internal bool resultMessageIsError;

            public BrowseExportPathCommand BrowseCommand => browseCommand;

            /// <summary>
            /// Also announces CanExport, because which path CanExport checks depends on this mode.
            /// </summary>
            public bool IsInConsolidatedMode
            {
                get { return isInConsolidatedMode; }
                set
                {
                    if (value != isInConsolidatedMode)
                    {
                        isInConsolidatedMode = value;
                        propertyChanged.Trigger(this, new PropertyChangedEventArgs("IsInConsolidatedMode"));
                        propertyChanged.Trigger(this, new PropertyChangedEventArgs("CanExport"));
                    }
                }
            }

            public string ConsolidatedPath
            {
                get { return consolidatedPath; }
                set
                {
                    // string.Equals is ordinal, and null and "" count as different here, so
                    // switching between them raises notifications even though CanExport treats
                    // both as missing.
                    if (!string.Equals(value, consolidatedPath))
                    {
                        consolidatedPath = value;
                        propertyChanged.Trigger(this, new PropertyChangedEventArgs("ConsolidatedPath"));
                        propertyChanged.Trigger(this, new PropertyChangedEventArgs("CanExport"));
                    }
                }
            }

            public string SeparatedDirectory
            {
                get { return separatedDirectory; }
                set
                {
                    if (!string.Equals(value, separatedDirectory))
                    {
                        separatedDirectory = value;
                        propertyChanged.Trigger(this, new PropertyChangedEventArgs("SeparatedDirectory"));
                        propertyChanged.Trigger(this, new PropertyChangedEventArgs("CanExport"));
                    }
                }
            }

            /// <summary>
            /// Computed on each read, never stored; the path setters and the mode setter announce
            /// it. It checks only that the path for the current mode is non-empty, not that it is
            /// valid.
            /// </summary>
            public bool CanExport
            {
                get
                {
                    if (IsInConsolidatedMode)
                    {
                        return !string.IsNullOrEmpty(ConsolidatedPath);
                    }

                    return !string.IsNullOrEmpty(SeparatedDirectory);
                }
            }

            /// <summary>
            /// Unlike the path and mode properties, this setter and the ones below notify on every
            /// assignment, even when the value is unchanged.
            /// </summary>
            public int PercentComplete
            {
                get { return percentComplete; }
                set
                {
                    percentComplete = value;
                    propertyChanged.Trigger(this, new PropertyChangedEventArgs("PercentComplete"));
                }
            }

            public bool IsExporting
            {
                get { return isExporting; }
                set
                {
                    isExporting = value;
                    propertyChanged.Trigger(this, new PropertyChangedEventArgs("IsExporting"));
                }
            }

            public bool AutoOpen
            {
                get { return autoOpen; }
                set
                {
                    autoOpen = value;
                    propertyChanged.Trigger(this, new PropertyChangedEventArgs("AutoOpen"));
                }
            }

            public string ResultMessage
            {
                get { return resultMessage; }
                set
                {
                    resultMessage = value;
                    propertyChanged.Trigger(this, new PropertyChangedEventArgs("ResultMessage"));
                }
            }

            public bool ResultMessageIsError
            {
                get { return resultMessageIsError; }
                set
                {
                    resultMessageIsError = value;
                    propertyChanged.Trigger(this, new PropertyChangedEventArgs("ResultMessageIsError"));
                }
            }

            public void ClearResult()
            {
                // Setting these through the properties, not the fields, lets bound views see the
                // cleared message.
                ResultMessage = "";
                ResultMessageIsError = false;
            }

            /// <summary>
            /// A cancelled result shows no message; a completed result with no error shows a
            /// success message; each error case gets its own error message.
            /// </summary>
            public void SetResult(Types.Cancellable<FSharpValueOption<ExportError>> result)
            {
                if (result.IsCanceled)
                {
                    ClearResult();
                    return;
                }

                // A result that is not cancelled is cast to Complete; the cast throws
                // InvalidCastException for any other subtype.
                var complete = (Types.Cancellable<FSharpValueOption<ExportError>>.Complete)result;
                FSharpValueOption<ExportError> outcome = complete.Item;

                if (outcome.IsNone)
                {
                    ResultMessage = "Report successfully exported.";
                    ResultMessageIsError = false;
                    return;
                }

                ExportError err = outcome.Value;

                // CouldNotCreateDirectory is the last branch, so it also catches any tag that no
                // earlier test matches.
                ResultMessage =
                    err.IsDirectoryOverwriteScanFailed
                        ? "Export failed: an error occurred when attempting to scan the output directory for pre-existing files."
                    : err.IsSaveAsFailedLockedByOtherProcess
                        ? "Export failed: the file is currently being used by another application (probably Excel)."
                    : err.IsSaveAsFailedUnknown
                        ? "The export failed; please check your file path for unusual characters."
                    : err.IsSaveAsFailedDueToFileExtension
                        ? "The export path must end in .xlsx."
                    : err.IsUnknown
                        ? "The export failed; please contact Belrovel."
                    : "Export failed: the output directory could not be created; please try creating the directory manually.";

                ResultMessageIsError = true;
            }

            /// <summary>
            /// Clears the previous run's message and resets progress to 0 before IsExporting
            /// becomes true, so views never show stale results during a new export.
            /// </summary>
            public void StartExport()
            {
                ClearResult();
                PercentComplete = 0;
                IsExporting = true;
            }

            /// <summary>
            /// Resets progress and the exporting flag before setting the message, so the final
            /// message appears with the progress display already reset.
            /// </summary>
            public void StopExport(Types.Cancellable<FSharpValueOption<ExportError>> result)
            {
                PercentComplete = 0;
                IsExporting = false;
                SetResult(result);
            }

            /// <summary>
            /// Explicit implementation, so handlers can be added only through an
            /// INotifyPropertyChanged reference; they go to the F# event that every setter
            /// triggers.
            /// </summary>
            event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
            {
                add { propertyChanged.Publish.AddHandler(value); }
                remove { propertyChanged.Publish.RemoveHandler(value); }
            }
        }

        [Serializable]
        public sealed partial class ActivitySummary : IEquatable<ActivitySummary>, IStructuralEquatable
        {
            internal int _id;
            internal string _code;
            internal string _name;
            internal double _remDurationStartWorkDays;
            internal double _remDurationFinishWorkDays;
            internal double _totalAvailableWorkDays;
            internal double _emptyWorkDays;
            internal bool _isComplete;
            internal TimelineAggregation.ActivityProgressStats _stats;
            internal Shared.ActivityTimelineData _timelineData;
            internal FSharpValueOption<string> _nearCriticalThreshold;
            internal ReportDataVM _vm;

            /// <summary>
            /// Lower-case read-only properties that return the internal fields unchanged; nothing
            /// shown here sets them.
            /// </summary>
            public int id => _id;

            public string code => _code;

            public string name => _name;

            public double remDurationStartWorkDays => _remDurationStartWorkDays;

            public double remDurationFinishWorkDays => _remDurationFinishWorkDays;

            public double totalAvailableWorkDays => _totalAvailableWorkDays;
        }
    }
}
