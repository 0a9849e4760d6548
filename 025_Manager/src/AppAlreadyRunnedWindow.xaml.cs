using System.Windows;

namespace Manager
{
	/// <summary>
	/// Shown by a second copy of the program before it exits.
	/// </summary>
	public partial class AppAlreadyRunnedWindow : Window
	{
		public AppAlreadyRunnedWindow()
		{
			InitializeComponent();
		}
	}
}
