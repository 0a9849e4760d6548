// Stand-in for DevExpress.Xpf.Editors.OpenPopupEventHandler.
namespace DevExpress.Xpf.Editors
{
	public delegate void OpenPopupEventHandler(object sender, OpenPopupEventArgs e);
}
