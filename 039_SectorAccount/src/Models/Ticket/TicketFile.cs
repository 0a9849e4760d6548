/*
 * Loads and stores encrypted tickets for a key id, delegating storage to an ITicketFile that
 * Ticket creates as a registry-backed store. Saving encrypts with DPAPI at machine scope, using as
 * entropy the public key token of the assembly that defines WorkplaceType. Loading reverses that,
 * decodes UTF-8 and builds a TicketInfo only for version 1 documents.
 */
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Sector.Account.Models.Ticket
{
    /// <summary>
    /// Файл тикета профиля
    /// </summary>
    internal class TicketFile
    {
        private ITicketFile _ticketFile;

        /// <summary>
        /// This reflects the store as it was when the constructor ran; later saves or deletes do
        /// not update it.
        /// </summary>
        internal bool TicketExist => _ticketFile.TicketExist;

        #region .ctor

        internal TicketFile(uint keyId)
        {
            _ticketFile = Ticket(keyId);
        }
        #endregion

        /// <summary>
        /// Метод загрузки тикета из файла или другого источника хранения тикета
        /// </summary>
        /// <returns>Объект TicketInfo</returns>
        public TicketInfo LoadTicket()
        {
            byte[] data;

            // A DPAPI failure or a version other than 1 yields null. Parse errors and a failed
            // signature check inside TicketInfo still throw.
            if (Unprotect(_ticketFile.LoadTicket(), out data))
            {
                var result = Encoding.UTF8.GetString(data);

                if (TicketInfo.GetVersion(result) == 1)
                {
                    return new TicketInfo(result);
                }
            }

            return null;
        }

        internal static ITicketFile Ticket(uint keyId) => new TicketFileAsRegistry(keyId);

        /// <summary>
        /// Each static call creates a fresh store. If Protect hits a cryptographic error, it
        /// returns null and that null is handed to the store.
        /// </summary>
        internal static void SaveTicket(uint keyId, byte[] data) => Ticket(keyId).SaveTicket(Protect(data));

        internal static bool Exists(uint keyId) => Ticket(keyId).Exists();

        internal static void Delete(uint keyId)
        {
            if (Exists(keyId))
            {
                Ticket(keyId).Delete();
            }
        }

        private static byte[] Protect(byte[] data)
        {
            var workplaceType = WorkplaceType.Hasp;
            try
            {
                var type = workplaceType.GetType();
                
                // The same token is used by Unprotect, so data decrypts only on the same machine
                // and with an assembly carrying the same token.
                var sn = Assembly.GetAssembly(type).GetName().GetPublicKeyToken();

                return ProtectedData.Protect(data, sn, DataProtectionScope.LocalMachine);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        private static bool Unprotect(byte[] data, out byte[] result)
        {
            result = null;
            var workplaceType = WorkplaceType.Hasp;
            try
            {
                var type = workplaceType.GetType();

                var sn = Assembly.GetAssembly(type).GetName().GetPublicKeyToken();

                result = ProtectedData.Unprotect(data, sn, DataProtectionScope.LocalMachine);

                return true;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

    }
}
