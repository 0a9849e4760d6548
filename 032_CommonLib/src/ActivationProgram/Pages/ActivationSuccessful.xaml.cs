/*
 * Success page shown after activation. Its text fields are filled by
 * ActivationProgramWindow.ShowActivationSuccessfulPage, which also sets the back-reference that
 * LinkStartWork_Click uses to close the window. The two link handlers only open fixed URLs through
 * the shell.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonLib.ActivationProgram.Pages
{
	public partial class ActivationSuccessful : UserControl
	{
		public ActivationSuccessful()
		{
			InitializeComponent();
		}

		public ActivationProgramWindow ActivationProgramWindow 
		{ 
			get; 
			set; 
		}

		private void LinkStartWork_Click(object sender, EventArgs e)
		{
			ActivationProgramWindow.Close();
		}

		private void LinkYouTube_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			System.Diagnostics.Process.Start("https://www.youtube.com/channel/example-channel");
		}

		private void LinkManual_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
            System.Diagnostics.Process.Start("https://docs.vendor.example/work-videos");
        }

	}
}
