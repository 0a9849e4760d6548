using System.Windows.Controls;

namespace Broker.DTS
{
	/// <summary>
	/// The header strip of the DTS-1 additional sheet: a scroll viewer the page scrolls in step with
	/// its grid (its own scroll bars are hidden in the XAML).
	/// </summary>
	public class MyScrollViewer : ScrollViewer
	{
	}
}
