// Stand-in for DevExpress.Xpf.Editors.ValidationEventHandler.
namespace DevExpress.Xpf.Editors
{
	public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
