// Stand-in for DevExpress.Xpf.Grid.CellEditor: the element of a grid cell.
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
	public class CellEditor : ContentControl
	{
	}
}
