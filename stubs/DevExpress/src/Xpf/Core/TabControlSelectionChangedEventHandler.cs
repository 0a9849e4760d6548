// Stand-in for DevExpress.Xpf.Core.TabControlSelectionChangedEventHandler.
namespace DevExpress.Xpf.Core
{
	public delegate void TabControlSelectionChangedEventHandler(object sender, TabControlSelectionChangedEventArgs e);
}
