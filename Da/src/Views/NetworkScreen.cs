/*
 * The Network screen: the activities of the simulation at the current instant as a tree of nodes
 * from the target's drivers back through their predecessors (a node's predecessors show when it
 * is expanded), labelled by LabelsMode and coloured by ColorsMode, the legend pane, the partition
 * scheme; a click selects a node, expanding or collapsing it toggles its expansion
 * (SelectNetworkNode); the focused and highlighted vertices of Network.View.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Da.Shared;
using Drarotro.Scheduling;
using Model = Da.Program.Model;
using Msg = Da.Program.Msg;
using DatasetModel = Annotations.DatasetModel<Da.Gantt.GanttViewState>;

namespace Da.Views
{
    /// <summary>
    /// Rebuilds a tree of activities from the schedule at the current instant whenever the dataset
    /// or the render inputs change, or when the view controller reports a change. It sends messages
    /// for option changes and node clicks.
    /// </summary>
    public class NetworkScreen : DockPanel
    {
        readonly Action<Msg> send;
        readonly ComboBox labels = new ComboBox();
        readonly ComboBox colors = new ComboBox { ItemsSource = Enum.GetValues<ColorsMode>() };
        readonly ComboBox scheme = new ComboBox { ItemsSource = Enum.GetValues<TimelinePartitionScheme>() };
        readonly CheckBox legendExpanded = new CheckBox { Content = "Legend", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
        readonly TextBlock legend = new TextBlock { Margin = new Thickness(8) };
        readonly TreeView tree = new TreeView();
        readonly PaneHost legendPane;
        /// <summary>
        /// The controller whose Changed event is subscribed; it is replaced, and a new subscription
        /// added, when the dataset holds a different one.
        /// </summary>
        NetworkViewController view;
        Model model;
        DatasetModel dataset;
        (DatasetModel, NetworkRenderInputs) drawn;
        /// <summary>
        /// Set while options or the tree are changed in code, so their handlers do not send
        /// messages.
        /// </summary>
        bool drawing;

        public NetworkScreen(Action<Msg> send)
        {
            this.send = send;
            labels.SelectionChanged += (_, _) => { if (!drawing && labels.SelectedItem is LabelsMode mode) send(Msg.NewSetLabelsMode(mode)); };
            colors.SelectionChanged += (_, _) => { if (!drawing && colors.SelectedItem is ColorsMode mode) send(Msg.NewSetColorsMode(mode)); };
            scheme.SelectionChanged += (_, _) => { if (!drawing && scheme.SelectedItem is TimelinePartitionScheme chosen) send(Msg.NewSetPartitionScheme(chosen)); };
            legendExpanded.Click += (_, _) => send(Msg.NewSetIsLegendPaneExpanded(legendExpanded.IsChecked == true));
            var options = Ui.Row(new Label { Content = "Labels" }, labels, new Label { Content = "Colours" }, colors, new Label { Content = "Periods by" }, scheme, legendExpanded);
            // The legend pane uses pane setting 3 and size 200, with the tree as its other
            // content.
            legendPane = new PaneHost(Program.paneSettings[3], legend, tree, 200, (panes, setting, state) => send(Msg.NewUpdatePanes(panes, setting, state)));
            SetDock(options, Dock.Top);
            Children.Add(options);
            Children.Add(legendPane);
        }

        public void Update(Model newModel, DatasetModel newDataset)
        {
            model = newModel;
            dataset = newDataset;
            var modelAndDataset = Tuple.Create(model, dataset);
            var inputs = Program.GetNetworkRenderInputs.Instance.Invoke(modelAndDataset);
            drawing = true;
            // The label modes are read only on the first Update, and later datasets keep that
            // list.
            labels.ItemsSource ??= Program.GetLabelModes.Instance.Invoke(modelAndDataset);
            labels.SelectedItem = inputs.labelsMode;
            colors.SelectedItem = inputs.colorsMode;
            scheme.SelectedItem = inputs.partitionScheme;
            drawing = false;
            // Set after drawing is cleared; this is harmless because the check box sends only on
            // Click, which setting IsChecked in code does not raise.
            legendExpanded.IsChecked = dataset.Network.IsLegendPaneExpanded;
            legendPane.Update(model.Panes);
            legend.Visibility = dataset.Network.IsLegendPaneExpanded ? Visibility.Visible : Visibility.Collapsed;
            // The texts match the two colourings used by color in Draw.
            legend.Text = inputs.colorsMode == ColorsMode.Criticality
                ? "Red: critical\nOrange: near-critical\nGrey: not critical"
                : "Dark grey: complete\nGreen: in progress\nBlue: not started";
            if (view != dataset.Network.View)
            {
                view = dataset.Network.View;
                // The subscription redraws the tree through Ui.OnUiThread, for example when the
                // focused or highlighted vertex changes.
                view.Changed += (_, _) => Ui.OnUiThread(this, Draw);
            }
            if (!ReferenceEquals(drawn.Item1, dataset) || !ReferenceEquals(drawn.Item2, inputs)) Draw();
        }

        void Draw()
        {
            var inputs = dataset.Network.RenderInputs;
            drawn = (dataset, inputs);
            var partitioned = dataset.Partitioned;
            // With no current instant, the schedule is taken at event 0 at the first node's start,
            // which needs at least one timeline node.
            var instantPtr = dataset.CurrentInstant.IsSome ? TimelineModule.convertToEventPtr(dataset.CurrentInstant.Value) : new TimelineEventPtr(0, partitioned.timeline.nodes[0].startInstant);
            var state = DelayCalculation.scheduleAt(dataset.Cache, partitioned, TimelineModule.convertToSimPtr(partitioned.timeline, instantPtr));
            var network = partitioned.dataset.schedule.data.network;
            var acts = state.inputs.activities.rawArrayUnsafe;
            // The actual finish if one is recorded (int.MaxValue means none); otherwise, the
            // remaining early finish from the forward pass.
            int finish(int a) => acts[a].actualFinish < int.MaxValue ? acts[a].actualFinish : state.forwardPassOutput.actRemEarlyFinishes.rawArrayUnsafe[a];
            // Maps each successor to its predecessors; an activity with no predecessors gets an
            // empty sequence.
            var preds = network.rels.rawArrayUnsafe.ToLookup(rel => rel.succId, rel => rel.predId);
            int[] roots;
            // The roots are the backward-pass target activity if one is set; otherwise, every
            // activity whose finite finish is the latest. For finishes of 100, 250 and 250, both
            // activities at 250 are roots; if there is no finite finish, there are no roots.
            if (dataset.Simulation.BackwardPassTarget is Engine.BackwardPassTarget.Activity target) roots = new[] { target.Item };
            else
            {
                var finishes = Enumerable.Range(0, acts.Length).Where(a => finish(a) < int.MaxValue).ToArray();
                var last = finishes.Length == 0 ? 0 : finishes.Max(finish);
                roots = finishes.Where(a => finish(a) == last).ToArray();
            }
            var backward = state.backwardPassOutput;
            // The threshold is converted from hours to minutes: 1.5 hours gives 90.
            var nearCritical = (int)Math.Round(dataset.Simulation.NearCriticalThresholdHours * 60);
            // Criticality: red if the start or the finish is weakly critical, orange if the
            // smaller total float is at most the threshold, grey otherwise. Progress: dark grey if
            // finished, green if started, steel blue otherwise.
            Brush color(int a) => inputs.colorsMode == ColorsMode.Criticality
                ? backward.actStartIsWeaklyCritical.rawArrayUnsafe[a] || backward.actFinishIsWeaklyCritical.rawArrayUnsafe[a] ? Brushes.Red
                    : Math.Min(backward.actStartTotalFloats.rawArrayUnsafe[a], backward.actFinishTotalFloats.rawArrayUnsafe[a]) <= nearCritical ? Brushes.Orange : Brushes.Gray
                : acts[a].actualFinish < int.MaxValue ? Brushes.DimGray : acts[a].actualStart < int.MaxValue ? Brushes.Green : Brushes.SteelBlue;
            string label(int a) => inputs.labelsMode switch
            {
                LabelsMode.ActivityId => network.activityCodes.rawArrayUnsafe[a],
                LabelsMode.ActivityName => network.names.rawArrayUnsafe[state.inputs.activityNames.rawArrayUnsafe[a]],
                _ => "",
            };
            TreeViewItem focused = null;
            // Builds one item and, if it is expanded, its predecessors recursively. "above" holds
            // the activities on the path from the root, so a cycle stops instead of recursing
            // forever.
            TreeViewItem node(int a, HashSet<int> above)
            {
                var expanded = inputs.expandedNodes.Contains(a);
                var item = new TreeViewItem
                {
                    Header = new Border { Background = color(a), Padding = new Thickness(6, 2, 6, 2), Child = new TextBlock { Text = label(a), Foreground = Brushes.White, MinWidth = 24 },
                        BorderBrush = view.HighlightedVertex.IsSome && view.HighlightedVertex.Value == a ? Brushes.Yellow : Brushes.Transparent, BorderThickness = new Thickness(3) },
                    IsExpanded = expanded,
                    IsSelected = inputs.selectedNode.IsSome && inputs.selectedNode.Value == a,
                    Tag = a,
                };
                if (view.FocusedVertex.IsSome && view.FocusedVertex.Value == a) focused = item;
                var below = preds[a].Where(p => !above.Contains(p)).Distinct().ToArray();
                if (expanded) foreach (var p in below) item.Items.Add(node(p, new HashSet<int>(above) { a }));
                else if (below.Length > 0) item.Items.Add(new TreeViewItem());
                // The OriginalSource check skips Expanded, Collapsed and Selected events that
                // bubble up from child items.
                item.Expanded += (_, e) => { if (!drawing && e.OriginalSource == item) send(Msg.NewSelectNetworkNode(NodeClickType.ToggleExpansion, a)); };
                item.Collapsed += (_, e) => { if (!drawing && e.OriginalSource == item) send(Msg.NewSelectNetworkNode(NodeClickType.ToggleExpansion, a)); };
                // A double click on the node shows the activity on the Gantt.
                ((Border)item.Header).MouseLeftButtonDown += (_, e) =>
                {
                    if (e.ClickCount == 2)
                        send(Msg.NewCompoundMsg(new[] { Msg.NewSelectScreen(Screen.Gantt), Msg.NewSelectActivity(new SelectActivityArgs(a, Screen.Gantt)) }));
                };
                item.Selected += (_, e) => { if (!drawing && e.OriginalSource == item) send(Msg.NewSelectNetworkNode(NodeClickType.Select, a)); };
                return item;
            }
            // Messages are suppressed while the tree is rebuilt and the items' selection and
            // expansion states are applied.
            drawing = true;
            tree.Items.Clear();
            foreach (var root in roots) tree.Items.Add(node(root, new HashSet<int>()));
            // After the rebuild, the focused vertex's item, if any, is scrolled into view.
            focused?.BringIntoView();
            drawing = false;
        }
    }
}
