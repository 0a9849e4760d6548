/*
 * Edits the proxy settings kept as the first row of the CurrencySettings table and copies them
 * into the shared static Base fields. The constructor reads that row, fills the controls and calls
 * the parameterless proxy methods so that Base.pIsUseProxy and the enabled state match the
 * checkbox. The automatic-mode checkbox handlers only show or hide the manual fields. Saving
 * deletes the first stored row and inserts the edited record in one SubmitChanges, and the string
 * "automaticaly" in username marks automatic mode both when reading and when writing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Linq;
using CurrencyLibrary.Core;
using CurrencyLibrary.Model;

using System.Diagnostics;

namespace CurrencyLibrary.ControlsUI
{
    /// <summary>
    /// Interaction logic for NettworkSettings.xaml
    /// </summary>
    public partial class NettworkSettings : UserControl
    {
        /// <summary>
        /// Row loaded at construction, or null when the table was empty; saving reuses it or
        /// creates it.
        /// </summary>
        private Model.CurrencySettings Record;

        public NettworkSettings()
        {
            InitializeComponent();
            try
            {
                Record = Database.context.CurrencySettings.FirstOrDefault<Model.CurrencySettings>();
                if (Record != null)
                {
                    isUseProxy.IsChecked = Record.pIsUseProxy;
                }
                // The proxy state is applied here for either checkbox value. Base.pIsUseProxy and
                // the enabled state of the fields are therefore set even when no row exists and
                // the checkbox keeps its XAML value.
                if (isUseProxy.IsChecked == true)
                {
                    UseProxyChecked();
                }
                else
                {
                    UseProxyUnchecked();
                }
                // A row saved in automatic mode stores the marker in username, and its other
                // fields are not copied here, so Base.pLogin, pPassword, pAddress and pPort keep
                // whatever values they already had.
                if (Record != null && Record.username == "automaticaly")
                {
                    xAuthomaticParametrs.IsChecked = true;
                }
                else
                {
                    xAuthomaticParametrs.IsChecked = false;
                    if (Record != null)
                    {
                        xPLogin.Text = Record.pLogin;
                        Base.pLogin = Record.pLogin;
                        xPPassword.Password = Record.pPassword;
                        Base.pPassword = Record.pPassword;
                        xPAddress.Text = Record.pAddress;
                        Base.pAddress = Record.pAddress;
                        xPPort.Text = Record.pPort;
                        Base.pPort = Record.pPort;
                    }
                }
            }
            catch (Exception e)
            {
                // Rethrown as a plain Exception that carries only the message, so the original
                // exception type and stack trace do not reach the caller.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Automatic mode hides the manual login, password, address and port inputs with their
        /// labels, and moves the save button's top margin from 186 to 90 to close the gap.
        /// </summary>
        private void xAuthomaticParametrs_Checked(object sender, RoutedEventArgs e)
        {
            this.xPLogin.Visibility = Visibility.Hidden;
            this.xPPassword.Visibility = Visibility.Hidden;
            this.xPAddress.Visibility = Visibility.Hidden;
            this.xPPort.Visibility = Visibility.Hidden;
            this.lPLogin.Visibility = Visibility.Hidden;
            this.lPPassword.Visibility = Visibility.Hidden;
            this.lPAddress.Visibility = Visibility.Hidden;
            this.lDivider.Visibility = Visibility.Hidden;
            this.xSaveSettings.Margin = new Thickness(370, 90, 61, 0);
        }

        private void xAuthomaticParametrs_Unchecked(object sender, RoutedEventArgs e)
        {
            this.xPLogin.Visibility = Visibility.Visible;
            this.xPPassword.Visibility = Visibility.Visible;
            this.xPAddress.Visibility = Visibility.Visible;
            this.xPPort.Visibility = Visibility.Visible;
            this.lPLogin.Visibility = Visibility.Visible;
            this.lPPassword.Visibility = Visibility.Visible;
            this.lPAddress.Visibility = Visibility.Visible;
            this.lDivider.Visibility = Visibility.Visible;
            this.xSaveSettings.Margin = new Thickness(370, 186, 61, 0);
        }

        /// <summary>
        /// When the settings table was empty at construction, a new settings row is created here.
        /// </summary>
        private void xSaveSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            if (Record == null)
            {
                Record = new Model.CurrencySettings();
            }
            Record.pIsUseProxy = (bool)isUseProxy.IsChecked;
            // Manual mode copies the form values, while automatic mode overwrites every stored
            // field with the marker string, so the earlier manual values are not kept.
            if (xAuthomaticParametrs.IsChecked == false)
            {
                Record.username = "manualy";
                Record.pAddress = xPAddress.Text;
                Record.pPort = xPPort.Text;
                Record.pLogin = xPLogin.Text;
                Record.pPassword = xPPassword.Password;
                Record.pType = "manualy";
            }
            else
            {
                Record.username = "automaticaly";
                Record.pAddress = "automaticaly";
                Record.pPort = "automaticaly";
                Record.pLogin = "automaticaly";
                Record.pPassword = "automaticaly";
                Record.pType = "automaticaly";
            }

            // The first row is read again and deleted before Record is inserted, so this control
            // leaves a single settings row, and the delete and insert reach the database together
            // in SubmitChanges.
            Model.CurrencySettings existing = Database.context.CurrencySettings.FirstOrDefault<Model.CurrencySettings>();
            if (existing != null)
            {
                Database.context.CurrencySettings.DeleteOnSubmit(existing);
            }
            Database.context.CurrencySettings.InsertOnSubmit(Record);
            Database.context.SubmitChanges();
            Mouse.OverrideCursor = null;
        }
        private void xPPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects the typed text unless Base._s contains it; setting Handled stops the
            // character from reaching the port box.
            if (!Base._s.Contains(e.Text))
            {
                e.Handled = true;
            }
        }

        private void ImageBlur(object sender, MouseEventArgs e)
        {
            this.xSaveSettings.Background = Base.blue;
        }
        private void ImageDef(object sender, MouseEventArgs e)
        {
            this.xSaveSettings.Background = Base.grey;
        }

        private void OpenIeSettings(object sender, RoutedEventArgs e)
        {
            // Starts rundll32 to open the Windows Internet Options control panel with tab index 4
            // selected.
            Process.Start(@"C:\Windows\system32\rundll32.exe", @"C:\Windows\system32\shell32.dll,Control_RunDLL C:\Windows\system32\inetcpl.cpl,,4");
        }

        /// <summary>
        /// Event-handler wrappers for the proxy checkbox that forward to the public parameterless
        /// methods, which the constructor also calls.
        /// </summary>
        private void UseProxyChecked(object sender, RoutedEventArgs e)
        {
            UseProxyChecked();
        }

        private void UseProxyUnchecked(object sender, RoutedEventArgs e)
        {
            UseProxyUnchecked();
        }

        /// <summary>
        /// Sets the shared proxy flag and enables the automatic-settings panel and the manual
        /// inputs; visibility is left to the automatic-mode handlers.
        /// </summary>
        public void UseProxyChecked()
        {
            Base.pIsUseProxy = true;
            this.AutoSettingsStackPanel.IsEnabled = true;
            this.xPAddress.IsEnabled = true;
            this.xPLogin.IsEnabled = true;
            this.xPPassword.IsEnabled = true;
            this.xPPort.IsEnabled = true;
        }

        public void UseProxyUnchecked()
        {
            Base.pIsUseProxy = false;
            this.AutoSettingsStackPanel.IsEnabled = false;
            this.xPAddress.IsEnabled = false;
            this.xPLogin.IsEnabled = false;
            this.xPPassword.IsEnabled = false;
            this.xPPort.IsEnabled = false;
        }
    }
}
