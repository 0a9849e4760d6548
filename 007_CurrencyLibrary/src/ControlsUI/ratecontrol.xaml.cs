/*
 * Shows one currency's rate tile and lets the user switch that currency on or off. The constructor
 * hides the tile and dims EditRate for a disabled currency. Clicking EditRate flips
 * Currency.IsEnabled on the shared object and updates the close button and overlay opacity. The
 * hover handlers recolor the title according to the shared Base regime flags.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CurrencyLibrary.Core;
using CurrencyLibrary.Model;

namespace CurrencyLibrary.ControlsUI
{
    /// <summary>
    /// Interaction logic for RateControl.xaml
    /// </summary>
    public partial class RateControl : UserControl
    {
        public Guid foreignGuid = new Guid();
        public Guid baseGuid = new Guid();

        public Currencies Currency;

        public RateControl(Currencies currency)
        {
            this.InitializeComponent();
            Currency = currency;
            if (Currency.IsEnabled == false)
            {
                this.Visibility = Visibility.Hidden;
                EditRate.Opacity = 0.5;
            }
            EditRate.MouseDown += this.ClickEvent;
        }

        /// <summary>
        /// Changes the flag directly on the Currencies object that was passed in, so any other
        /// holder of that object sees the change. EditRate opacity is 0.5 when the currency is
        /// disabled and 0 when it is enabled.
        /// </summary>
        public void ClickEvent(object sender, MouseEventArgs e)
        {
            if (Currency.IsEnabled == true)
            {
                this.xCloseBtn.Visibility = Visibility.Hidden;
                Currency.IsEnabled = false;
                EditRate.Opacity = 0.5;
            }
            else
            {
                this.xCloseBtn.Visibility = Visibility.Visible;
                Currency.IsEnabled = true;
                EditRate.Opacity = 0;
            }
        }

        private void UserControl_MouseMove_1(object sender, MouseEventArgs e)
        {
            // Because of the short-circuit ||, Base.infoRate is read only in info regime, and the
            // tile whose Alpha3 matches the inspected rate keeps its colors.
            if (!Base.isInfoRegime || Base.infoRate.Currency.Alpha3 != this.Currency.Alpha3)
            {
                this.Title.Background = Base.blue;
            }
        }

        private void UserControl_MouseLeave_1(object sender, MouseEventArgs e)
        {
            if (!Base.isInfoRegime || Base.infoRate.Currency.Alpha3 != this.Currency.Alpha3)
            {
                // In editor regime a disabled currency goes back to a grey title with dark grey
                // text; every other case goes back to orange with white text.
                if (Base.isEditorRegime)
                {
                    if (Currency.IsEnabled == false)
                    {
                        xCurrencyValueName.Foreground = Base.darkGrey;
                        this.Title.Background = Base.grey;
                    }
                    else
                    {
                        xCurrencyValueName.Foreground = Base.white;
                        this.Title.Background = Base.orange;
                    }
                }
                else
                {
                    xCurrencyValueName.Foreground = Base.white;
                    this.Title.Background = Base.orange;
                }
            }
        }
    }
}
