/*
 * The plain-C# state of Da's list box (its WPF element draws it): the rows it shows, the selected
 * one, and the template each row is shown with.
 */
namespace Controls
{
    public sealed class SuperListBoxController
    {
        public SuperListBoxRows Rows { get; } = new SuperListBoxRows();

        public void UpdateTemplateId(int id, int templateIdx) => Rows.UpdateTemplateId(id, templateIdx);
    }
}
