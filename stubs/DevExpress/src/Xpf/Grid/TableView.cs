// Stand-in for DevExpress.Xpf.Grid.TableView: the table view of a GridControl (no auto-filter row is drawn).
namespace DevExpress.Xpf.Grid
{
	public class TableView : DataViewBase
	{
		public bool ShowAutoFilterRow { get; set; }
	}
}
