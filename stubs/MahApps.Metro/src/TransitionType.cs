// Stand-in for MahApps.Metro.Controls.TransitionType (MahApps.Metro): the direction a content change slides in from.
namespace MahApps.Metro.Controls
{
	public enum TransitionType
	{
		Default,
		Normal,
		Up,
		Down,
		Left,
		Right
	}
}
