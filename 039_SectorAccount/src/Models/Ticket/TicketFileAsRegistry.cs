/*
 * Stores tickets as binary values under Software\Sector\Utils\Tickets in the current user's
 * registry hive, one value per key id. Value names get a "_v2" suffix, plus "_debug" when
 * SectorClientBase.IsDebug is set, so key 123 maps to "123_v2" or "123_v2_debug". Each operation
 * opens the subkey, creating it if absent, and disposes it afterwards.
 */
using System.Collections.Generic;
using System.Linq;

using Sector.Account.Clients;

using Microsoft.Win32;

namespace Sector.Account.Models.Ticket
{
    internal class TicketFileAsRegistry : ITicketFile
    {
        private string _keyId;

        public bool TicketExist { get; private set; }

        #region .ctor
        public TicketFileAsRegistry(uint keyId)
        {
            _keyId = string.Format("{0}_v2", keyId);

            if (SectorClientBase.IsDebug)
            {
                _keyId += "_debug";
            }

            TicketExist = Exists();
        }
        #endregion

        public void Delete()
        {
            using (var regKey = GetTicketPath())
            {
                if (regKey != null)
                {
                    // DeleteValue throws when the value does not exist, so callers that are unsure
                    // check Exists first, as TicketFile.Delete does.
                    regKey.DeleteValue(_keyId.ToString());
                }
            }
        }

        public bool Exists()
        {
            using (var regKey = GetTicketPath())
            {
                if (regKey != null)
                {
                    // All value names are listed and compared with exact string equality.
                    var names = new List<string>(regKey.GetValueNames()).Where(v => v == _keyId.ToString());
                    return names.FirstOrDefault() != null;
                }
            }
            return false;
        }

        public byte[] LoadTicket()
        {
            using (var regKey = GetTicketPath())
            {
                if (regKey != null)
                {
                    // A value that is missing or not binary comes back as null through the as
                    // cast.
                    return regKey.GetValue(_keyId.ToString()) as byte[];
                }
            }
            return null;
        }

        public void SaveTicket(byte[] data)
        {
            using (var regKey = GetTicketPath())
            {
                if (regKey != null)
                {
                    regKey.SetValue(_keyId.ToString(), data);
                }
            }
        }

        internal RegistryKey GetTicketPath()
        {
            // CreateSubKey opens the key with write access or creates it, so even Exists and
            // LoadTicket create the path.
            var regKey = Registry.CurrentUser.CreateSubKey("Software\\Sector\\Utils\\Tickets");

            if (regKey != null)
            {
                return regKey;
            }
            return null;
        }
    }
}
