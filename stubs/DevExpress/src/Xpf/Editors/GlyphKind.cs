// Stand-in for DevExpress.Xpf.Editors.GlyphKind: the picture of an editor button (the values the XAML names).
namespace DevExpress.Xpf.Editors
{
	public enum GlyphKind
	{
		None,
		Regular,
		Apply,
		Cancel
	}
}
