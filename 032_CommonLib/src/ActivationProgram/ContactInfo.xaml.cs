/*
 * Contact panel whose three click handlers each pass a fixed URI to the shell through
 * Process.Start, so the default handler for that scheme opens it; nothing is stored or checked.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonLib.ActivationProgram
{
	public partial class ContactInfo : UserControl
	{
		public ContactInfo()
		{
			InitializeComponent();
		}

		private void LinkYouTube_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			System.Diagnostics.Process.Start("https://www.youtube.com/channel/example-channel");
		}

		private void LinkTel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			System.Diagnostics.Process.Start("tel:+15550100000");
		}

		private void LinkEmail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			System.Diagnostics.Process.Start("mailto:support@vendor.example");
		}
	}
}
