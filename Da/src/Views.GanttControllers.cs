/*
 * The logic halves of the Gantt screen's controls (DA.md): the Gantt control, the slim Gantt of the
 * relationships tables and the three details panes. Each keeps its state in plain C# and raises
 * Changed when it changes; the WPF elements of the views draw them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Da.Shared;
using Microsoft.FSharp.Core;

namespace Da.Views
{
    /// <summary>
    /// The rows of the Gantt chart (in the order they are drawn), the selected, highlighted and focused row and the session's current instant bounds.
    /// </summary>
    public sealed class GanttControlController
    {
        public readonly List<int> Rows = new();
        /// <summary>
        /// The rows of the current structure before collapsed WBS rows are left out.
        /// </summary>
        public List<int> encoding = new();
        public FSharpValueOption<GanttControlSessionParams> SessionParams;
        public FSharpValueOption<int> SelectedRow;
        public int? HighlightedRow { get; private set; }
        public FSharpValueOption<BarFocusArgs> LastFocus { get; private set; }
        public event EventHandler Changed;

        /// <summary>
        /// Replaces the rows, e.g. after a structure update; the rows are ids the repository
        /// answers.
        /// </summary>
        public void SetRows(IEnumerable<int> rows)
        {
            Rows.Clear();
            Rows.AddRange(rows);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void SetSessionParams(GanttControlSessionParams sessionParams)
        {
            SessionParams = FSharpValueOption<GanttControlSessionParams>.NewValueSome(sessionParams);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void SetSelectedRow(FSharpValueOption<int> row)
        {
            SelectedRow = row;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Brings a row into view (and zooms to its bar when asked); the view scrolls on Changed.
        /// </summary>
        public void FocusOnBar(BarFocusArgs args)
        {
            LastFocus = FSharpValueOption<BarFocusArgs>.NewValueSome(args);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Marks a row (null: none) as a find match; redraw tells the view to redraw at once.
        /// </summary>
        public void SetHighlightedRow(int? row, bool redraw)
        {
            HighlightedRow = row;
            if (redraw)
                Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The slim Gantt beside a relationships table: one row per table row, a negative id marks a
    /// repeated link, drawn from the same vertical offset as the table.
    /// </summary>
    public sealed class GanttSlimController
    {
        public readonly List<int> Rows = new();
        public double ViewportTopY { get; private set; }
        public event EventHandler Changed;

        public void ClearRows() => Rows.Clear();

        public void SetViewportTopY(double y) => ViewportTopY = y;

        public void AddRows(IEnumerable<int> rows)
        {
            Rows.AddRange(rows);
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A details pane: the values shown (ValueNone: nothing selected) and their trends.
    /// </summary>
    public class DetailsController<TValues, TTrends>
    {
        public FSharpValueOption<TValues> Values { get; private set; }
        public FSharpValueOption<TTrends> Trends { get; private set; }
        public event EventHandler Changed;

        public void Update(FSharpValueOption<TValues> values, FSharpValueOption<TTrends> trends)
        {
            Values = values;
            Trends = trends;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class ScheduleDetailsController : DetailsController<ScheduleInfoValues, ScheduleInfoTrends> { }

    public sealed class SelectedActivityDetailsController : DetailsController<SelectedActivityInfoValues, SelectedActivityInfoTrends> { }

    public sealed class SelectedWbsNodeDetailsController : DetailsController<SelectedWbsNodeInfoValues, Unit> { }

    /// <summary>
    /// A command whose availability WPF re-queries through CommandManager.
    /// </summary>
    public sealed class CommandManagerCommand : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;

        public CommandManagerCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => canExecute(parameter);

        public void Execute(object parameter) => execute(parameter);
    }
}
