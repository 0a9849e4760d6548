/*
 * A modal WPF dialog for choosing one option from a set of checkable controls. The caller shows
 * it, and after the button sets DialogResult to true, reads the choice as a byte code through
 * GetSelector.
 */
using System.Windows;
using System.Windows.Controls;


namespace Broker.DTS
{
    using System.Windows;

    public partial class WinSelector_graf_DoequalDTS_dt : Window
    {
        public WinSelector_graf_DoequalDTS_dt()
        {
            InitializeComponent();
        }

        public byte GetSelector()
        {
            // Controls are tested in this fixed order, and the first checked one decides the code.
            // If several are checked at once, the earliest wins; an unset IsChecked counts as
            // unchecked.
            if (g11.IsChecked.GetValueOrDefault()) return 110;
            if (g13a.IsChecked.GetValueOrDefault()) return 131;
            if (g13b.IsChecked.GetValueOrDefault()) return 132;
            if (g14a.IsChecked.GetValueOrDefault()) return 141;
            if (g14b.IsChecked.GetValueOrDefault()) return 142;
            if (g14v.IsChecked.GetValueOrDefault()) return 143;
            if (g14g.IsChecked.GetValueOrDefault()) return 144;
            if (g15.IsChecked.GetValueOrDefault()) return 150;
            if (g16.IsChecked.GetValueOrDefault()) return 160;
            if (g17.IsChecked.GetValueOrDefault()) return 170;
            if (g18.IsChecked.GetValueOrDefault()) return 180;
            if (g19.IsChecked.GetValueOrDefault()) return 190;
            
            // Zero means that no control is checked.
            return 0;
        }

        /// <summary>
        /// Closes the dialog with DialogResult true, so the caller applies the choice it reads
        /// through GetSelector; closing the window otherwise leaves the goods unchanged.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
