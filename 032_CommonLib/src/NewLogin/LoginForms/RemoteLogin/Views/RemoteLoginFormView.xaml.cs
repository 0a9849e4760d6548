/*
 * Code-behind for the remote login form control, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace CommonLib.NewLogin.LoginForms.RemoteLogin.Views
{
    /// <summary>
    /// Interaction logic for RemoteLoginFormView.xaml
    /// </summary>
    public partial class RemoteLoginFormView : UserControl
    {
        public RemoteLoginFormView()
        {
            InitializeComponent();
        }
    }
}
