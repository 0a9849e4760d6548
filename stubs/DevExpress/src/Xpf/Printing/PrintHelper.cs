// Stand-in for DevExpress.Xpf.Printing.PrintHelper (DevExpress WPF printing): the stand-in has no
// print-preview renderer, so a preview shows nothing.
using System.Windows;

namespace DevExpress.Xpf.Printing
{
	public static class PrintHelper
	{
		/// <summary>
		/// Shows the print preview of a report; the stand-in shows none.
		/// </summary>
		public static void ShowPrintPreview(Window owner, object report)
		{
		}
	}
}
