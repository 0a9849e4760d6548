using System;
using System.Windows;

namespace BaseDict
{
	/// <summary>
	/// Shows an error of a dictionary window to the user (the program's error window is CommonLib's,
	/// which this library can't reach).
	/// </summary>
	internal static class SendErrorWindow
	{
		public static void ShowError(string message, Exception exception, Window owner)
		{
			MessageBox.Show(owner, (string.IsNullOrEmpty(message) ? "" : message + Environment.NewLine) + exception, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}
}
