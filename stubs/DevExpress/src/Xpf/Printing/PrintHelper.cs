// Stand-in for DevExpress.Xpf.Printing.PrintHelper (DevExpress WPF printing): a report of the
// reporting stand-in (XtraReport) shows in its preview window; other reports show nothing.
using System.Windows;

namespace DevExpress.Xpf.Printing
{
	public static class PrintHelper
	{
		/// <summary>
		/// Shows the print preview of a report (an XtraReport of the stand-in; others show nothing).
		/// </summary>
		public static void ShowPrintPreview(Window owner, object report)
		{
			(report as DevExpress.XtraReports.UI.XtraReport)?.ShowPreview(owner);
		}
	}
}
