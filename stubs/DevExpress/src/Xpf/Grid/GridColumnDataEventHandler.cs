// Stand-in for DevExpress.Xpf.Grid.GridColumnDataEventHandler.
namespace DevExpress.Xpf.Grid
{
	public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);
}
