using System.Windows.Documents;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Turns the Text of a RichTextBox into its document and back.
    /// </summary>
    public interface ITextFormatter
    {
        string GetText(FlowDocument document);

        void SetText(FlowDocument document, string text);
    }
}
