// Stand-in for DevExpress.Xpf.Grid.InvalidRowExceptionEventHandler.
namespace DevExpress.Xpf.Grid
{
	public delegate void InvalidRowExceptionEventHandler(object sender, InvalidRowExceptionEventArgs e);
}
