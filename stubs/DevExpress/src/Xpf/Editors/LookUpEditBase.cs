// Stand-in for DevExpress.Xpf.Editors.LookUpEditBase: the base of the drop-down look-up editors (a ComboBoxEdit here).
namespace DevExpress.Xpf.Editors
{
	public partial class LookUpEditBase : ComboBoxEdit
	{
	}
}
