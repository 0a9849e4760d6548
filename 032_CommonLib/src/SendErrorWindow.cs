using System;
using System.Windows;

namespace CommonLib
{
    /// <summary>
    /// Shows an error to the user: the message (or the exception's when empty) and the
    /// exception's details, over the owner window.
    /// </summary>
    public static class SendErrorWindow
    {
        public static void ShowError(string message, Exception exception, Window owner = null)
        {
            string text = string.IsNullOrEmpty(message) ? exception?.Message : message;
            if (exception != null)
            {
                text += Environment.NewLine + Environment.NewLine + exception;
            }
            if (owner != null)
            {
                MessageBox.Show(owner, text, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                MessageBox.Show(text, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
