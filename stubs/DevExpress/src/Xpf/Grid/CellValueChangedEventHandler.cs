// Stand-in for DevExpress.Xpf.Grid.CellValueChangedEventHandler.
namespace DevExpress.Xpf.Grid
{
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
}
