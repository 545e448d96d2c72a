/*
 * The WPF halves of Da's list, grid and search boxes (DA.md): each draws the plain-C# state that
 * the logic fills (Controls.SuperListBoxRows, Controls.SuperGridBoxController,
 * ISuperSearchBoxProvider), writes the user's pick back into it and raises it for the view to
 * dispatch. A search box's matches narrow the rows a box shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Controls;

namespace Da.Views
{
    public static class Ui
    {
        /// <summary>Runs draw on the element's thread (the controllers may change on another one).</summary>
        public static void OnUiThread(DispatcherObject element, Action draw)
        {
            if (element.Dispatcher.CheckAccess()) draw();
            else element.Dispatcher.BeginInvoke(draw);
        }

        /// <summary>The text of a row's data: its public properties' values, or the value itself.</summary>
        public static string TextOf(object data)
        {
            if (data == null) return "";
            var properties = data.GetType().GetProperties();
            return data is string || data.GetType().IsPrimitive || properties.Length == 0
                ? data.ToString()
                : string.Join("   ", properties.Select(p => p.GetValue(data)));
        }

        /// <summary>A record's public properties as name: value lines.</summary>
        public static string Fields(object data) =>
            string.Join("\n", data.GetType().GetProperties().Select(p => $"{p.Name}: {p.GetValue(data)}"));

        public static Button Button(string text, Action click)
        {
            var button = new Button { Content = text, Margin = new Thickness(2), Padding = new Thickness(8, 2, 8, 2) };
            button.Click += (_, _) => click();
            return button;
        }

        public static Button Button(string text, System.Windows.Input.ICommand command) =>
            new Button { Content = text, Command = command, Margin = new Thickness(2), Padding = new Thickness(8, 2, 8, 2) };

        public static StackPanel Row(params UIElement[] children) => Stack(Orientation.Horizontal, children);

        public static StackPanel Column(params UIElement[] children) => Stack(Orientation.Vertical, children);

        static StackPanel Stack(Orientation orientation, UIElement[] children)
        {
            var panel = new StackPanel { Orientation = orientation };
            foreach (var child in children) panel.Children.Add(child);
            return panel;
        }

        public static T Bound<T>(T element, DependencyProperty property, string path, BindingMode mode = BindingMode.OneWay, IValueConverter converter = null) where T : FrameworkElement
        {
            element.SetBinding(property, new Binding(path) { Mode = mode, Converter = converter, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return element;
        }

        public static readonly IValueConverter Visible = new BooleanToVisibilityConverter();
    }

    /// <summary>Draws SuperListBoxRows, a row's text given by content; picking a selectable row selects it in the rows.</summary>
    public class SuperListBox : ListBox
    {
        readonly SuperListBoxRows rows;
        readonly Func<SuperListBoxItem, object> content;
        ISet<int> shown;
        bool drawing;

        /// <summary>The user picked the row id.</summary>
        public event Action<int> RowPicked;
        /// <summary>The user double-clicked the row id or pressed Enter on it.</summary>
        public event Action<int> RowActivated;

        public SuperListBox(SuperListBoxRows rows, Func<SuperListBoxItem, object> content = null)
        {
            this.rows = rows;
            this.content = content ?? (item => new TextBlock { Text = Ui.TextOf(item.data), Margin = new Thickness(item.overrideTemplateIdx * 12, 0, 0, 0) });
            rows.Changed += () => Ui.OnUiThread(this, Draw);
            SelectionChanged += (_, _) =>
            {
                if (drawing || SelectedItem is not ListBoxItem { Tag: SuperListBoxItem item } || !item.isSelectable) return;
                rows.SelectedId = item.id;
                RowPicked?.Invoke(item.id);
            };
            MouseDoubleClick += (_, _) => Activate();
            KeyDown += (_, e) => { if (e.Key == Key.Enter) Activate(); };
            Draw();
        }

        void Activate()
        {
            if (SelectedItem is ListBoxItem { Tag: SuperListBoxItem item } && item.isSelectable) RowActivated?.Invoke(item.id);
        }

        /// <summary>Shows only the row ids in ids (null: all), as a search box narrows them.</summary>
        public void ShowOnly(ISet<int> ids)
        {
            shown = ids;
            Draw();
        }

        void Draw()
        {
            drawing = true;
            Items.Clear();
            foreach (var item in rows.Items.Where(item => shown == null || shown.Contains(item.id)))
            {
                var element = new ListBoxItem { Content = content(item), Tag = item };
                if (item.isHighlighted) element.FontWeight = FontWeights.Bold;
                Items.Add(element);
                if (item.id == rows.SelectedId || item.isSelected) SelectedItem = element;
            }
            if (SelectedItem != null) ScrollIntoView(SelectedItem);
            drawing = false;
        }
    }

    /// <summary>Draws a SuperGridBoxController: its columns, and a row per row id with the data source's cell texts.</summary>
    public class SuperGridBox : ListView
    {
        /// <summary>A row as the cells bind it: [i] is the text of the i-th column.</summary>
        public sealed class Row(SuperGridBoxController controller, int id)
        {
            public int Id => id;
            public string this[int column] => controller.DataSource?.GetCellText(id, controller.Columns[column].id) ?? "";
        }

        readonly SuperGridBoxController controller;
        ISet<int> shown;
        bool drawing;

        public event Action<int> RowPicked;
        public event Action<int> RowActivated;

        public SuperGridBox(SuperGridBoxController controller)
        {
            this.controller = controller;
            controller.Changed += () => Ui.OnUiThread(this, Draw);
            controller.Rows.Changed += () => Ui.OnUiThread(this, Draw);
            SelectionChanged += (_, _) =>
            {
                if (drawing || SelectedItem is not Row row) return;
                controller.Rows.SelectedId = row.Id;
                RowPicked?.Invoke(row.Id);
            };
            MouseDoubleClick += (_, _) => { if (SelectedItem is Row row) RowActivated?.Invoke(row.Id); };
            Draw();
        }

        public void ShowOnly(ISet<int> ids)
        {
            shown = ids;
            Draw();
        }

        void Draw()
        {
            drawing = true;
            var view = new GridView();
            for (var i = 0; i < controller.Columns.Count; i++)
            {
                var column = controller.Columns[i];
                var text = new FrameworkElementFactory(typeof(TextBlock));
                text.SetBinding(TextBlock.TextProperty, new Binding($"[{i}]"));
                text.SetValue(TextBlock.TextAlignmentProperty, column.alignment == 1 ? TextAlignment.Right : TextAlignment.Left);
                view.Columns.Add(new GridViewColumn { Header = column.header, Width = column.width, CellTemplate = new DataTemplate { VisualTree = text } });
            }
            View = view;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            var ids = new List<int>();
            controller.Rows.CollectOrderedIds(ids);
            var rows = ids.Where(id => shown == null || shown.Contains(id)).Select(id => new Row(controller, id)).ToList();
            ItemsSource = rows;
            SelectedItem = rows.FirstOrDefault(row => row.Id == controller.Rows.SelectedId);
            drawing = false;
        }
    }

    /// <summary>A text box that asks its provider for the handles matching the text; Matched gets them (null when the text is empty).</summary>
    public class SuperSearchBox : TextBox
    {
        int operationId;

        public ISuperSearchBoxProvider Provider { get; set; }

        public event Action<ISet<int>> Matched;

        public SuperSearchBox()
        {
            TextChanged += async (_, _) =>
            {
                var id = ++operationId;
                if (Provider == null || Text.Length == 0)
                {
                    Matched?.Invoke(null);
                    return;
                }
                var (handles, _, _, _, answeredId) = await Provider.GetFilteredInHandles(Text, id);
                var matches = new HashSet<int>(handles);
                if (answeredId == operationId) Matched?.Invoke(matches);
            };
        }
    }
}

namespace Da.Views
{
    using Da.Shared;
    using Microsoft.FSharp.Collections;

    /// <summary>
    /// A pane beside a screen's content, its width one setting of the model's PaneStates: dragging
    /// the splitter, or double-clicking it to collapse or restore the pane, asks update to store it.
    /// </summary>
    public class PaneHost : Grid
    {
        readonly ColumnDefinition paneColumn;
        PaneStates panes;
        ScreenPaneState state;

        public PaneHost(string setting, UIElement pane, UIElement content, double defaultSize, Action<PaneStates, string, ScreenPaneState> update)
        {
            state = new ScreenPaneState(defaultSize, false);
            paneColumn = new ColumnDefinition { Width = new GridLength(defaultSize) };
            ColumnDefinitions.Add(paneColumn);
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition());
            var splitter = new GridSplitter { Width = 5, HorizontalAlignment = HorizontalAlignment.Stretch, ResizeBehavior = GridResizeBehavior.PreviousAndNext };
            void store(ScreenPaneState newState) =>
                update(new PaneStates((panes?.byName ?? MapModule.Empty<string, ScreenPaneState>()).Add(setting, newState)), setting, newState);
            splitter.DragCompleted += (_, _) => store(new ScreenPaneState(paneColumn.ActualWidth, false));
            splitter.MouseDoubleClick += (_, _) => store(state with { isCollapsed = !state.isCollapsed });
            SetColumn(pane, 0);
            SetColumn(splitter, 1);
            SetColumn(content, 2);
            Children.Add(pane);
            Children.Add(splitter);
            Children.Add(content);
            Setting = setting;
        }

        public string Setting { get; }

        public void Update(PaneStates newPanes)
        {
            panes = newPanes;
            var stored = panes.byName.TryFind(Setting);
            if (stored != null) state = stored.Value;
            paneColumn.Width = new GridLength(state.isCollapsed ? 0 : state.size);
        }
    }
}
