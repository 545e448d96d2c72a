/*
 * Supplies the Gantt screen's view bindings as stateless F# function objects, each reached through
 * a shared static Instance. Every function receives the app Model paired with the dataset's
 * DatasetModel<GanttViewState>. Readers pull a flag, selection or render input out of that pair;
 * writers return a Msg for the update loop and never change state themselves. The built-in
 * activity filters come as reader/writer pairs over filterGroupSortOptions.activeFilters. The
 * navigation commands turn an untyped command parameter into an optional GoTo message, giving
 * ValueNone when the parameter has the wrong type, a modal is open, or the row holds no activity.
 */
namespace Da
{
    using System;
    using System.Diagnostics;
    using Da.Shared;
    using Microsoft.FSharp.Core;

    public static partial class Program
    {
        /// <summary>
        /// A filter counts as on exactly when its BuiltInActivityFilter case is present in
        /// activeFilters.inner; the Model half of the pair is never read.
        /// </summary>
        [Serializable]
        internal sealed class DrivingPathFromPeriodFilterIsActive : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal DrivingPathFromPeriodFilterIsActive() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var activeFilters = modelAndDataset.Item2.ViewState.filterGroupSortOptions.activeFilters;
                return activeFilters.inner.Contains(Gantt.BuiltInActivityFilter.DrivingPathFromPeriod);
            }

            /// <summary>
            /// Stateless, so this single shared instance serves every binding that uses it.
            /// </summary>
            internal static readonly DrivingPathFromPeriodFilterIsActive Instance = new DrivingPathFromPeriodFilterIsActive();
        }

        /// <summary>
        /// Ignores both the Model and the dataset. The message carries only the filter case and the
        /// wanted on/off value, so the Msg handler decides what an unchanged or repeated value
        /// does.
        /// </summary>
        [Serializable]
        internal sealed class SetDrivingPathFromPeriodFilter : OptimizedClosures.FSharpFunc<bool, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal SetDrivingPathFromPeriodFilter() {
            }

            public override Msg Invoke(bool isActive, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return Msg.NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter.DrivingPathFromPeriod, isActive);
            }

            internal static readonly SetDrivingPathFromPeriodFilter Instance = new SetDrivingPathFromPeriodFilter();
        }

        /// <summary>
        /// DrivingPathFromAllPeriods is a separate case from DrivingPathFromPeriod, so this switch
        /// reads only its own entry in the active set.
        /// </summary>
        [Serializable]
        internal sealed class DrivingPathFromAllPeriodsFilterIsActive : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal DrivingPathFromAllPeriodsFilterIsActive() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var activeFilters = modelAndDataset.Item2.ViewState.filterGroupSortOptions.activeFilters;
                return activeFilters.inner.Contains(Gantt.BuiltInActivityFilter.DrivingPathFromAllPeriods);
            }

            internal static readonly DrivingPathFromAllPeriodsFilterIsActive Instance = new DrivingPathFromAllPeriodsFilterIsActive();
        }

        /// <summary>
        /// Produces the same message shape as the per-period setter, differing only in the filter
        /// case it names.
        /// </summary>
        [Serializable]
        internal sealed class SetDrivingPathFromAllPeriodsFilter : OptimizedClosures.FSharpFunc<bool, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal SetDrivingPathFromAllPeriodsFilter() {
            }

            public override Msg Invoke(bool isActive, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return Msg.NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter.DrivingPathFromAllPeriods, isActive);
            }

            internal static readonly SetDrivingPathFromAllPeriodsFilter Instance = new SetDrivingPathFromAllPeriodsFilter();
        }

        /// <summary>
        /// On when the Critical case is in the active set; the near-critical and non-critical cases
        /// are tested by their own readers.
        /// </summary>
        [Serializable]
        internal sealed class CriticalFilterIsActive : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal CriticalFilterIsActive() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var activeFilters = modelAndDataset.Item2.ViewState.filterGroupSortOptions.activeFilters;
                return activeFilters.inner.Contains(Gantt.BuiltInActivityFilter.Critical);
            }

            internal static readonly CriticalFilterIsActive Instance = new CriticalFilterIsActive();
        }

        /// <summary>
        /// The bool argument is passed through unchanged as the requested state for the Critical
        /// filter.
        /// </summary>
        [Serializable]
        internal sealed class SetCriticalFilter : OptimizedClosures.FSharpFunc<bool, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal SetCriticalFilter() {
            }

            public override Msg Invoke(bool isActive, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return Msg.NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter.Critical, isActive);
            }

            internal static readonly SetCriticalFilter Instance = new SetCriticalFilter();
        }

        /// <summary>
        /// Membership test for NearCritical, independent of whether Critical is also active.
        /// </summary>
        [Serializable]
        internal sealed class NearCriticalFilterIsActive : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal NearCriticalFilterIsActive() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var activeFilters = modelAndDataset.Item2.ViewState.filterGroupSortOptions.activeFilters;
                return activeFilters.inner.Contains(Gantt.BuiltInActivityFilter.NearCritical);
            }

            internal static readonly NearCriticalFilterIsActive Instance = new NearCriticalFilterIsActive();
        }

        /// <summary>
        /// Emits a SetGanttFilterIsActive message for NearCritical regardless of the current screen
        /// or selection.
        /// </summary>
        [Serializable]
        internal sealed class SetNearCriticalFilter : OptimizedClosures.FSharpFunc<bool, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal SetNearCriticalFilter() {
            }

            public override Msg Invoke(bool isActive, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return Msg.NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter.NearCritical, isActive);
            }

            internal static readonly SetNearCriticalFilter Instance = new SetNearCriticalFilter();
        }

        /// <summary>
        /// Reads the NonCritical entry only, so it can be on together with the other criticality
        /// filters if the set holds them.
        /// </summary>
        [Serializable]
        internal sealed class NonCriticalFilterIsActive : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal NonCriticalFilterIsActive() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var activeFilters = modelAndDataset.Item2.ViewState.filterGroupSortOptions.activeFilters;
                return activeFilters.inner.Contains(Gantt.BuiltInActivityFilter.NonCritical);
            }

            internal static readonly NonCriticalFilterIsActive Instance = new NonCriticalFilterIsActive();
        }

        /// <summary>
        /// Like the other filter setters, builds the message without checking the current active
        /// set.
        /// </summary>
        [Serializable]
        internal sealed class SetNonCriticalFilter : OptimizedClosures.FSharpFunc<bool, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal SetNonCriticalFilter() {
            }

            public override Msg Invoke(bool isActive, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return Msg.NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter.NonCritical, isActive);
            }

            internal static readonly SetNonCriticalFilter Instance = new SetNonCriticalFilter();
        }

        /// <summary>
        /// On when the Unstarted case is in the active set; the InProgress and Complete progress
        /// filters are tested by their own readers.
        /// </summary>
        [Serializable]
        internal sealed class UnstartedFilterIsActive : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal UnstartedFilterIsActive() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var activeFilters = modelAndDataset.Item2.ViewState.filterGroupSortOptions.activeFilters;
                return activeFilters.inner.Contains(Gantt.BuiltInActivityFilter.Unstarted);
            }

            internal static readonly UnstartedFilterIsActive Instance = new UnstartedFilterIsActive();
        }

        /// <summary>
        /// Requests the Unstarted filter on or off as given; the model pair is unused.
        /// </summary>
        [Serializable]
        internal sealed class SetUnstartedFilter : OptimizedClosures.FSharpFunc<bool, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal SetUnstartedFilter() {
            }

            public override Msg Invoke(bool isActive, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return Msg.NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter.Unstarted, isActive);
            }

            internal static readonly SetUnstartedFilter Instance = new SetUnstartedFilter();
        }

        /// <summary>
        /// Membership test for InProgress in the same active-filter collection.
        /// </summary>
        [Serializable]
        internal sealed class InProgressFilterIsActive : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal InProgressFilterIsActive() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var activeFilters = modelAndDataset.Item2.ViewState.filterGroupSortOptions.activeFilters;
                return activeFilters.inner.Contains(Gantt.BuiltInActivityFilter.InProgress);
            }

            internal static readonly InProgressFilterIsActive Instance = new InProgressFilterIsActive();
        }

        /// <summary>
        /// Produces the InProgress message; validation of the value is left to the handler of
        /// SetGanttFilterIsActive.
        /// </summary>
        [Serializable]
        internal sealed class SetInProgressFilter : OptimizedClosures.FSharpFunc<bool, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal SetInProgressFilter() {
            }

            public override Msg Invoke(bool isActive, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return Msg.NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter.InProgress, isActive);
            }

            internal static readonly SetInProgressFilter Instance = new SetInProgressFilter();
        }

        /// <summary>
        /// Membership test for Complete, the last of the built-in progress filters read here.
        /// </summary>
        [Serializable]
        internal sealed class CompleteFilterIsActive : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal CompleteFilterIsActive() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var activeFilters = modelAndDataset.Item2.ViewState.filterGroupSortOptions.activeFilters;
                return activeFilters.inner.Contains(Gantt.BuiltInActivityFilter.Complete);
            }

            internal static readonly CompleteFilterIsActive Instance = new CompleteFilterIsActive();
        }

        /// <summary>
        /// Produces the Complete message with the given on/off value.
        /// </summary>
        [Serializable]
        internal sealed class SetCompleteFilter : OptimizedClosures.FSharpFunc<bool, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal SetCompleteFilter() {
            }

            public override Msg Invoke(bool isActive, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return Msg.NewSetGanttFilterIsActive(Gantt.BuiltInActivityFilter.Complete, isActive);
            }

            internal static readonly SetCompleteFilter Instance = new SetCompleteFilter();
        }

        /// <summary>
        /// Availability depends only on the current screen being Gantt; the view state's flag is
        /// not consulted.
        /// </summary>
        [Serializable]
        internal sealed class ExceptionLinesAreAvailable : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal ExceptionLinesAreAvailable() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return modelAndDataset.Item1.Screen.IsGantt;
            }

            internal static readonly ExceptionLinesAreAvailable Instance = new ExceptionLinesAreAvailable();
        }

        /// <summary>
        /// Returns the stored flag whatever the screen is, so it can read true while
        /// ExceptionLinesAreAvailable reads false.
        /// </summary>
        [Serializable]
        internal sealed class ShowExceptionLinesIsOn : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal ShowExceptionLinesIsOn() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return modelAndDataset.Item2.ViewState.showExceptionLines;
            }

            internal static readonly ShowExceptionLinesIsOn Instance = new ShowExceptionLinesIsOn();
        }

        /// <summary>
        /// Only on the Gantt screen does a change become SetGanttShowExceptionLines; on any other
        /// screen the result is NoOp, so no change to the flag is requested.
        /// </summary>
        [Serializable]
        internal sealed class SetShowExceptionLines : OptimizedClosures.FSharpFunc<bool, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal SetShowExceptionLines() {
            }

            public override Msg Invoke(bool show, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var model = modelAndDataset.Item1;
                if (model.Screen.Equals(Screen.Gantt)) {
                    return Msg.NewSetGanttShowExceptionLines(show);
                }
                return Msg.NoOp;
            }

            internal static readonly SetShowExceptionLines Instance = new SetShowExceptionLines();
        }

        /// <summary>
        /// The requested value is the negation of the flag in the view state passed in; for
        /// example, a stored true yields a message asking for false. Off the Gantt screen it yields
        /// NoOp.
        /// </summary>
        [Serializable]
        internal sealed class ToggleShowExceptionLines : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal ToggleShowExceptionLines() {
            }

            public override Msg Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var model = modelAndDataset.Item1;
                var datasetModel = modelAndDataset.Item2;
                if (model.Screen.Equals(Screen.Gantt)) {
                    return Msg.NewSetGanttShowExceptionLines(!datasetModel.ViewState.showExceptionLines);
                }
                return Msg.NoOp;
            }

            internal static readonly ToggleShowExceptionLines Instance = new ToggleShowExceptionLines();
        }

        /// <summary>
        /// True whenever selectedActivity holds a value, independent of the sub-view shown.
        /// </summary>
        [Serializable]
        internal sealed class HasSelectedActivity : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal HasSelectedActivity() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return modelAndDataset.Item2.ViewState.selectedActivity.IsSome;
            }

            internal static readonly HasSelectedActivity Instance = new HasSelectedActivity();
        }

        /// <summary>
        /// Requires both a selected activity and the Relationships sub-view; it does not look at
        /// any relationship id.
        /// </summary>
        [Serializable]
        internal sealed class HasSelectedRelationship : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal HasSelectedRelationship() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return modelAndDataset.Item2.ViewState.selectedActivity.IsSome && modelAndDataset.Item2.ViewState.selectedActivitySubView == SelectedActivityDetailsSubView.Relationships;
            }

            internal static readonly HasSelectedRelationship Instance = new HasSelectedRelationship();
        }

        /// <summary>
        /// True whenever selectedWbsNode holds a value, independent of any activity selection.
        /// </summary>
        [Serializable]
        internal sealed class HasSelectedWbsNode : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, bool>
        {
            [DebuggerNonUserCode]
            internal HasSelectedWbsNode() {
            }

            public override bool Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return modelAndDataset.Item2.ViewState.selectedWbsNode.IsSome;
            }

            internal static readonly HasSelectedWbsNode Instance = new HasSelectedWbsNode();
        }

        /// <summary>
        /// Returns the stored sub-view even when no activity is selected.
        /// </summary>
        [Serializable]
        internal sealed class GetSelectedActivitySubView : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, SelectedActivityDetailsSubView>
        {
            [DebuggerNonUserCode]
            internal GetSelectedActivitySubView() {
            }

            public override SelectedActivityDetailsSubView Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return modelAndDataset.Item2.ViewState.selectedActivitySubView;
            }

            internal static readonly GetSelectedActivitySubView Instance = new GetSelectedActivitySubView();
        }

        /// <summary>
        /// Passes the requested sub-view straight into the message, without checking the current
        /// one or whether an activity is selected.
        /// </summary>
        [Serializable]
        internal sealed class ChangeSelectedActivitySubView : OptimizedClosures.FSharpFunc<SelectedActivityDetailsSubView, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal ChangeSelectedActivitySubView() {
            }

            public override Msg Invoke(SelectedActivityDetailsSubView subView, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return Msg.NewGanttChangeSelectedActivitySubView(subView);
            }

            internal static readonly ChangeSelectedActivitySubView Instance = new ChangeSelectedActivitySubView();
        }

        /// <summary>
        /// Acts only on a FindNodeParams while no modal is open. It resolves the row to an
        /// activity, then chooses the target screen; any miss yields ValueNone.
        /// </summary>
        [Serializable]
        internal sealed class FindNode : OptimizedClosures.FSharpFunc<object, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, FSharpValueOption<Msg>>
        {
            [DebuggerNonUserCode]
            internal FindNode() {
            }

            public override FSharpValueOption<Msg> Invoke(object param, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var model = modelAndDataset.Item1;
                var datasetModel = modelAndDataset.Item2;
                if (param is FindNodeParams findParams && model.Modal.Equals(ModalDisplay.NoModal)) {
                    // The row-to-activity lookup depends on whether rows are grouped by WBS and
                    // runs before the screen check.
                    var activityId = Gantt.getActIdFromRowId(datasetModel.ViewState.filterGroupSortOptions.groupByWbs, datasetModel.ViewState.wbsActivityUnificationTree, findParams.BarIdx);
                    // The target screen comes from the parameters, not from model.Screen, so a
                    // Find can aim at the network view while another screen is current.
                    if (findParams.Screen.IsNetwork) {
                        if (activityId.IsSome) {
                            return FSharpValueOption<Msg>.NewValueSome(Msg.NewGoToNetworkActivity(FSharpValueOption<int>.NewValueSome(activityId.Value)));
                        }
                        return FSharpValueOption<Msg>.ValueNone;
                    }
                    if (findParams.Screen.IsGantt) {
                        if (activityId.IsSome) {
                            // On the Gantt screen the found activity is opened with ZoomToBar; a
                            // row without an activity gives ValueNone.
                            return FSharpValueOption<Msg>.NewValueSome(Msg.NewGoToGanttActivity(FSharpValueOption<int>.NewValueSome(activityId.Value), ActivityFocusBehavior.ZoomToBar));
                        }
                        return FSharpValueOption<Msg>.ValueNone;
                    }
                    // Screens other than Network and Gantt produce no message.
                    return FSharpValueOption<Msg>.ValueNone;
                }
                return FSharpValueOption<Msg>.ValueNone;
            }

            internal static readonly FindNode Instance = new FindNode();
        }

        /// <summary>
        /// Takes a string activity code while no modal is open. The code's index in the network's
        /// activityCodes array is used as the activity id.
        /// </summary>
        [Serializable]
        internal sealed class GoToActivityByCode : OptimizedClosures.FSharpFunc<object, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, FSharpValueOption<Msg>>
        {
            [DebuggerNonUserCode]
            internal GoToActivityByCode() {
            }

            public override FSharpValueOption<Msg> Invoke(object param, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var model = modelAndDataset.Item1;
                var datasetModel = modelAndDataset.Item2;
                if (param is string activityCode && model.Modal.Equals(ModalDisplay.NoModal)) {
                    // Array.IndexOf compares the strings exactly and case-sensitively and returns
                    // the first match, so with duplicate codes the earliest activity is chosen.
                    var activityId = Array.IndexOf(datasetModel.Partitioned.dataset.schedule.data.network.activityCodes.rawArrayUnsafe, activityCode);
                    return FSharpValueOption<Msg>.NewValueSome(Msg.NewGoToGanttActivity(FSharpValueOption<int>.NewValueSome(activityId), ActivityFocusBehavior.ZoomToBar));
                }
                return FSharpValueOption<Msg>.ValueNone;
            }

            internal static readonly GoToActivityByCode Instance = new GoToActivityByCode();
        }

        /// <summary>
        /// Takes an int row index while no modal is open and reads rowDirectory directly, without
        /// getActIdFromRowId or the WBS grouping flag. The index must lie within rowDirectory.
        /// </summary>
        [Serializable]
        internal sealed class GoToActivityByRow : OptimizedClosures.FSharpFunc<object, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, FSharpValueOption<Msg>>
        {
            [DebuggerNonUserCode]
            internal GoToActivityByRow() {
            }

            public override FSharpValueOption<Msg> Invoke(object param, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var model = modelAndDataset.Item1;
                var datasetModel = modelAndDataset.Item2;
                if (param is int rowIdx && model.Modal.Equals(ModalDisplay.NoModal)) {
                    var node = datasetModel.ViewState.wbsActivityUnificationTree.rowDirectory.rawArrayUnsafe[rowIdx];
                    // An ActivityId of int.MinValue marks a row with no activity, which yields
                    // ValueNone instead of a GoTo message.
                    if (node.ActivityId != int.MinValue) {
                        return FSharpValueOption<Msg>.NewValueSome(Msg.NewGoToGanttActivity(FSharpValueOption<int>.NewValueSome(node.ActivityId), ActivityFocusBehavior.ZoomToBar));
                    }
                    return FSharpValueOption<Msg>.ValueNone;
                }
                return FSharpValueOption<Msg>.ValueNone;
            }

            internal static readonly GoToActivityByRow Instance = new GoToActivityByRow();
        }

        /// <summary>
        /// The type test is the only gate: there is no modal check here, unlike the navigation
        /// commands. The parameter is handed on still typed as object; anything else gives NoOp.
        /// </summary>
        [Serializable]
        internal sealed class SetCurrentInstant : OptimizedClosures.FSharpFunc<object, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal SetCurrentInstant() {
            }

            public override Msg Invoke(object param, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var datasetModel = modelAndDataset.Item2;
                if (param is SetCurrentInstantParameter) {
                    return handleSetCurrentInstantRequested(param, datasetModel, null);
                }
                return Msg.NoOp;
            }

            internal static readonly SetCurrentInstant Instance = new SetCurrentInstant();
        }

        /// <summary>
        /// Same gate as SetCurrentInstant, but the handler also receives the Model, not only the
        /// dataset.
        /// </summary>
        [Serializable]
        internal sealed class MoveCurrentInstant : OptimizedClosures.FSharpFunc<object, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, Msg>
        {
            [DebuggerNonUserCode]
            internal MoveCurrentInstant() {
            }

            public override Msg Invoke(object param, Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                var model = modelAndDataset.Item1;
                var datasetModel = modelAndDataset.Item2;
                if (param is MoveCurrentInstantParameter) {
                    return handleMoveCurrentInstantRequested(param, model, datasetModel, null);
                }
                return Msg.NoOp;
            }

            internal static readonly MoveCurrentInstant Instance = new MoveCurrentInstant();
        }

        /// <summary>
        /// Reads the render inputs from the dataset's Network part rather than from the Gantt view
        /// state.
        /// </summary>
        [Serializable]
        internal sealed class GetNetworkRenderInputs : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, NetworkRenderInputs>
        {
            [DebuggerNonUserCode]
            internal GetNetworkRenderInputs() {
            }

            public override NetworkRenderInputs Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return modelAndDataset.Item2.Network.RenderInputs;
            }

            internal static readonly GetNetworkRenderInputs Instance = new GetNetworkRenderInputs();
        }

        /// <summary>
        /// Ignores its input and returns the same labelModes array on every call, so callers share
        /// one array instance.
        /// </summary>
        [Serializable]
        internal sealed class GetLabelModes : FSharpFunc<Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>>, LabelsMode[]>
        {
            [DebuggerNonUserCode]
            internal GetLabelModes() {
            }

            public override LabelsMode[] Invoke(Tuple<Model, Annotations.DatasetModel<Gantt.GanttViewState>> modelAndDataset) {
                return labelModes;
            }

            internal static readonly GetLabelModes Instance = new GetLabelModes();
        }

        [Serializable]
        internal sealed partial class LabelsModeIsSelected : FSharpFunc<LabelsMode, bool>
        {
            /// <summary>
            /// Unlike the singletons above, this function is built per dataset model and keeps the
            /// dataset model it was constructed with in this field.
            /// </summary>
            public Annotations.DatasetModel<Gantt.GanttViewState> datasetModel;

            [DebuggerNonUserCode]
            internal LabelsModeIsSelected(Annotations.DatasetModel<Gantt.GanttViewState> datasetModel) {
                this.datasetModel = datasetModel;
            }
        }
    }
}
