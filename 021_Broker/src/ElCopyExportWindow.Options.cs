using System.Windows;

namespace Broker
{
    public partial class ElCopyExportWindow
    {
        /// <summary>
        /// The check before export (format-logical control) can be run: the button for it is shown.
        /// </summary>
        public bool HasFlk
        {
            get { return btnRunFLK.Visibility == Visibility.Visible; }
            set { btnRunFLK.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// The key's extra features of the export are offered: their description is shown.
        /// </summary>
        public bool HasFeatures
        {
            get { return tbFeatures.Visibility == Visibility.Visible; }
            set { tbFeatures.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}
