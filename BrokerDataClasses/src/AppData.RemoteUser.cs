using BrokerDataClasses.Personalization.Models;

namespace BrokerDataClasses
{
    /// <summary>
    /// Общие данные программы: пользователь удалённого входа (через Портал).
    /// </summary>
    public static partial class AppData
    {
        public static RemoteUserModel RemoteUser { get; set; }

        /// <summary>
        /// Токен Портала; null — вход без действующего токена.
        /// </summary>
        public static string RemoteUserAccessToken { get; set; }

        public static string RemoteUserPinCodeHash { get; set; }
    }
}
