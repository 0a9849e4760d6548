/*
 * Checks the two PinBox entries when Save is clicked: the first must be exactly four characters
 * long, and then both must match. The first rule that fails writes its message to ErrorText and
 * keeps the window open. On success, PinCodeReturn is set before DialogResult true closes the
 * dialog.
 */
using System.Windows;

namespace CommonLib.NewLogin.Components
{
    /// <summary>
    /// Установка PIN-кода удалённого входа: PIN из 4 цифр, введённый дважды; PinCodeReturn — PIN после «Сохранить».
    /// </summary>
    public partial class PinCodeSetting : Window
    {
        public PinCodeSetting()
        {
            InitializeComponent();
        }

        public string PinCodeReturn { get; private set; }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            if (PinFirst.Pin == null || PinFirst.Pin.Length != 4)
            {
                ErrorText.Text = "PIN-код должен состоять из 4 цифр.";
                return;
            }
            if (PinFirst.Pin != PinSecond.Pin)
            {
                ErrorText.Text = "PIN-коды не совпадают.";
                return;
            }
            PinCodeReturn = PinFirst.Pin;
            DialogResult = true;
        }
    }
}
