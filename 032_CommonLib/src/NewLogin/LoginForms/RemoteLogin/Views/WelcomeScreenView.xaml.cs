/*
 * Shows a link to the portal address from STS.Info.Urls.Ved365 and opens it in the default browser
 * through the shell. If that fails, the address is copied to the clipboard and a message shows it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace CommonLib.NewLogin.LoginForms.RemoteLogin.Views
{
    /// <summary>
    /// Interaction logic for WelcomeScreenView.xaml
    /// </summary>
    public partial class WelcomeScreenView : UserControl
    {
        public WelcomeScreenView()
        {
            InitializeComponent();
            var url = STS.Info.Urls.Ved365;
            // new Uri throws if the configured value is not a valid absolute URI, so the view then
            // fails to construct.
            PortalSiteLink.NavigateUri = new Uri(url);
            // Only the host is shown, in parentheses, without the scheme or path.
            PortalSiteLinkText.Text = "(" + new Uri(url).Host + ")";
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Marking the event handled stops the hyperlink's own navigation, so only the shell
            // launch below runs.
            e.Handled = true;

            var target = e.Uri.AbsoluteUri;

            try
            {
                // UseShellExecute = true lets the shell open a URL with the default browser;
                // without it, the URL is treated as a program file name and the launch fails.
                Process.Start(new ProcessStartInfo
                {
                    FileName = target,
                    UseShellExecute = true
                });
            }
            catch (Exception)
            {
                // Если не удалось открыть браузер - копируем в буфер
                try { Clipboard.SetText(target); } catch { }

                // The clipboard failure above is swallowed, so this message appears even when
                // copying did not work.
                MessageBox.Show(
                    $"Не удалось открыть браузер.\nАдрес Портала скопирован в буфер обмена:\n\n{target}",
                    "Портал УВЭД",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
        }

    }
}
