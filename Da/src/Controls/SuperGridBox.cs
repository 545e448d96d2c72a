/*
 * The plain-C# state of Da's grid box (its WPF element draws it): columns, rows, and the data
 * source that gives each cell's text.
 */
using System;
using System.Collections.Generic;

namespace Controls
{
    /// <summary>A column: its id (passed to the data source), header, alignment (0 left, 1 right) and width.</summary>
    public sealed record SuperGridBoxColumn(int id, string header, int alignment, double width);

    /// <summary>Gives the grid the text of the cell of a row id and a column id.</summary>
    public interface ISuperGridBoxDataSource
    {
        string GetCellText(int rowId, int columnId);
    }

    public sealed class SuperGridBoxController
    {
        private readonly List<SuperGridBoxColumn> columns = new List<SuperGridBoxColumn>();
        private ISuperGridBoxDataSource dataSource;

        /// <summary>Raised when the columns or the data source change, for the element to redraw.</summary>
        public event Action Changed;

        public SuperListBoxRows Rows { get; } = new SuperListBoxRows();

        public IReadOnlyList<SuperGridBoxColumn> Columns => columns;

        public ISuperGridBoxDataSource DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                Changed?.Invoke();
            }
        }

        /// <summary>Redraws the cells, e.g. when the data source's values changed.</summary>
        public void Refresh() => Changed?.Invoke();

        public void ClearColumns()
        {
            columns.Clear();
            Changed?.Invoke();
        }

        public void AddColumns(IEnumerable<SuperGridBoxColumn> newColumns)
        {
            columns.AddRange(newColumns);
            Changed?.Invoke();
        }
    }
}
