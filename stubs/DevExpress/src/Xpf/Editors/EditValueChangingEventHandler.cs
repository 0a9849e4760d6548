// Stand-in for DevExpress.Xpf.Editors.EditValueChangingEventHandler.
namespace DevExpress.Xpf.Editors
{
	public delegate void EditValueChangingEventHandler(object sender, EditValueChangingEventArgs e);
}
