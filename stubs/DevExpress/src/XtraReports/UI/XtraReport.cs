// Stand-in for DevExpress.XtraReports.UI.XtraReport: a report of bands; its preview is a flow document of the bands' rich texts.
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DevExpress.XtraReports.UI
{
	public class XtraReport : Component, ISupportInitialize
	{
		public BandCollection Bands { get; } = new BandCollection();

		public Margins Margins { get; set; } = new Margins(100, 100, 100, 100);

		public string Version { get; set; }

		/// <summary>
		/// The report as one document: the top margin, the body and the bottom margin, each control
		/// after its BeforePrint, on the one page the preview has (a control whose PrintOnPage
		/// cancels page 0 is left out).
		/// </summary>
		public FlowDocument CreateDocument()
		{
			FlowDocument result = new FlowDocument { PagePadding = new Thickness(Margins.Left, Margins.Top, Margins.Right, Margins.Bottom) };
			foreach (Band band in Bands.OfType<TopMarginBand>().Cast<Band>().Concat(Bands.OfType<DetailBand>()).Concat(Bands.OfType<BottomMarginBand>()))
			{
				foreach (XRRichText text in band.Controls.OfType<XRRichText>())
				{
					text.OnBeforePrint();
					if (!text.OnPrintOnPage(0, 1))
						continue;
					FlowDocument part = text.CreateDocument();
					foreach (Block block in part.Blocks.ToList())
					{
						part.Blocks.Remove(block);
						result.Blocks.Add(block);
					}
				}
			}
			return result;
		}

		/// <summary>Shows the report in a window that can print it.</summary>
		public void ShowPreview(Window owner)
		{
			Window window = new Window
			{
				Title = "Предварительный просмотр",
				Owner = owner,
				Width = 900,
				Height = 700,
				Content = new FlowDocumentReader { Document = CreateDocument(), ViewingMode = FlowDocumentReaderViewingMode.Page }
			};
			window.ShowDialog();
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
