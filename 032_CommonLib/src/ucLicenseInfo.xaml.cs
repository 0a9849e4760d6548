/*
 * License info panel that hands work to its owner through two callbacks: UpdateKeysFunc refreshes
 * the keys and CloseLicenseInfo hides the panel. Activation opens the modal activation window, and
 * AppData.Keys is cleared and refreshed only after that window closes.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using CommonLib.ActivationProgram;

namespace CommonLib
{
	public partial class ucLicenseInfo : UserControl
	{
		public readonly System.Windows.Media.Animation.BeginStoryboard beginStoryboardUpdateLicense;

		public ucLicenseInfo()
		{
			InitializeComponent();

			beginStoryboardUpdateLicense = (System.Windows.Media.Animation.BeginStoryboard)FindResource("beginStoryboardUpdateLicense");
		}

		public Action UpdateKeysFunc 
		{ 
			get; 
			set; 
		}

		public Action CloseLicenseInfo 
		{
			get; 
			set; 
		}

		private void BUpdate_Click(object sender, EventArgs e)
		{
			UpdateKeys();
		}

		private void LinkActivate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			CloseLicenseInfo?.Invoke();

			ActivationProgramWindow.Start();

			AppData.Keys.Clear();

			UpdateKeys();
		}

		private void LinkPay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			CloseLicenseInfo?.Invoke();

			System.Diagnostics.Process.Start("http://www.vendor.example/helppage/contract/par/Product/par_id/1");
		}

		private void UpdateKeys()
		{
			// UpdateKeysFunc runs on a new background thread, so it must not touch WPF elements
			// directly, and it will not keep the process alive on exit.
			var runner = new Thread(new ThreadStart(() =>
			{
				UpdateKeysFunc?.Invoke();
			}));

			runner.IsBackground = true;
			runner.Start();
		}
	}
}
