/*
 * Moves text between a string and a FlowDocument as is, through a TextRange spanning the whole
 * document.
 */
using System.Windows.Documents;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Text as plain text.
    /// </summary>
    public class PlainTextFormatter : ITextFormatter
    {
        public string GetText(FlowDocument document)
        {
            return new TextRange(document.ContentStart, document.ContentEnd).Text;
        }

        public void SetText(FlowDocument document, string text)
        {
            // Null is written as empty text, and the new text replaces all existing content.
            new TextRange(document.ContentStart, document.ContentEnd).Text = text ?? string.Empty;
        }
    }
}
