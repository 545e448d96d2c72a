namespace Da.Views
{
    public class NetworkScreen : System.Windows.Controls.DockPanel
    {
        public NetworkScreen(System.Action<Program.Msg> send) { }
        public void Update(Program.Model model, Annotations.DatasetModel<Gantt.GanttViewState> dataset) { }
    }
}
