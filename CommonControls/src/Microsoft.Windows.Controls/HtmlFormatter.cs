using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Documents;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Text as HTML: line and paragraph tags become line breaks, other tags are dropped and
    /// entities decoded, so the instruction text reads as plain paragraphs.
    /// </summary>
    public class HtmlFormatter : ITextFormatter
    {
        private string fHtml;

        public string GetText(FlowDocument document)
        {
            return fHtml;
        }

        public void SetText(FlowDocument document, string text)
        {
            fHtml = text;
            string plain = Regex.Replace(text ?? string.Empty, @"<\s*(br|/p|/div|/li|/tr|/h\d)\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
            plain = WebUtility.HtmlDecode(Regex.Replace(plain, "<[^>]*>", string.Empty));
            new TextRange(document.ContentStart, document.ContentEnd).Text = plain;
        }
    }
}
