/*
 * Passes the typed password and this window to the view model's SignIn and acts on the reply. Null
 * closes the dialog with success, a non-empty text is shown as a warning, and any exception goes
 * to SendErrorWindow while the window stays open.
 */
using System;
using System.Windows;

namespace CommonLib.NewLogin
{
    /// <summary>
    /// Окно входа в программу; DialogResult true — вход выполнен.
    /// </summary>
    public partial class MainLoginWindowView : Window
    {
        private readonly MainLoginWindowViewModel _viewModel;

        public MainLoginWindowView(MainLoginWindowViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
        }

        private void OnSignInClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string refusal = _viewModel.SignIn(PasswordBox.Password, this);
                if (refusal == null)
                {
                    DialogResult = true;
                }
                else if (refusal.Length > 0)
                {
                    MessageBox.Show(this, refusal, "Внимание", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                SendErrorWindow.ShowError("Критическая ошибка при входе в программу", ex, this);
            }
        }
    }
}
