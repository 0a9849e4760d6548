// Stand-in for DevExpress.XtraReports.UI.XRControl: a report element with its place, size, font and print events.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using DevExpress.Utils;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
	public class XRControl : Component, ISupportInitialize
	{
		public string Name { get; set; }

		public Font Font { get; set; }

		public PointFloat LocationFloat { get; set; }

		public SizeF SizeF { get; set; }

		public PaddingInfo Padding { get; set; }

		public TextAlignment TextAlignment { get; set; }

		/// <summary>Raised before the control is printed (or shown in the preview).</summary>
		public event PrintEventHandler BeforePrint;

		/// <summary>Raised for each page the control would print on.</summary>
		public event PrintOnPageEventHandler PrintOnPage;

		internal void OnBeforePrint()
		{
			BeforePrint?.Invoke(this, new PrintEventArgs());
		}

		/// <summary>True when the control prints on the page.</summary>
		internal bool OnPrintOnPage(int pageIndex, int pageCount)
		{
			PrintOnPageEventArgs args = new PrintOnPageEventArgs(pageIndex, pageCount);
			PrintOnPage?.Invoke(this, args);
			return !args.Cancel;
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
