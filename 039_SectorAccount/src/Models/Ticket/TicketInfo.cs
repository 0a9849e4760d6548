/*
 * Parses a ticket XML document into customer, key, license and option data, and derives the
 * current license, expiry date and profile state from it. The constructor first verifies the
 * signature through SignInfo, which throws on failure. Only then does it read the Ticket
 * attributes, the first Key element and every License and Option element. Most getters go through
 * GetCurrentLicense, which picks the license covering today or else the one that ends last.
 * GetProfileState depends only on the ticket's creation time and lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Sector.Account.Models.Ticket
{
    /// <summary>
    /// Информация (содержимое) в файле тикета
    /// </summary>
    internal sealed class TicketInfo
    {
        private XDocument XmlDoc;

        #region Properties
        /// <summary>
        /// Идентификатор лицензии в базе данных
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Идентификатор учетной записи в базе данных
        /// </summary>
        public int CustomerId { get; private set; }

        /// <summary>
        /// Короткое наименование учетной записи владельца лицензии
        /// </summary>
        public string CustomerShortName { get; private set; }

        /// <summary>
        /// Полное наименование учетной записи владельца лицензии
        /// </summary>
        public string CustomerFullName { get; private set; }

        /// <summary>
        /// БИН учетной записи владельца лицензии
        /// </summary>
        public string IIN { get; private set; }

        /// <summary>
        /// Дата создания лицензии
        /// </summary>
        private DateTime Created { get; set; }

        /// <summary>
        /// Период действия лицензии в днях
        /// </summary>
        private int LifeTime { get; set; }

        /// <summary>
        /// Информация о ключе защиты
        /// </summary>
        private KeyInfo KeyInfo { get; set; }

        /// <summary>
        /// Коллекция информаций о таких лицензиях, как Profile, NomenclatureRf, CommonCodeTax, CommonCodeEaes, Version3
        /// </summary>
        private List<LicenseInfo> Licenses { get; set; }

        /// <summary>
        /// Коллекция информаций об опциях таких лицензиях, как Profile, NomenclatureRf, CommonCodeTax, CommonCodeEaes, Version3
        /// </summary>
        public List<OptionInfo> Options { get; set; }

        /// <summary>
        /// Информацию о подписи тикета
        /// </summary>
        private SignInfo SignInfo { get; set; }

        private string xmlValue { get; set; }
        #endregion

        #region .ctor

        internal TicketInfo(string xmlData)
        {
            xmlValue = xmlData;

            SignInfo = new SignInfo(xmlData);
            // The signature is checked before any field is read, so an unverified document never
            // populates the object.
            SignInfo.CheckCert();

            XmlDoc = XDocument.Parse(xmlData);

            // First throws if there is no Ticket or Key element.
            TicketAttribute(XmlDoc.Descendants("Ticket").First());
            KeyInfo = new KeyInfo(XmlDoc.Descendants("Key").First());

            Licenses = new List<LicenseInfo>();

            foreach (var licenseXml in XmlDoc.Descendants("License"))
            {
                Licenses.Add(new LicenseInfo(licenseXml));
            }

            Options = new List<OptionInfo>();

            foreach (var optionXml in XmlDoc.Descendants("Option"))
            {
                Options.Add(new OptionInfo(optionXml));
            }
        }
        #endregion

        internal static int GetVersion(string xmlData)
        {
            // The explicit int cast throws if the version attribute is missing, and First throws
            // if there is no TransferDocument element.
            return (int)XDocument.Parse(xmlData).Descendants("TransferDocument").First().Attribute("version");
        }

        private void TicketAttribute(XElement element)
        {
            var customerId = (string)element.Attribute("customerId");

            // A missing, blank or non-numeric customerId leaves CustomerId at 0. The id, created
            // and lifeTime casts throw when their attribute is missing.
            if (!string.IsNullOrWhiteSpace(customerId))
            {
                if (Int32.TryParse(customerId, out int cutomerIdValue))
                {
                    CustomerId = cutomerIdValue;
                }
            }

            CustomerShortName = (string)element.Attribute("customerShortName");
            CustomerFullName = (string)element.Attribute("customerFullName");
            Id = (Guid)element.Attribute("id");
            IIN = (string)element.Attribute("IIN");
            // The timestamp keeps its offset and is converted to UTC, so a time written with
            // +03:00 is stored three hours earlier.
            Created = ((DateTimeOffset)element.Attribute("created")).UtcDateTime;
            LifeTime = (int)element.Attribute("lifeTime");
        }

        private LicenseInfo GetCurrentLicense()
        {
            var currentDate = DateTime.Today;

            // Both bounds are inclusive and compared with local today; if several licenses cover
            // today, the first in document order wins.
            var result = Licenses.FirstOrDefault(x => x.BeginDate <= currentDate && x.EndDate >= currentDate);

            if (result == null && Licenses.Any())
            {
                // When nothing covers today, the license with the latest EndDate is used, whether
                // it lies in the past or the future; an empty list gives null.
                result = Licenses.OrderByDescending(x => x.EndDate).FirstOrDefault();
            }

            return result;
        }

        public IEnumerable<string> GetRolesValue()
        {
            var license = GetCurrentLicense();
            return license == null ? new List<string>() : license.Roles;
        }

        public IEnumerable<string> GetAllRolesValue()
        {
            var license = GetCurrentLicense();
            return license == null ? new List<string>() : license.AllRoles;
        }

        public IWorkplace GetWorkplace()
        {
            var license = GetCurrentLicense();
            // The workplace is built from KeyInfo alone; the current license does not affect it.
            var result = new Workplace
            {
                Id = KeyInfo.KeyId,
                WorkplaceType = KeyInfo.WorkplaceType,
                Number = KeyInfo.WorkplaceNumber,
                StationId = KeyInfo.StationId
            };

            return result;
        }

        public LicenseType GetLicenseType()
        {
            var license = GetCurrentLicense();
            return license == null ? LicenseType.None : license.LicenseType;
        }

        public DateTime GetExpireDate()
        {
            var license = GetCurrentLicense();

            if (license == null)
            {
                return DateTime.MinValue;
            }

            if (license.LicenseType == LicenseType.Advance)
            {
                // EndDate is inclusive, so expiry is the following day.
                return license.EndDate.AddDays(1);
            }

            var expireDate = DateTime.MinValue;

            // In EndDate order, each non-Advance license sets the expiry if it is first, or if the
            // previous entry has the same PacketId and ends the day before it begins. Packet
            // licenses for days 1–10 and 11–20 give day 21. If the second began on day 12, it
            // would be skipped and the result would be day 11.
            var licenseInfoArray = Licenses.OrderBy(x => x.EndDate).ToArray();

            for (var i = 0; i < licenseInfoArray.Length; i++)
            {
                var current = licenseInfoArray[i];
                var prev = i > 0 ? licenseInfoArray[i - 1] : null;
                if (licenseInfoArray[i].LicenseType != LicenseType.Advance)
                {
                    if (prev != null)
                    {
                        if (prev.PacketId != current.PacketId)
                            continue;
                        if (prev.EndDate.AddDays(1) != current.BeginDate)
                            continue;
                    }
                    expireDate = licenseInfoArray[i].EndDate;
                }
            }

            // MinValue means no license qualified and is returned as is; otherwise the day after
            // the last EndDate is returned.
            return expireDate == DateTime.MinValue ? expireDate : expireDate.AddDays(1);
        }

        public DateTime GetLicenseBeginDate()
        {
            var license = GetCurrentLicense();
            return license == null ? DateTime.MinValue : license.BeginDate;
        }

        public TicketState GetProfileState()
        {
            var result = TicketState.Normal;

            // LifeTime / 2 uses integer division. With created at the start of day 0 and lifeTime
            // 30, the state is Normal through day 15, Warning from day 16 and TicketExpired from
            // day 31.
            if (DateTime.Today > Created.AddDays(LifeTime / 2))
            {
                result = TicketState.Warning;
            }

            if (DateTime.Today > Created.AddDays(LifeTime))
            {
                result = TicketState.TicketExpired;
            }

            // A creation time still in the future, compared in UTC, overrides the other states and
            // yields Invalid.
            if (DateTime.UtcNow < Created)
            {
                result = TicketState.Invalid;
            }

            return result;
        }

        public IEnumerable<string> GetRoles()
        {
            return GetRolesValue();
        }

        public IEnumerable<string> GetAllRoles()
        {
            return GetAllRolesValue();
        }
    }
}
