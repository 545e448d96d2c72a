/*
 * The plain-C# state of Da's list and grid boxes (their WPF elements draw it): the items a box
 * shows and the rows holding them in order, with the selected row's id.
 */
using System;
using System.Collections.Generic;

namespace Controls
{
    /// <summary>
    /// One row: its id (what callers map back to their data), the data a template shows, the
    /// styling binding and template overrides (-1 / 0 for the box's own), and the row's flags,
    /// of which callers set isSelectable on rows the user picks from.
    /// </summary>
    public sealed record SuperListBoxItem(
        int id,
        object data,
        int itemStylingBindingIndex_override,
        int overrideTemplateIdx,
        bool isSelectable = false,
        bool isSelected = false,
        bool isExpandable = false,
        bool isExpanded = false,
        bool isHighlighted = false);

    /// <summary>The rows of a box in display order and the id of the selected one.</summary>
    public sealed class SuperListBoxRows
    {
        private readonly List<SuperListBoxItem> items = new List<SuperListBoxItem>();
        private int? selectedId;

        /// <summary>Raised when the rows or the selection change, for the element to redraw.</summary>
        public event Action Changed;

        /// <summary>The vertical offset of the first row shown, which the element keeps as it scrolls.</summary>
        public double ViewportTopY { get; set; }

        public int? SelectedId
        {
            get => selectedId;
            set
            {
                selectedId = value;
                Changed?.Invoke();
            }
        }

        public void Clear()
        {
            items.Clear();
            selectedId = null;
            Changed?.Invoke();
        }

        public void AddRange(IEnumerable<SuperListBoxItem> rows)
        {
            items.AddRange(rows);
            Changed?.Invoke();
        }

        /// <summary>The rows in display order, for the element to draw.</summary>
        public IReadOnlyList<SuperListBoxItem> Items => items;

        /// <summary>Adds the rows' ids to buffer, in display order.</summary>
        public void CollectOrderedIds(List<int> buffer)
        {
            foreach (var item in items) buffer.Add(item.id);
        }

        /// <summary>Shows the row id with the template templateIdx.</summary>
        public void UpdateTemplateId(int id, int templateIdx)
        {
            var index = items.FindIndex(item => item.id == id);
            if (index < 0) return;
            items[index] = items[index] with { overrideTemplateIdx = templateIdx };
            Changed?.Invoke();
        }
    }
}
