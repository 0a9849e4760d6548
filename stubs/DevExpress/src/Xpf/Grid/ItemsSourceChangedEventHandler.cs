// Stand-in for DevExpress.Xpf.Grid.ItemsSourceChangedEventHandler.
namespace DevExpress.Xpf.Grid
{
	public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);
}
