// Stand-in for DevExpress.Xpf.Grid.ShowingEditorEventHandler.
namespace DevExpress.Xpf.Grid
{
	public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);
}
