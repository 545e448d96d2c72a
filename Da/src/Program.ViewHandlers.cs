/*
 * Turns clicks and requests from report and Gantt controls into messages for the update loop,
 * either as one `Msg`, a `CompoundMsg` whose parts run in listed order, or `Msg.NoOp` when there
 * is nothing to do. Several handlers read the loaded report section or the current instant from
 * `model.Dataset`. The two current-instant handlers share the same steps: restrict or look up the
 * timeline node, then skip the message when node and instant are unchanged.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Controls;
using Da.Shared;
using Da.Views;
using Annotations;
using static Da.Gantt;
using static Da.Report;
using Drarotro.Scheduling;

namespace Da
{

public static partial class Program
{
public static AnnotationPage emptyAnnotationPage => AnnotationPageDefaults.empty;

	/// <summary>
	/// Reads `activity.Item` directly, so callers pass `ValueSome`. In the find picker the click
	/// sets the activity to find, and in the Gantt view it jumps straight to it. From any other
	/// screen it switches to the Gantt, selects the node for the loaded report period, then goes to
	/// the activity.
	/// </summary>
	internal static Msg handleBtnActivityOnGanttClick(Model model, DatasetModel<GanttViewState> datasetModel, ActivateActivityCommandOptions options, FSharpValueOption<int> activity, Unit unitVar) {
		int activityIdx = activity.Item;
		switch (model.Gui.Tag) {
		case Gui.Tags.findPicker:
			return Msg.NewSetActivityToFind(FSharpValueOption<ElementHandle>.NewValueSome(activityHandle(datasetModel.Partitioned, activityIdx)), true);
		case Gui.Tags.gantt:
			return Msg.NewGoToGanttActivity(FSharpValueOption<int>.NewValueSome(activityIdx), options.focusBehavior);
		}
		FSharpValueOption<DatasetModel<GanttViewState>> dataset = model.Dataset;
		if (dataset.IsNone) {
			return Msg.NoOp;
		}
		DatasetModel<GanttViewState> loaded = dataset.Value;
		// Only a `Period` section maps onto a timeline period root; any other section kind, like a
		// missing dataset, yields `NoOp`.
		LoadedReportSection section = loaded.Report.sections.rawArrayUnsafe[loaded.Report.loadedSection];
		if (!(section is LoadedReportSection.Period period)) {
			return Msg.NoOp;
		}
		int periodIdx = period.item;
		TimelineNode root = loaded.Partitioned.timeline.periodRoots.rawArrayUnsafe[periodIdx];
		int periodStart = root.startInstant;
		// Screen and timeline node are chosen before `GoToGanttActivity`, so the activity is
		// located within the period that starts at `periodStart`.
		return Msg.NewCompoundMsg(ListModule.OfArray(new[] {
			Msg.NewSelectScreen(Screen.Gantt),
			Msg.NewSelectTimelineNode(FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, SuperListBoxSelectionOffsetMode>>.NewValueSome(new TimelineNodeSelection<FSharpValueOption<int>, bool, int, SuperListBoxSelectionOffsetMode>(FSharpValueOption<int>.NewValueSome(periodStart), false, root.idx, SuperListBoxSelectionOffsetMode.SelectNodeWith_startTime))),
			Msg.NewGoToGanttActivity(FSharpValueOption<int>.NewValueSome(activityIdx), options.focusBehavior)
		}));
	}



	/// <summary>
	/// `param` is a boxed report section index; only `Period` sections with at least one event node
	/// produce a selection.
	/// </summary>
	internal static Msg handleBtnGoToLastInstantWithActivityClick(object param, Model model, Unit unitVar) {
		int sectionIdx = (int)param;
		FSharpValueOption<DatasetModel<GanttViewState>> dataset = model.Dataset;
		if (dataset.IsNone) {
			return Msg.NoOp;
		}
		DatasetModel<GanttViewState> loaded = dataset.Value;
		LoadedReportSection section = loaded.Report.sections.rawArrayUnsafe[sectionIdx];
		if (!(section is LoadedReportSection.Period period)) {
			return Msg.NoOp;
		}
		int reportPeriodSectionIdx = period.item;
		TimelineNode[] eventNodes = loaded.Partitioned.timeline.timelineEventNodesByPeriod.rawArrayUnsafe[reportPeriodSectionIdx].eventNodes;
		if (eventNodes.Length == 0) {
			return Msg.NoOp;
		}
		// Only the first event node of the period is used, and it must be a
		// `ScheduleRevisedEvent`; any other node type throws.
		TimelineNode node = eventNodes[0];
		if (node.ty is TimelineNodeType.ScheduleRevisedEvent revised) {
			ScheduleRevisedEventProps props = revised.item;
			// Selects that schedule's finish instant with the end-time mode, instead of the
			// start-time mode used for period starts.
			return Msg.NewCompoundMsg(ListModule.OfArray(new[] {
				Msg.NewSelectScreen(Screen.Gantt),
				Msg.NewSelectTimelineNode(FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, SuperListBoxSelectionOffsetMode>>.NewValueSome(new TimelineNodeSelection<FSharpValueOption<int>, bool, int, SuperListBoxSelectionOffsetMode>(FSharpValueOption<int>.NewValueSome(props.schedule.finishInstant), true, node.idx, SuperListBoxSelectionOffsetMode.SelectNodeWith_endTime_minInterval)))
			}));
		}
		throw new Exception("impossible");
	}


	/// <summary>
	/// With `restrictedToCurrentInterval` and a current node, the instant is clamped into that
	/// node's interval. For example, with interval 100 to 200 a request for 250 becomes 200 and a
	/// request for 50 becomes 100. Otherwise the node is looked up from the unclamped instant.
	/// </summary>
	internal static Msg handleSetCurrentInstantRequested(object param, DatasetModel<GanttViewState> dataset, Unit unitVar) {
		SetCurrentInstantParameter req = (SetCurrentInstantParameter)param;
		FSharpValueOption<TimelineNodePtr> current = dataset.CurrentInstant;
		TimelineNode newNode;
		int instant;
		if (req.restrictedToCurrentInterval && current.IsSome) {
			TimelineNode node = current.Value.Node;
			int notBeforeStart = Math.Max(req.instant, TimelineModule.getStartInstant(node));
			instant = Math.Min(notBeforeStart, TimelineModule.getFinishInstant(node));
			newNode = node;
		} else {
			newNode = getNodeFromCurrentInstant<GanttViewState>(dataset, req.instant);
			instant = req.instant;
		}
		// An unchanged node index and instant return `NoOp`, so no redundant selection message is
		// sent.
		if (current.IsSome && current.Value.nodeIdx == newNode.idx && current.Value.instant == instant) {
			return Msg.NoOp;
		}
		return Msg.NewSelectTimelineNode(FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, SuperListBoxSelectionOffsetMode>>.NewValueSome(new TimelineNodeSelection<FSharpValueOption<int>, bool, int, SuperListBoxSelectionOffsetMode>(FSharpValueOption<int>.NewValueSome(instant), false, newNode.idx, SuperListBoxSelectionOffsetMode.SelectNodePreservingOffset_byInterval)));
	}


	/// <summary>
	/// Moves the current time one day, hour or minute forward or back. It converts the result to
	/// minutes from the dataset base date, which may be negative, and clamps that to the Gantt
	/// session's current-instant bounds. It then applies the same interval restriction and
	/// no-change check as `handleSetCurrentInstantRequested`.
	/// </summary>
	internal static Msg handleMoveCurrentInstantRequested(object param, Model model, DatasetModel<GanttViewState> dataset, Unit unitVar) {
		MoveCurrentInstantParameter req = (MoveCurrentInstantParameter)param;
		double step = req.goBackward ? -1.0 : 1.0;
		DateTime currentTime = dataset.CurrentTime;
		DateTime time;
		switch (req.unit) {
		case MoveCurrentInstantUnit.Day:
			time = currentTime.AddDays(step);
			break;
		case MoveCurrentInstantUnit.Hour:
			time = currentTime.AddHours(step);
			break;
		case MoveCurrentInstantUnit.Minute:
			time = currentTime.AddMinutes(step);
			break;
		default:
			throw new Exception("impossible");
		}
		int minute = Calendars.dateTimeToMinForPotentialNegative(dataset.Partitioned.dataset.baseDate, time);
		// Reads `SessionParams.Value` directly, so a Gantt session is expected to exist here.
		GanttControlSessionParams sessionParams = model.GanttControl.SessionParams.Value;
		CoordinateInterval bounds = sessionParams.currentInstantBounds;
		int start = (int)bounds.Start;
		int finish = (int)bounds.Finish;
		// Clamp example: with bounds 0 to 1440, moving one hour forward from minute 1430 gives
		// 1490, which becomes 1440.
		int newInstant = Math.Max(start, Math.Min(finish, minute));
		FSharpValueOption<TimelineNodePtr> current = dataset.CurrentInstant;
		TimelineNode newNode;
		int instant;
		if (req.restrictedToCurrentInterval && current.IsSome) {
			TimelineNode node = current.Value.Node;
			int notBeforeStart = Math.Max(newInstant, TimelineModule.getStartInstant(node));
			instant = Math.Min(notBeforeStart, TimelineModule.getFinishInstant(node));
			newNode = node;
		} else {
			newNode = getNodeFromCurrentInstant<GanttViewState>(dataset, newInstant);
			instant = newInstant;
		}
		if (current.IsSome && current.Value.nodeIdx == newNode.idx && current.Value.instant == instant) {
			return Msg.NoOp;
		}
		return Msg.NewSelectTimelineNode(FSharpValueOption<TimelineNodeSelection<FSharpValueOption<int>, bool, int, SuperListBoxSelectionOffsetMode>>.NewValueSome(new TimelineNodeSelection<FSharpValueOption<int>, bool, int, SuperListBoxSelectionOffsetMode>(FSharpValueOption<int>.NewValueSome(instant), false, newNode.idx, SuperListBoxSelectionOffsetMode.SelectNodePreservingOffset_byInterval)));
	}
}
}
