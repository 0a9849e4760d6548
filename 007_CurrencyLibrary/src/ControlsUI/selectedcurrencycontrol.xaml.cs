/*
 * Hover feedback and input filtering for a view of a selected currency pair, holding foreignID,
 * baseID and a RateControl built around an empty Currencies object. Each hover handler casts
 * sender to Label, TextBox or Image, so it must be attached only to that element type or the cast
 * throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Linq;
using CurrencyLibrary.Core;
using CurrencyLibrary.Model;

namespace CurrencyLibrary.ControlsUI
{
    /// <summary>
    /// Interaction logic for SelectedCurrencyControl.xaml
    /// </summary>
    public partial class SelectedCurrencyControl : UserControl
    {
        public Guid foreignID { get; set; }
        public Guid baseID { get; set; }
        /// <summary>
        /// Created by the field initializer before InitializeComponent runs, so the RateControl
        /// constructor runs against a new Currencies object.
        /// </summary>
        public RateControl Rc = new RateControl(new Currencies());

        public SelectedCurrencyControl()
        {
            InitializeComponent();
        }

        private void ImageBlur(object sender, MouseEventArgs e)
        {
            ((Label)sender).Background = Base.blue;
        }

        private void ImageDef(object sender, MouseEventArgs e)
        {
            ((Label)sender).Background = Base.grey;
        }

        private void TImageBlur(object sender, MouseEventArgs e)
        {
            ((TextBox)sender).Background = Base.blue;
        }
        private void TImageDef(object sender, MouseEventArgs e)
        {
            ((TextBox)sender).Background = Base.grey;
        }

        private void xManualBaseQty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Both quantity boxes drop any typed text that Base._sd does not contain by marking
            // the input as handled.
            if (!Base._sd.Contains(e.Text))
            {
                e.Handled = true;
            }
        }
        private void xManualForeignQty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!Base._sd.Contains(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Hovering dims an image to 0.7 opacity, and leaving restores it to 1.
        /// </summary>
        private void IImageBlur(object sender, MouseEventArgs e)
        {
            ((Image)sender).Opacity = 0.7;
        }
        private void IImageDef(object sender, MouseEventArgs e)
        {
            ((Image)sender).Opacity = 1;
        }
    }
}
