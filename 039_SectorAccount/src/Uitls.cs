using Sector.Account.Clients;
using Sector.Account.Clients.Commands;
using Sector.Account.Enums;

namespace Sector.Account
{
    /// <summary>
    /// Класс вспомогательных методов.
    /// </summary>
    public static class Uitls
    {
        /// <summary>
        /// Метод синхронизации времени компьютера с временем сервера авторизации.
        /// </summary>
        /// <param name="secondsAcceptableDelta">Кол-во секунд, которое может быть неодинаковым у сервера и компьютера.</param>
        public static LicResponseStatus CheckTimeConsistency(long secondsAcceptableDelta)
        {
            var client = new LicensesClient();

            // Unavaliable is kept separate from Fail so callers can tell an unreachable server
            // from a clock difference.
            if (client.Ping())
            {
                var result = client.CheckTimeConsistency(secondsAcceptableDelta);
                return result ? LicResponseStatus.Success : LicResponseStatus.Fail;
            }
            else
            {
                return LicResponseStatus.Unavaliable;
            }
        }

        public static CloudDbNetworkAccessibleState EnsureCloudDbNewtworkAccessible(string workplace)
        {
            var client = new LicensesClient();

            // When the ping fails, the server check is skipped and Unavailable is returned.
            return client.Ping()
                ? client.EnsureCloudDbNetworkAccessible(workplace).State
                : CloudDbNetworkAccessibleState.Unavailable;
        }
    }
}
