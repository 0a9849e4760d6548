using System.Windows;

namespace Manager
{
	/// <summary>
	/// Tells how to back up a database that the program manager serves.
	/// </summary>
	public partial class BackupLauncherInstructionsWindow : Window
	{
		public BackupLauncherInstructionsWindow()
		{
			InitializeComponent();
		}
	}
}
