/*
 * Modal window that edits a TextInfo in place. The constructor copies its font, size, weight,
 * style, wrapping and alignment into controls built in code, and the OK handler writes them back.
 * Nothing is written until the size check passes, so Cancel or closing the window leaves the
 * TextInfo as it was. The caller reads the result through TextInfo after ShowDialog returns true.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RepoLibrary
{
    /// <summary>
    /// Окно свойств текста в предпросмотре: шрифт, размер, жирный, курсив, выравнивание,
    /// перенос. TextInfo is changed only when the window closes with OK.
    /// </summary>
    public class TextProperties : Window
    {
        /// <summary>
        /// The order matches the items of cbAlign, so a list index and an alignment map both ways:
        /// index 2 is Right.
        /// </summary>
        private static readonly TextAlignment[] Aligns = { TextAlignment.Left, TextAlignment.Center, TextAlignment.Right, TextAlignment.Justify };

        private ComboBox cbFont = new ComboBox();
        private TextBox tbSize = new TextBox();
        private CheckBox chBold = new CheckBox { Content = "Жирный" };
        private CheckBox chItalic = new CheckBox { Content = "Курсив" };
        private CheckBox chWrap = new CheckBox { Content = "С переносом" };
        private ComboBox cbAlign = new ComboBox();

        public TextProperties(TextInfo textInfo)
        {
            TextInfo = textInfo;
            Title = "Свойства текста";
            Width = 320;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Fonts are listed by family name and sorted. If the TextInfo font's name is not in
            // the list, nothing is selected, and OK then keeps the old font.
            cbFont.ItemsSource = Fonts.SystemFontFamilies.Select(f => f.Source).OrderBy(s => s).ToList();
            cbFont.SelectedItem = textInfo.FontFamily != null ? textInfo.FontFamily.Source : null;
            // ToString here and TryParse in bOk_Click both use the current culture, so an
            // unchanged size reads back as the same number.
            tbSize.Text = textInfo.FontSize.ToString();
            chBold.IsChecked = textInfo.FontWeight == FontWeights.Bold;
            chItalic.IsChecked = textInfo.FontStyle == FontStyles.Italic;
            chWrap.IsChecked = textInfo.TextWraping;
            cbAlign.ItemsSource = new[] { "По левому краю", "По центру", "По правому краю", "По ширине" };
            cbAlign.SelectedIndex = System.Array.IndexOf(Aligns, textInfo.Align);

            Button bOk = new Button { Content = "OK", Width = 80, IsDefault = true, Margin = new Thickness(0, 0, 8, 0) };
            // IsCancel makes Esc or this button close the window with a false result, without
            // running bOk_Click.
            Button bCancel = new Button { Content = "Отмена", Width = 80, IsCancel = true };
            bOk.Click += bOk_Click;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(bOk);
            buttons.Children.Add(bCancel);

            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = "Шрифт:" });
            panel.Children.Add(cbFont);
            panel.Children.Add(new TextBlock { Text = "Размер:", Margin = new Thickness(0, 6, 0, 0) });
            panel.Children.Add(tbSize);
            panel.Children.Add(new TextBlock { Text = "Выравнивание:", Margin = new Thickness(0, 6, 0, 0) });
            panel.Children.Add(cbAlign);
            foreach (CheckBox ch in new[] { chBold, chItalic, chWrap })
            {
                ch.Margin = new Thickness(0, 6, 0, 0);
                panel.Children.Add(ch);
            }
            buttons.Margin = new Thickness(0, 12, 0, 0);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public TextInfo TextInfo { get; private set; }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            double size;
            // Text that is not a number, or a size of zero or less such as "0", shows a warning
            // and leaves the window open with TextInfo untouched.
            if (!double.TryParse(tbSize.Text, out size) || size <= 0)
            {
                MessageBox.Show(this, "Неверный размер шрифта", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (cbFont.SelectedItem != null)
                TextInfo.FontFamily = new FontFamily((string)cbFont.SelectedItem);
            TextInfo.FontSize = size;
            // Only Bold and Italic count as checked, so on OK any other weight or style, such as
            // SemiBold, becomes Normal.
            TextInfo.FontWeight = chBold.IsChecked == true ? FontWeights.Bold : FontWeights.Normal;
            TextInfo.FontStyle = chItalic.IsChecked == true ? FontStyles.Italic : FontStyles.Normal;
            TextInfo.TextWraping = chWrap.IsChecked == true;
            if (cbAlign.SelectedIndex >= 0)
                TextInfo.Align = Aligns[cbAlign.SelectedIndex];
            // Closes the window so that ShowDialog returns true.
            DialogResult = true;
        }
    }
}
