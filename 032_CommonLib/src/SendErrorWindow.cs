using System;
using System.Windows;

namespace CommonLib
{
    /// <summary>
    /// Сообщение об ошибке пользователю (окно ошибки ядра, Sector.Core.SendErrorWindow).
    /// </summary>
    public static class SendErrorWindow
    {
        public static void ShowError(string message, Exception exception, Window owner = null)
        {
            Sector.Core.SendErrorWindow.ShowError(message, exception, owner);
        }
    }
}
