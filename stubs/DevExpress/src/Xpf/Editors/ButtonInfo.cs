// Stand-in for DevExpress.Xpf.Editors.ButtonInfo: an extra editor button's glyph and Click handler (kept by the editor; the stand-in does not draw it).
using System.Windows;

namespace DevExpress.Xpf.Editors
{
	public class ButtonInfo
	{
		public GlyphKind GlyphKind { get; set; }

		public event RoutedEventHandler Click;

		public void RaiseClick(object sender)
		{
			Click?.Invoke(sender, new RoutedEventArgs());
		}
	}
}
