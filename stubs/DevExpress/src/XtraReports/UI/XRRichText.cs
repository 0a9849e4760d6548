// Stand-in for DevExpress.XtraReports.UI.XRRichText: rich text given as RTF or HTML (HTML is turned into RTF).
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using U2UConsult.RichHtmlTextBlock;

namespace DevExpress.XtraReports.UI
{
	public class XRRichText : XRControl
	{
		private string fHtml;
		private string fRtf;

		/// <summary>HTML text; setting it replaces the RTF.</summary>
		public string Html
		{
			get { return fHtml; }
			set
			{
				fHtml = value;
				fRtf = null;
			}
		}

		/// <summary>The text as RTF (made from Html when that was set last).</summary>
		public string Rtf
		{
			get
			{
				if (fRtf == null && fHtml != null)
					fRtf = ToRtf(CreateDocument());
				return fRtf;
			}
			set
			{
				fRtf = value;
				fHtml = null;
			}
		}

		/// <summary>The RTF as the designer stores it.</summary>
		public string SerializableRtfString
		{
			get { return Rtf; }
			set { Rtf = value; }
		}

		/// <summary>The text as a flow document.</summary>
		public FlowDocument CreateDocument()
		{
			if (fRtf == null && fHtml != null)
				return (FlowDocument)XamlReader.Parse(HtmlToXamlConverter.ConvertHtmlToXaml(fHtml, true));
			FlowDocument document = new FlowDocument();
			if (!string.IsNullOrEmpty(fRtf))
			{
				TextRange range = new TextRange(document.ContentStart, document.ContentEnd);
				using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(fRtf)))
					range.Load(stream, DataFormats.Rtf);
			}
			return document;
		}

		private static string ToRtf(FlowDocument document)
		{
			TextRange range = new TextRange(document.ContentStart, document.ContentEnd);
			using (MemoryStream stream = new MemoryStream())
			{
				range.Save(stream, DataFormats.Rtf);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}
	}
}
