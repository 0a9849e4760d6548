using System.Windows.Controls;

namespace Broker
{
	public partial class MainWindow
	{
		/// <summary>The canvas of the DTS-1 additional sheet's tab (OpenDTS3 makes a new one for each tab).</summary>
		private Canvas canvasDTS3;
	}
}
