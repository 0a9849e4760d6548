using System.Windows;

namespace Manager
{
	/// <summary>
	/// Warns about an unsupported Windows: kind 0 is a version older than Windows 7, kind 1 is
	/// Windows 7 without a service pack.
	/// </summary>
	public partial class BAD_OS_alert_win : Window
	{
		public BAD_OS_alert_win(int kind)
		{
			InitializeComponent();
			txtOldOS.Visibility = kind == 0 ? Visibility.Visible : Visibility.Collapsed;
			txtNoServicePack.Visibility = kind == 1 ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
