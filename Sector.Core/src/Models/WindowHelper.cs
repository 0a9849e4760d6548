using System.Linq;
using System.Windows;

namespace Sector.Core.Models
{
	/// <summary>
	/// The program's windows.
	/// </summary>
	public static class WindowHelper
	{
		/// <summary>
		/// The window on top: the active one, else the last shown visible one; null without windows.
		/// </summary>
		public static Window GetTopmostAppWindow()
		{
			if (Application.Current == null)
			{
				return null;
			}
			Window[] windows = Application.Current.Windows.OfType<Window>().Where(w => w.IsVisible).ToArray();
			return windows.FirstOrDefault(w => w.IsActive) ?? windows.LastOrDefault();
		}
	}
}
