// Stand-in for DevExpress.XtraReports.UI.PrintOnPageEventArgs: the page a control is about to print on; Cancel leaves it off that page.
using System;

namespace DevExpress.XtraReports.UI
{
	public class PrintOnPageEventArgs : EventArgs
	{
		public PrintOnPageEventArgs(int pageIndex, int pageCount)
		{
			PageIndex = pageIndex;
			PageCount = pageCount;
		}

		public int PageIndex { get; private set; }

		public int PageCount { get; private set; }

		public bool Cancel { get; set; }
	}
}
