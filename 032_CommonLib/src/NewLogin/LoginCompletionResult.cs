using Cat.Desktop.SDK.Services;

namespace CommonLib.NewLogin
{
    /// <summary>
    /// Итог входа: вход выполнен и чем закончилась синхронизация справочников (null — без ошибки).
    /// </summary>
    public class LoginCompletionResult
    {
        public bool IsLoginSuccess { get; set; }

        public UpdateFailureType? UpdateFailureType { get; set; }
    }
}
