// Stand-in for DevExpress.Xpf.Grid.EditorEventHandler.
namespace DevExpress.Xpf.Grid
{
	public delegate void EditorEventHandler(object sender, EditorEventArgs e);
}
