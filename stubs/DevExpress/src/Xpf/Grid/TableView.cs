// Stand-in for DevExpress.Xpf.Grid.TableView: the table view of a GridControl (no auto-filter row is drawn).
namespace DevExpress.Xpf.Grid
{
	public class TableView : DataViewBase
	{
		public bool ShowAutoFilterRow { get; set; }

		public bool AutoWidth { get; set; }

		public bool ShowGroupPanel { get; set; }

		public ShowFilterPanelMode ShowFilterPanelMode { get; set; }

		public GridViewNavigationStyle NavigationStyle { get; set; }
	}
}
