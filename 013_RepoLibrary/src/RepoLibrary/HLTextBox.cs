using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RepoLibrary
{
    /// <summary>
    /// Поле графы, подсвечивающее текст, который не помещается в графу печатной формы.
    /// PrintTemplate and ComponentName name the field of the template; AddedText is the reference to
    /// the continuation sheet printed with the part that fits. While the text needs trimming the box
    /// is highlighted; a box without a template or field is a plain text box.
    /// </summary>
    public class HLTextBox : TextBox
    {
        private static readonly Brush HighlightBrush = new SolidColorBrush(Color.FromRgb(0xFF, 0xC8, 0xC8));

        private PrintTemplate printTemplate;
        private string componentName;
        private string addedText;
        private bool overflowShown;

        public PrintTemplate PrintTemplate
        {
            get { return printTemplate; }
            set { printTemplate = value; Highlight(); }
        }

        public string ComponentName
        {
            get { return componentName; }
            set { componentName = value; Highlight(); }
        }

        public string AddedText
        {
            get { return addedText; }
            set { addedText = value; Highlight(); }
        }

        /// <summary>
        /// Set in the XAML like the TextEdit fields beside it; the box shows no length counter.
        /// </summary>
        public bool ShowMaxLength { get; set; }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            Highlight();
        }

        private void Highlight()
        {
            int trimIndex = 0;
            bool isFirstTrim;
            bool overflow = printTemplate != null && !string.IsNullOrEmpty(componentName)
                && printTemplate.isNeedTrim(componentName, Text, ref trimIndex, out isFirstTrim, addedText);
            if (overflow == overflowShown)
                return;
            overflowShown = overflow;
            if (overflow)
                Background = HighlightBrush;
            else
                ClearValue(BackgroundProperty);
        }
    }
}
