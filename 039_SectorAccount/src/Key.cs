/*
 * Enumerates protection keys, connects a key to its stored ticket profile and exchanges tickets
 * with the licensing server. GetAll asks TestKey for hardware keys only when the session test
 * succeeds, then always appends a virtual key built from a hash of the hardware info. Connect
 * builds a Profile from the ticket stored under the key id and initializes it. Refresh fetches a
 * new ticket and stores it through TicketFile, and Activate sends a code before calling Refresh.
 * The private constructor and Profile.Initialize both run CheckEvidence, which compares
 * strong-name public keys and throws SecurityException on a mismatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sector.Account.Advanced;
using CryptLibrary;
using Sector.Account.Clients;
using Sector.Account.Helpers;
using Sector.Account.Models.Ticket;
using System.Security.Policy;
using System.Reflection;
using Sector.Account.Models;
using Sector.Account.Clients.Commands;

namespace Sector.Account
{
    /// <summary>
    /// Класс работы с ключом защиты.
    /// </summary>
    public sealed class Key
    {
        /// <summary>
        /// Every instance, including each one created in GetAll, runs the evidence check against
        /// the default reference type, so a mismatch makes key enumeration itself throw.
        /// </summary>
        private Key() => CheckEvidence();

        /// <summary>
        /// Метод получения коллекции найденных ключей защиты.
        /// </summary>
        /// <returns>
        /// Коллекция найденных ключей защиты.
        /// </returns>
        /// <remarks>Последним всегда будет виртуальный ключ защиты.</remarks>
        public static List<Key> GetAll()
        {
            var keys = new List<Key>();
            // When the session test fails or throws, no hardware keys are queried and the list
            // holds only the virtual key.
            var session = GetSessionInfo();

            if (session)
            {
                foreach (var key in TestKey.GetList())
                {
                    keys.Add(new Key
                    {
                        KeyId = key,
                        Workplace = TestKey.GetWorkPlace(key).ToString(),
                        WorkplaceType = WorkplaceType.Hasp
                    });
                }
            }

            // The virtual key is always last; its id is the hardware info's hash code cast to
            // uint, so a hash of -1 becomes 4294967295.
            keys.Add(new Key
            {
                KeyId = (uint)HardwareInfo.Load().GetHashCode(),
                Workplace = string.Empty,
                WorkplaceType = WorkplaceType.Virtual
            });

            return keys;
        }

        private static bool GetSessionInfo()
        {
            try
            {
                // Any exception from the test, cancellation included, is turned into false rather
                // than propagated.
                return TaskCancelation.Test(TestKey.GetResult);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Идентификатор ключ защиты.
        /// </summary>
        public uint KeyId { get; set; }

        /// <summary>
        /// АРМ с которым может работать ключ защиты.
        /// </summary>
        public string Workplace { get; set; }

        /// <summary>
        /// Тип ключа защиты.
        /// </summary>
        public WorkplaceType WorkplaceType { get; set; }

        /// <summary>
        /// Номер ГТД
        /// </summary>
        public int GtdNumber
        {
            get
            {
                // Only Hasp keys carry a GTD number; other key types read 0 and silently ignore
                // writes.
                if (WorkplaceType != WorkplaceType.Hasp) return 0;
                return TestKey.ReadGtdNumber(KeyId);
            }

            set
            {
                if (WorkplaceType != WorkplaceType.Hasp) return;
                TestKey.WriteGtdNumber(KeyId, value);
            }
        }

        /// <summary>
        /// With no type given, the assembly that defines TicketState is the reference. The
        /// AppDomain's strong-name key is first compared with a fixed key and accepted on a match;
        /// otherwise it must equal the reference assembly's key. A strong name missing on either
        /// side, or any difference, prints the caller key or a placeholder to the console and
        /// throws SecurityException.
        /// </summary>
        public static void CheckEvidence(Type type = null)
        {
            if (type == null)
            {
                var ticketState = TicketState.Normal;
                type = ticketState.GetType();
            }

            var callerSn = System.AppDomain.CurrentDomain.Evidence.GetHostEvidence<StrongName>();

            var assembly = Assembly.GetAssembly(type);
            var stackTrace = assembly.Evidence.GetHostEvidence<StrongName>();

            // A match on this fixed key skips the comparison with the reference assembly entirely.
            if (callerSn != null && callerSn.PublicKey.ToString() == "002400000480000094000000060200000024000052534131000400000100010007D1FA57C4AED9F0A32E84AA0FAEFD0DE9E8FD6AEC8F87FB03766C834C99921EB23BE79AD9D5DCC1DD9AD236132102900B723CF980957FC4E177108FC607774F29E8320E92EA05ECE4E821C0A5EFE8F1645C4C0C93C1AB99285D622CAA652C1DFAD63D745D6F2DE5F17E5EAF0FC4963D261C8A12436518206DC093344D5AD293")
            {
                return;
            }

            if (callerSn == null || stackTrace == null || callerSn.PublicKey.ToString() != stackTrace.PublicKey.ToString())
            {
                if (callerSn != null && callerSn.PublicKey != null)
                {
                    Console.WriteLine(callerSn.PublicKey.ToString());
                }
                else
                {
                    Console.WriteLine("Unknown callerSn");
                }

                throw new System.Security.SecurityException("Unauthorized execution detected, caller assembly unknown.");
            }
        }

        private static void SaveTicket(uint keyId, byte[] result)
        {
            // A null or empty server ticket is rejected before anything is written, so the ticket
            // already stored for this key stays in place.
            if (result == null || result.Length == 0)
            {
                throw new Exception("Не удалось сохранить тикет");
            }

            TicketFile.SaveTicket(keyId, result);
        }

        public override string ToString()
        {
            switch (WorkplaceType)
            {
                case WorkplaceType.Hasp:
                    return $"Локальный ключ: {Workplace}";
                case WorkplaceType.Virtual:
                    return "Этот компьютер";
                default:
                    return "Неизвестный тип ключа.";
            }
        }

        public IProfile Connect()
        {
            // The constructor loads and verifies the stored ticket; Initialize then matches it
            // against this key and station. Its boolean result is discarded, so callers learn the
            // outcome only through the profile's ProfileState.
            var profile = new Profile(this);
            profile.Initialize();

            return profile;
        }

        public void Refresh()
        {
            var client = new LicensesClient();

            // If the server is unreachable, Refresh throws and leaves the stored ticket untouched.
            if (client.Ping())
            {
                var result = client.Refresh(KeyId, WorkplaceType);

                if (result.ResultCode == ResultCode.Error)
                {
                    // On an error, the stored ticket is deleted only when the response also
                    // carries a non-empty ticket; the server's message is thrown in both cases.
                    if (result.Ticket != null && result.Ticket.Length > 0)
                    {
                        TicketFile.Delete(KeyId);
                    }

                    throw new Exception(result.ErrorMessage);
                }

                // Any code other than Error saves the returned ticket, replacing the one stored
                // under this key id.
                SaveTicket(KeyId, result.Ticket);
            }
            else
            {
                throw new Exception("Сервер авторизации не доступен!");
            }
        }

        internal void RequirePromoExpertVed(string workplaceNumber)
        {
            var client = new LicensesClient();

            if (client.Ping())
            {
                var result = client.RequirePromoExpertVed(workplaceNumber);
                // Codes other than OK, Error and Conflict fall out of the switch and return
                // silently, just like OK.
                switch (result.ResultCode)
                {
                    case ResultCode.OK:
                        return;
                    case ResultCode.Error:
                    case ResultCode.Conflict:
                        throw new Exception(result.ErrorMessage);
                }
            }
            else
            {
                throw new Exception("Сервер авторизации не доступен!");
            }
        }

        /// <summary>
        /// Метод активации лицензии посредством кода активации.
        /// </summary>
        /// <param name="activationCode">Код активации лицензии.</param>
        public void Activate(string activationCode)
        {
            var client = new LicensesClient();

            if (client.Ping())
            {
                // The activation result is not inspected; Refresh then fetches and stores the
                // ticket, so a failed activation shows up as an error from Refresh.
                client.Activate(activationCode);
                Refresh();
            }
            else
            {
                throw new Exception("Сервер авторизации не доступен!");
            }
        }

        /// <summary>
        /// MemoryStream.ToArray returns a new array, so the buffer passed to CryptUtil.Crypt,
        /// together with the public key of CryptUtil's own assembly, is a copy of the input and is
        /// what gets returned.
        /// </summary>
        public static byte[] LoadLibraryInfo(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                var buffer = stream.ToArray();

                var publucKey = typeof(CryptUtil).Assembly.GetName().GetPublicKey();
                CryptUtil.Crypt(buffer, publucKey);

                return buffer;
            }
        }
    }
}
