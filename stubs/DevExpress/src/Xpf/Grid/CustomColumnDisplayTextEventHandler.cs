// Stand-in for DevExpress.Xpf.Grid.CustomColumnDisplayTextEventHandler.
namespace DevExpress.Xpf.Grid
{
	public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
}
