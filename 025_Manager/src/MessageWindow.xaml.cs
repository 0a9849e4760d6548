using System.Windows;

namespace Manager
{
	/// <summary>
	/// A message the user can read and copy, e.g. why no licence key could be loaded.
	/// </summary>
	public partial class MessageWindow : Window
	{
		public MessageWindow()
		{
			InitializeComponent();
		}
	}
}
