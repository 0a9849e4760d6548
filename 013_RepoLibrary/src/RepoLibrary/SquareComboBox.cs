using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace RepoLibrary
{
    /// <summary>
    /// Клетка бланка: поле ввода графы (ComboBoxEdit, or the content) with the blank's captions
    /// drawn over it in small grey type: Label2 top left, Label3 top right, Label1 at the bottom.
    /// The captions take no mouse input, so the field under them stays editable.
    /// </summary>
    [ContentProperty("ComboBoxEdit")]
    public class SquareComboBox : UserControl
    {
        private readonly ContentPresenter edit = new ContentPresenter();
        private readonly TextBlock label1 = NewLabel(HorizontalAlignment.Right, VerticalAlignment.Bottom);
        private readonly TextBlock label2 = NewLabel(HorizontalAlignment.Left, VerticalAlignment.Top);
        private readonly TextBlock label3 = NewLabel(HorizontalAlignment.Right, VerticalAlignment.Top);

        public SquareComboBox()
        {
            Grid grid = new Grid();
            grid.Children.Add(edit);
            grid.Children.Add(label1);
            grid.Children.Add(label2);
            grid.Children.Add(label3);
            Content = grid;
        }

        public UIElement ComboBoxEdit
        {
            get { return edit.Content as UIElement; }
            set { edit.Content = value; }
        }

        public InlineCollection Label1 { get { return label1.Inlines; } }

        public InlineCollection Label2 { get { return label2.Inlines; } }

        public InlineCollection Label3 { get { return label3.Inlines; } }

        private static TextBlock NewLabel(HorizontalAlignment h, VerticalAlignment v)
        {
            return new TextBlock
            {
                HorizontalAlignment = h,
                VerticalAlignment = v,
                FontSize = 9,
                Foreground = Brushes.Gray,
                TextWrapping = TextWrapping.Wrap,
                IsHitTestVisible = false,
                Margin = new Thickness(2, 0, 2, 0)
            };
        }
    }
}
