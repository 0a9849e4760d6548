// Stand-in for U2UConsult.RichHtmlTextBlock.HtmlToXamlConverter: turns HTML into WPF flow-document XAML.
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace U2UConsult.RichHtmlTextBlock
{
	/// <summary>
	/// A small HTML to XAML converter: paragraphs (p, div, h1-h6, li, tr), line breaks, table cells
	/// (separated by tabs), bold, italic and underline; the head, styles and scripts are dropped,
	/// entities are decoded. Other tags are ignored and their text kept.
	/// </summary>
	public static class HtmlToXamlConverter
	{
		private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

		private static readonly Regex Token = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z0-9]+)[^>]*?(/?)>|[^<]+|<", RegexOptions.Singleline);
		private static readonly Regex Dropped = new Regex(@"<(head|style|script)\b.*?</\1\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase);

		public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
		{
			StringBuilder xaml = new StringBuilder();
			xaml.Append(asFlowDocument ? "<FlowDocument xmlns=\"" + XamlNamespace + "\">" : "<Section xmlns=\"" + XamlNamespace + "\">");
			StringBuilder paragraph = new StringBuilder();
			int bold = 0, italic = 0, underline = 0;
			bool cellStarted = false;
			foreach (Match m in Token.Matches(Dropped.Replace(htmlString ?? string.Empty, string.Empty)))
			{
				string tag = m.Groups[2].Value.ToLowerInvariant();
				bool closing = m.Groups[1].Value == "/";
				if (tag.Length == 0)
				{
					if (m.Value.StartsWith("<!--"))
						continue;
					string text = Regex.Replace(WebUtility.HtmlDecode(m.Value), @"\s+", " ");
					if (text.Trim().Length == 0 && paragraph.Length == 0)
						continue;
					string run = "<Run>" + SecurityElement.Escape(text) + "</Run>";
					if (underline > 0) run = "<Underline>" + run + "</Underline>";
					if (italic > 0) run = "<Italic>" + run + "</Italic>";
					if (bold > 0) run = "<Bold>" + run + "</Bold>";
					paragraph.Append(run);
					continue;
				}
				// Only these tags shape the output; the library's converter also maps hyperlinks,
				// font attributes and styles.
				switch (tag)
				{
					case "b":
					case "strong":
						bold += closing ? -1 : 1;
						break;
					case "i":
					case "em":
						italic += closing ? -1 : 1;
						break;
					case "u":
						underline += closing ? -1 : 1;
						break;
					case "br":
						paragraph.Append("<LineBreak/>");
						break;
					// Table cells become tab-separated runs in one paragraph, where the library's
					// converter builds Table elements.
					case "td":
					case "th":
						if (!closing)
						{
							if (cellStarted)
								paragraph.Append("<Run>\t</Run>");
							cellStarted = true;
						}
						break;
					case "p":
					case "div":
					case "tr":
					case "li":
					case "h1":
					case "h2":
					case "h3":
					case "h4":
					case "h5":
					case "h6":
					case "table":
						Flush(xaml, paragraph);
						cellStarted = false;
						break;
				}
			}
			Flush(xaml, paragraph);
			xaml.Append(asFlowDocument ? "</FlowDocument>" : "</Section>");
			return xaml.ToString();
		}

		private static void Flush(StringBuilder xaml, StringBuilder paragraph)
		{
			if (paragraph.Length == 0)
				return;
			xaml.Append("<Paragraph>").Append(paragraph).Append("</Paragraph>");
			paragraph.Clear();
		}
	}
}
