/*
 * Stores each ticket as a "<keyId>.ticket" file in Sector\Tickets under the common application
 * data folder, creating that folder whenever a path is built.
 */
using System;
using System.IO;

namespace Sector.Account.Models.Ticket
{
    internal class TicketFileAsFile : ITicketFile
    {
        private uint _keyId;

        public bool TicketExist { get; private set; }

        #region .ctor

        public TicketFileAsFile(uint keyId)
        {
            _keyId = keyId;
            // Existence is sampled once here; SaveTicket and Delete do not update it.
            TicketExist = Exists();
        }
        #endregion

        /// <summary>
        /// ReadAllBytes throws when the file is missing, whereas the registry store returns null in
        /// that case.
        /// </summary>
        public byte[] LoadTicket() => File.ReadAllBytes(GetTicketPath(_keyId.ToString()));

        public void SaveTicket(byte[] data) => File.WriteAllBytes(GetTicketPath(_keyId.ToString()), data);

        public bool Exists() => File.Exists(GetTicketPath(_keyId.ToString()));

        public void Delete()
        {
            if (Exists())
            {
                File.Delete(GetTicketPath(_keyId.ToString()));
            }
        }

        internal string GetTicketPath(string keyId)
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sector\\Tickets");

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            return Path.Combine(dir, keyId + ".ticket");
        }
    }
}
