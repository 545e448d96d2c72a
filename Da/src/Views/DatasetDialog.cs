/*
 * The dataset dialog over DatasetManagement.OpenProjectModel: the XER files and folders as a tree
 * of nodes with their active flags and errors (browse, drop, remove), the dataset's name, the
 * stored datasets with their search (open, quick load, remove), load, the unaligned-activities
 * and RDA lists with submit and cancel, the busy message, and the XER catalog wizard's window.
 * Every user action dispatches a DatasetManagement.Msg; Update draws each new model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Controls;
using Da.Shared;
using Msg = Da.DatasetManagement.Msg;

namespace Da.Views
{
    /// <summary>
    /// Window over DatasetManagement.OpenProjectModel in which every control only dispatches a Msg
    /// and Update redraws from each new model; the main column and the confirm column are shown one
    /// at a time, depending on whether the model holds an unaligned-activities or RDA list.
    /// </summary>
    public class DatasetDialog : ModalWindow
    {
        readonly Action<Msg> dispatch;
        readonly TreeView nodes = new TreeView { Height = 260 };
        readonly TextBox name = new TextBox { Width = 400 };
        readonly TextBlock stats = new TextBlock();
        readonly TextBlock busy = new TextBlock { Foreground = Brushes.DarkBlue };
        readonly SuperSearchBox search = new SuperSearchBox { Width = 300 };
        readonly ContentControl storedDatasets = new ContentControl { Height = 180 };
        readonly StackPanel main;
        readonly ListBox confirmItems = new ListBox { Height = 360 };
        readonly TextBlock confirmTitle = new TextBlock { FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap };
        readonly CheckBox align = new CheckBox { Content = "Align these activities to whole hours" };
        readonly StackPanel confirm;
        /// <summary>
        /// Rebuilt by Update whenever the model's storedDatasetsListBoxController reference
        /// changes, so it stays null until the first Update.
        /// </summary>
        SuperListBox storedList;
        /// <summary>
        /// The model last passed to Update; it is null before the first call, which is why the
        /// event handlers test it before use.
        /// </summary>
        DatasetManagement.OpenProjectModel model;
        /// <summary>
        /// Non-null exactly while the drawn model's xerCatalogModel is Some; Update opens and
        /// closes it to keep that pairing.
        /// </summary>
        XerCatalogWindow catalogWindow;

        /// <summary>
        /// A user's close goes through ModalWindow's Closing handler, which cancels it and
        /// dispatches CancelDialog; the window really closes only through CloseFromModel.
        /// </summary>
        public DatasetDialog(Action<Msg> dispatch) : base("Open dataset", () => dispatch(Msg.CancelDialog))
        {
            this.dispatch = dispatch;
            // ModalWindow's constructor sets SizeToContent.WidthAndHeight; switching it back to
            // Manual lets the fixed 760 by 820 size below take effect.
            SizeToContent = SizeToContent.Manual;
            Width = 760;
            Height = 820;
            AllowDrop = true;
            Drop += (_, e) =>
            {
                // Only a file-drop payload, an array of paths, is dispatched; any other dragged
                // data is ignored.
                if (e.Data.GetData(DataFormats.FileDrop) is string[] paths) dispatch(Msg.NewDropFiles(paths));
            };
            name.TextChanged += (_, _) =>
            {
                // Update itself writes name.Text, which raises TextChanged; comparing with the
                // model's name stops that write from being dispatched back as a user edit.
                if (model != null && name.Text != model.analysisSetName) dispatch(Msg.NewUpdateAnalysisSetName(name.Text));
            };
            // Search results narrow the current stored list to the matched ids; before the first
            // Update there is no list and the match is dropped.
            search.Matched += ids => storedList?.ShowOnly(ids);
            align.Click += (_, _) => dispatch(Msg.NewSetShouldAlignActivities(align.IsChecked == true));

            main = Ui.Column(
                Ui.Row(Ui.Button("Add XER files...", () => dispatch(Msg.BrowseForFiles)),
                    Ui.Button("Add a folder...", () => dispatch(Msg.BrowseForFolder)),
                    Ui.Button("New dataset", () => dispatch(Msg.OpenNewDataset)),
                    Ui.Button("XER catalog...", () => dispatch(Msg.ShowExportXerCatalogDialog))),
                new TextBlock { Text = "Files (or drop them here); uncheck the snapshots to leave out" },
                nodes,
                stats,
                Ui.Row(new Label { Content = "Dataset name" }, name),
                new TextBlock { Text = "Stored datasets", FontWeight = FontWeights.Bold, Margin = new Thickness(0, 8, 0, 0) },
                Ui.Row(new Label { Content = "Search" }, search),
                storedDatasets,
                Ui.Row(Ui.Button("Load the selected one", () => dispatch(Msg.RequestQuickLoad)),
                    Ui.Button("Remove the selected one", () =>
                    {
                        // The id comes from the model's controller selection rather than from the
                        // list box; with nothing selected no message is sent.
                        if (model?.storedDatasetsListBoxController.Rows.SelectedId is int id) dispatch(Msg.NewRemoveStoredDataset(id));
                    })),
                Ui.Row(Ui.Button("Load", () => dispatch(Msg.LoadDataset)), Ui.Button("Cancel", () => dispatch(Msg.CancelDialog))));
            // Continue and Cancel pick the unaligned-activities messages when that list is Some
            // and the RDA messages otherwise, the same priority Update uses to choose which list
            // to show.
            confirm = Ui.Column(confirmTitle, align, confirmItems,
                Ui.Row(Ui.Button("Continue", () => dispatch(model.unalignedActivityItems.IsSome ? Msg.SubmitUnalignedActivities : Msg.SubmitRdaConversion)),
                    Ui.Button("Cancel", () => dispatch(model.unalignedActivityItems.IsSome ? Msg.CancelUnalignedActivities : Msg.CancelRdaConversion))));
            // With DockPanel's default last-child fill, busy and main are stacked at the top and
            // confirm takes the remaining space.
            Content = new DockPanel { Margin = new Thickness(8), Children = { busy, main, confirm } };
            DockPanel.SetDock(busy, Dock.Top);
            DockPanel.SetDock(main, Dock.Top);
        }

        /// <summary>Draws the model.</summary>
        public void Update(DatasetManagement.OpenProjectModel newModel)
        {
            // The previous model is kept so the expensive parts below are rebuilt only when their
            // source references change.
            var previous = model;
            model = newModel;
            // The first Update always builds the list; later ones rebuild it only when the
            // controller object is replaced, so selection and scroll survive ordinary redraws.
            if (previous == null || previous.storedDatasetsListBoxController != model.storedDatasetsListBoxController)
            {
                storedList = new SuperListBox(model.storedDatasetsListBoxController.Rows,
                    item => item.data is DatasetManagement.StoredDataset dataset ? $"{dataset.name}   (last loaded {dataset.lastLoad:g})" : Ui.TextOf(item.data));
                storedList.RowPicked += id => dispatch(Msg.NewOpenStoredDataset(id));
                // Activating a row, such as a double-click, asks for a quick load of the stored
                // dataset rather than just opening it.
                storedList.RowActivated += _ => dispatch(Msg.RequestQuickLoad);
                storedDatasets.Content = storedList;
            }
            search.Provider = model.storedDatasetsSearchProvider;
            // NodeItem reads the inactive set and both error maps, so a change to any of them, not
            // just to the roots, rebuilds the whole tree.
            if (previous == null || previous.rootNodes != model.rootNodes || previous.inactiveNodes != model.inactiveNodes
                || previous.storageErrors != model.storageErrors || previous.dataErrors != model.dataErrors)
            {
                nodes.Items.Clear();
                foreach (var node in model.rootNodes) nodes.Items.Add(NodeItem(node));
            }
            // Writing only on a difference avoids raising TextChanged and resetting the box while
            // the user types the same text the model already holds.
            if (name.Text != model.analysisSetName) name.Text = model.analysisSetName;
            stats.Text = $"{model.nodeStats.numFiles} files, {model.nodeStats.numActiveSnapshots} of {model.nodeStats.numSnapshots} snapshots active";
            // A message such as "Reading" is shown as "Reading..."; no message clears the line.
            busy.Text = model.processingMessage == null ? "" : model.processingMessage.Value + "...";
            // The whole main column is disabled while the model is busy, so no second action can
            // be dispatched meanwhile.
            main.IsEnabled = !model.isBusy;

            // The unaligned-activities list takes priority over the RDA list; null means neither
            // is pending and the main column is shown.
            var items = model.unalignedActivityItems.IsSome ? model.unalignedActivityItems.Value
                : model.rdaConversionItems.IsSome ? model.rdaConversionItems.Value : null;
            main.Visibility = items == null ? Visibility.Visible : Visibility.Collapsed;
            confirm.Visibility = items == null ? Visibility.Collapsed : Visibility.Visible;
            align.Visibility = model.unalignedActivityItems.IsSome ? Visibility.Visible : Visibility.Collapsed;
            align.IsChecked = model.alignActivities;
            confirmTitle.Text = model.unalignedActivityItems.IsSome
                ? "These snapshots hold activities whose actual dates or remaining durations are not on whole hours."
                : "These snapshots hold resource dependent activities, which will be converted to task dependent ones.";
            // ItemsSource is rebuilt only when the list object differs from the one the previous
            // model would have shown, chosen with the same priority.
            if (items != null && (previous == null || !ReferenceEquals(items, previous.unalignedActivityItems.IsSome ? previous.unalignedActivityItems.Value : previous.rdaConversionItems.IsSome ? previous.rdaConversionItems.Value : null)))
                confirmItems.ItemsSource = items.Select(ConfirmRow).ToList();

            // The wizard window is created once when the model gains a catalog model and closed
            // through CloseFromModel when it loses one, so its own Closing check does not cancel
            // the close.
            if (model.xerCatalogModel.IsSome && catalogWindow == null)
            {
                catalogWindow = new XerCatalogWindow(model.xerCatalogModel.Value, () => dispatch(Msg.CloseExportXerCatalogDialog)) { Owner = this };
                catalogWindow.Show();
            }
            else if (model.xerCatalogModel.IsNone && catalogWindow != null)
            {
                catalogWindow.CloseFromModel();
                catalogWindow = null;
            }
        }

        /// <summary>Closes the dialog (and its wizard) when the program no longer shows it.</summary>
        public override void CloseFromModel()
        {
            // The wizard is closed first so it does not outlive its owner; base.CloseFromModel
            // sets the flag that lets the Closing handler pass.
            catalogWindow?.CloseFromModel();
            base.CloseFromModel();
        }

        /// <summary>A row of the unaligned-activities or RDA list: a snapshot's header, an activity, or the count of those not shown.</summary>
        static TextBlock ConfirmRow(SuperListBoxItem item) => item.overrideTemplateIdx switch
        {
            0 => new TextBlock { Text = Ui.TextOf(item.data), FontWeight = FontWeights.Bold, Margin = new Thickness(0, 6, 0, 0) },
            1 => new TextBlock { Text = Ui.TextOf(item.data), Margin = new Thickness(16, 0, 0, 0) },
            _ => new TextBlock { Text = $"... and {item.data} more", Margin = new Thickness(16, 0, 0, 0), FontStyle = FontStyles.Italic },
        };

        /// <summary>
        /// Builds one tree item for a node and, recursively, for all its children, reading the
        /// current model's inactive set and errors.
        /// </summary>
        TreeViewItem NodeItem(IOpenedDatasetNode node)
        {
            // A node starts checked unless its id is in inactiveNodes.
            var check = new CheckBox { IsChecked = !model.inactiveNodes.Contains(node.id), VerticalAlignment = VerticalAlignment.Center };
            // By the time Click fires the box has already toggled, so IsChecked is the new state;
            // snapshots and other nodes use different messages.
            check.Click += (_, _) => dispatch(node is OpenedSnapshotNode
                ? Msg.NewSetSnapshotIsActive(node.id, check.IsChecked == true)
                : Msg.NewSetNodeIsActive(node.id, check.IsChecked == true));
            var header = Ui.Row(check, new TextBlock
            {
                Text = node is OpenedSnapshotNode snapshot ? $"{snapshot.projectCode}   {snapshot.projectName}   data date {snapshot.dataDate:d}" : node.name,
                Margin = new Thickness(4, 0, 4, 0),
            });
            // Only file and folder nodes get a Remove button; snapshots are left out by unchecking
            // them instead.
            if (node is not OpenedSnapshotNode) header.Children.Add(Ui.Button("Remove", () => dispatch(Msg.NewRemoveNode(node.id))));
            // A storage error is shown in preference to a data error for the same node; Item2 of
            // the found pair is the text displayed.
            var error = model.storageErrors.TryFind(node.id) ?? model.dataErrors.TryFind(node.id);
            if (error != null) header.Children.Add(new TextBlock { Text = error.Value.Item2, Foreground = Brushes.Red });
            // File nodes start collapsed, hiding their snapshots, while every other node starts
            // expanded.
            var item = new TreeViewItem { Header = header, IsExpanded = node is not OpenedFileNode };
            foreach (var child in node.children) item.Items.Add(NodeItem(child));
            return item;
        }
    }
}
