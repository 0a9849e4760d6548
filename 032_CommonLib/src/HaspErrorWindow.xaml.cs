/*
 * Error dialog that shows a state message and, when an error text is given, a link that opens that
 * text in a message box. Setter-only properties change the look after construction. NoDetail hides
 * the link, NotHaspError swaps in a shield image and a general error message, and MoreInfo
 * replaces the main message text.
 */
using System.Windows;

namespace CommonLib
{
    public partial class HaspErrorWindow : Window
    {
        private string ferror;

        public HaspErrorWindow(string state, string error)
        {
            InitializeComponent();
            tbErrorState.Text = state;
            ferror = error;
            // With no error text there is nothing to show, so the link is collapsed and takes no
            // space.
            if (string.IsNullOrEmpty(ferror))
                tbErrorLink.Visibility = Visibility.Collapsed;
        }

        private void linkOpenError_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ferror))
                MessageBox.Show(ferror, "Информация об ошибке", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Hidden, unlike the constructor's Collapsed, keeps the link's layout space.
        /// </summary>
        public bool NoDetail { set { if (value) tbErrorLink.Visibility = Visibility.Hidden; } }

        public bool NotHaspError
        {
            set
            {
                if (value)
                {
                    System.Windows.Media.Imaging.BitmapImage imageSource = new System.Windows.Media.Imaging.BitmapImage();
                    imageSource.BeginInit();
                    // The image is loaded from a relative pack resource in the CommonLib assembly.
                    imageSource.UriSource = new System.Uri("/CommonLib;component/Image/SecurityShield.png", System.UriKind.Relative);
                    imageSource.EndInit();
                    image1.Source = imageSource;
                    textBlock5.Text = "Произошла ошибка во время работы с программой";
                }
            }
        }

        /// <summary>
        /// This writes the same text block as NotHaspError, so whichever is set last decides the
        /// message. A null value leaves the text unchanged.
        /// </summary>
        public string MoreInfo { set { if (value != null) textBlock5.Text = value; } }
    }

}
