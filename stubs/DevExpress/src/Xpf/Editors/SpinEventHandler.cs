// Stand-in for DevExpress.Xpf.Editors.SpinEventHandler: the handler of an editor's Spin event.
namespace DevExpress.Xpf.Editors
{
	public delegate void SpinEventHandler(object sender, SpinEventArgs e);
}
