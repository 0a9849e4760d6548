/*
 * Fills the about window from a freshly reloaded ProgramInfo and the active key. It hands that
 * same ProgramInfo to the details dialog, so the data is not loaded twice. It also opens the site
 * hyperlink outside the window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// Окно для показа краткой информации о программе
    /// </summary>
    public partial class AboutWindow : Window
    {
        private ProgramInfo programInfo; // информация о программе и системе, на которую она установлена

        public AboutWindow()
        {
            InitializeComponent();

            programInfo = new ProgramInfo();
            // Reload must run before the Version and DBVersion fields are read, or they would not
            // be filled.
            programInfo.Reload();

            txtVersion.Text = programInfo.Version;
            txtDBVersion.Text = programInfo.DBVersion;
            txtSprVer.Text = programInfo.SprVersion;
            txtWorkPlace.Text = AppData.ActiveKey.Key.Workplace;
            // The key's end date is shown as day.month.year, for example 05.03.2025.
            txtDate.Text = AppData.ActiveKey.StopDate.ToString("dd.MM.yyyy");
        }

        private void bAdditional_Click(object sender, RoutedEventArgs e)
        {
            AdditionalAboutWindow wnd = new AdditionalAboutWindow(programInfo);
            // Setting Owner ties the modal dialog to this window, and ShowDialog blocks until the
            // dialog is closed.
            wnd.Owner = this;
            wnd.ShowDialog();
        }

        private void linkSite_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Hyperlink hlink = (Hyperlink)sender;
            string url = hlink.NavigateUri.ToString();

            Process.Start(new ProcessStartInfo(url));
            // Marking the event handled stops the Hyperlink from also navigating by itself.
            e.Handled = true;
        }
    }
}
