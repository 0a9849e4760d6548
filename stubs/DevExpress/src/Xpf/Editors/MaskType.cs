// Stand-in for DevExpress.Xpf.Editors.MaskType: the kinds of input mask the forms name.
namespace DevExpress.Xpf.Editors
{
	public enum MaskType
	{
		None,
		DateTime,
		Numeric,
		RegEx
	}
}
