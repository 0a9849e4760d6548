// Stand-in for DevExpress.Xpf.Grid.TableView: clearing the selection of the rows shown.
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
	public partial class TableView
	{
		public void ClearSelection()
		{
			(Content as DataGrid)?.UnselectAll();
		}
	}
}
