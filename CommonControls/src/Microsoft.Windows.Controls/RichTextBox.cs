/*
 * Holds a bindable Text and shows it in the document through a swappable formatter. Every change
 * of Text, and every new formatter, redraws the document.
 */
using System.Windows;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Rich text box with a bindable Text, read and written through its TextFormatter (plain
    /// text unless another is set).
    /// </summary>
    public class RichTextBox : System.Windows.Controls.RichTextBox
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RichTextBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RichTextBox)d).ShowText((string)e.NewValue)));

        private ITextFormatter fTextFormatter = new PlainTextFormatter();

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ITextFormatter TextFormatter
        {
            get { return fTextFormatter; }
            set
            {
                // Null restores the plain-text formatter, so ShowText never meets a null
                // formatter, and the current Text is redrawn at once with the new one.
                fTextFormatter = value ?? new PlainTextFormatter();
                ShowText(Text);
            }
        }

        private void ShowText(string text)
        {
            TextFormatter.SetText(Document, text);
        }
    }
}
