/*
 * The XER catalog wizard's window over XerCatalog.ExportXerCatalogVM: bound to its properties and
 * commands. Step 1 the folder of XERs, step 2 the workbook path, step 3 the milestones to put in
 * the catalog; the progress, result and the proceed and cancel buttons below.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Da.Views
{
    /// <summary>
    /// A ModalWindow whose controls all bind by name to the view-model. Steps 2 and 3 show or hide
    /// with its IsStep2Visible and IsStep3Visible, and the buttons run its commands.
    /// </summary>
    public class XerCatalogWindow : ModalWindow
    {
        /// <summary>closeDialog closes the wizard in the model; a close while the VM is busy cancels its work first.</summary>
        public XerCatalogWindow(XerCatalog.ExportXerCatalogVM vm, Action closeDialog) : base("XER catalog", () => { if (vm.TryClose()) closeDialog(); })
        {
            // Every Ui.Bound path below resolves against vm through this inherited DataContext.
            DataContext = vm;
            // Manual sizing keeps the window at 900 by 760 instead of letting it grow with the
            // table.
            SizeToContent = SizeToContent.Manual;
            Width = 900;
            Height = 760;

            var step1 = Ui.Column(
                new TextBlock { Text = "1. The folder of XER files", FontWeight = FontWeights.Bold },
                Ui.Row(Ui.Bound(new TextBox { Width = 600 }, TextBox.TextProperty, "XerDirectory", BindingMode.TwoWay),
                    Ui.Button("Browse...", vm.BrowseXerDirectoryCommand)),
                Ui.Bound(new CheckBox { Content = "Include sub-folders" }, CheckBox.IsCheckedProperty, "IncludeSubDirectories", BindingMode.TwoWay));

            // BooleanToVisibilityConverter collapses step 2 while IsStep2Visible is false.
            var step2 = Ui.Bound(Ui.Column(
                new TextBlock { Text = "2. The catalog workbook", FontWeight = FontWeights.Bold },
                Ui.Row(Ui.Bound(new TextBox { Width = 600 }, TextBox.TextProperty, "ExportPath", BindingMode.TwoWay),
                    Ui.Button("Browse...", vm.BrowseExportPathCommand)),
                Ui.Bound(new CheckBox { Content = "Open the catalog when it is written" }, CheckBox.IsCheckedProperty, "AutoOpen", BindingMode.TwoWay)),
                VisibilityProperty, "IsStep2Visible", converter: Ui.Visible);

            var search = new SuperSearchBox { Width = 300 };
            var table = new SuperGridBox(vm.MilestoneTableController) { Height = 260 };
            // The search narrows the table to the matching rows; an empty text gives null, which
            // shows every row again.
            search.Matched += table.ShowOnly;
            // A double-click runs the same command as the "Add the selected milestone" button; the
            // row id is ignored.
            table.RowActivated += _ => ((System.Windows.Input.ICommand)vm.SelectIdFromTableCommand).Execute(null);
            ((INotifyPropertyChanged)vm).PropertyChanged += (_, e) =>
            {
                // When the view-model swaps its search provider, the box takes the new one and
                // clears its text. Clearing raises TextChanged, which shows all rows; the work is
                // marshalled onto this window's thread.
                if (e.PropertyName == "MilestonesTableSearchProvider")
                    Ui.OnUiThread(this, () => { search.Provider = vm.MilestonesTableSearchProvider; search.Text = ""; });
            };
            // The selected index is bound both ways, so Remove acts on the entry picked here.
            var chosen = Ui.Bound(new ListBox { Height = 120, Width = 300, ItemsSource = vm.SelectedActivityIds }, ListBox.SelectedIndexProperty, "SelectedActivityIdIndex", BindingMode.TwoWay);
            var step3 = Ui.Bound(Ui.Column(
                new TextBlock { Text = "3. The milestones of the catalog", FontWeight = FontWeights.Bold },
                Ui.Row(new Label { Content = "Search" }, search),
                table,
                Ui.Button("Add the selected milestone", vm.SelectIdFromTableCommand),
                Ui.Row(new Label { Content = "Activity ID" }, Ui.Bound(new TextBox { Width = 200 }, TextBox.TextProperty, "EnteredActivityId", BindingMode.TwoWay),
                    Ui.Button("Add", vm.EnterIdCommand)),
                Ui.Row(chosen, Ui.Column(Ui.Button("Remove", vm.RemoveIdCommand), Ui.Button("Remove all", vm.RemoveAllIdsCommand)))),
                VisibilityProperty, "IsStep3Visible", converter: Ui.Visible);

            // The proceed button's text and enabled state both come from the view-model.
            var proceed = Ui.Bound(Ui.Button("", vm.ProceedCommand), ContentProperty, "ProceedButtonText");
            Ui.Bound(proceed, IsEnabledProperty, "CanProceed");
            // Cancel is enabled only while IsBusy is true.
            var cancel = Ui.Bound(Ui.Button("Cancel", vm.CancelCommand), IsEnabledProperty, "IsBusy");

            Content = new ScrollViewer
            {
                Content = Ui.Column(step1, step2, step3,
                    ReportExportWindow.Progress(), ReportExportWindow.Result(vm),
                    Ui.Row(proceed, cancel)),
                Padding = new Thickness(8),
            };
        }
    }
}
