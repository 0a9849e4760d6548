// Stand-in for DevExpress.Xpf.Core.FloatingMode: how a DevExpress window floats (the stand-in windows are plain windows).
namespace DevExpress.Xpf.Core
{
	public enum FloatingMode
	{
		Window,
		Adorner
	}
}
