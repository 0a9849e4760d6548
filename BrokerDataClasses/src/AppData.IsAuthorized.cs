namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Вход выполнен через Портал: есть пользователь удаленного входа и его токен (документы идут и в облако).
        /// </summary>
        public static bool IsAuthorized => RemoteUser != null && !string.IsNullOrEmpty(RemoteUserAccessToken);
    }
}
