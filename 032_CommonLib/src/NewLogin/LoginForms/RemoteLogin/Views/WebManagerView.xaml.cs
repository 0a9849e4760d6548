/*
 * On Loaded, passes the view's WebView2 to the IWebManager in its DataContext, so the OIDC client
 * is built on this control. A null DataContext is ignored; a DataContext of any other type throws
 * InvalidOperationException.
 */
using CommonLib.NewLogin.LoginForms.RemoteLogin.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonLib.NewLogin.LoginForms.RemoteLogin.Views
{
    /// <summary>
    /// Interaction logic for WebManagerView.xaml
    /// </summary>
    public partial class WebManagerView : UserControl
    {
        public WebManagerView()
        {
            InitializeComponent();
        }

        private void OnWebManager_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is IWebManager webManager)
            {
                // Each Loaded registers again, and the manager replaces its client every time.
                webManager.RegisterWebView(this.PortalAuthWebView);
            }
            else if (DataContext != null)
            {
                throw new InvalidOperationException("Не присвоен IWebManager как DataContext в WebManagerView");
            }
        }
    }
}
