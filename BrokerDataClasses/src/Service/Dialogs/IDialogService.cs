/*
 * Dialogs for the user: messages that return a DialogResult, option choices that return the chosen
 * option's value, and yes/no confirmations.
 */
namespace BrokerDataClasses.Service.Dialogs
{
    /// <summary>
    /// Сообщения и диалоги выбора программы; реализация — в слое интерфейса (CommonLib.WpfDialogService).
    /// </summary>
    public interface IDialogService
    {
        DialogResult ShowMessage(string message, string title, DialogButtons buttons, DialogIcon icon);

        void ShowCustomInfoMessage(string title, string message, DialogIcon icon = DialogIcon.Warning);

        /// <summary>
        /// Returns the Value of the option the user picks; because of params, callers can pass
        /// either separate options or an array.
        /// </summary>
        T ShowOptions<T>(string title, string message, params DialogOption<T>[] options);

        T ShowOptions<T>(string header, string message, DialogOptionsSettings settings, params DialogOption<T>[] options);

        bool Confirm(string title, string message, bool isDestructive = false);
    }
}
