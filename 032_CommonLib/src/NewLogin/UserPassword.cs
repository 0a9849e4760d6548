using System.Text;

namespace CommonLib.NewLogin
{
    /// <summary>
    /// Пароль пользователя таблицы users в том виде, в каком его хранит менеджер пользователей
    /// (UsersMGR.ViewModels.NewUserViewModel.AddUser): к паролю дописывается "guNa", каждый символ
    /// XOR 29; без пароля - NULL. Заблокированный (users.blocked) пользователь не входит.
    /// </summary>
    public static class UserPassword
    {
        public const string WrongPassword = "Не верное имя пользователя или пароль";
        public const string Blocked = "Пользователь заблокирован. Обратитесь к администратору.";

        public static string Encode(string password)
        {
            if (string.IsNullOrEmpty(password))
                return null;
            string pass = password + "guNa";
            StringBuilder code = new StringBuilder(pass.Length);
            foreach (char s in pass)
                code.Append((char)(s ^ 29));
            return code.ToString();
        }

        /// <summary>
        /// Текст отказа для строки users с сохранённым паролем storedPassword и признаком blocked
        /// или null, если введённый пароль подходит.
        /// </summary>
        public static string Check(string storedPassword, bool blocked, string typedPassword)
        {
            if (!string.Equals(string.IsNullOrEmpty(storedPassword) ? null : storedPassword, Encode(typedPassword)))
                return WrongPassword;
            return blocked ? Blocked : null;
        }
    }
}
