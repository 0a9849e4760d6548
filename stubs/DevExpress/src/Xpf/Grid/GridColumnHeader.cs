// Stand-in for DevExpress.Xpf.Grid.GridColumnHeader: a column's header element (DataContext: its GridColumn).
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
	public class GridColumnHeader : ContentControl
	{
	}
}
