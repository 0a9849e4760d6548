using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Sector.Account.Models.Ticket
{
    /// <summary>
    /// Информация о лицензии
    /// </summary>
    internal class LicenseInfo
    {
        #region .ctor

        public LicenseInfo(XElement element)
        {
            // All type, packet and date elements are required; a missing one throws in its cast. A
            // missing PacketName just gives null.
            LicenseType = (LicenseType)(int)element.Element("LicenseType");
            PacketId = (Guid)element.Element("PacketId");
            PacketName = (string)element.Element("PacketName");
            CreateDate = (DateTime)element.Element("CreateDate");
            BeginDate = (DateTime)element.Element("BeginDate");
            EndDate = (DateTime)element.Element("EndDate");

            var roles = new List<string>();

            // The Roles and AllRoles elements must both exist, or the constructor throws. Role
            // elements at any depth are collected, and an empty element gives an empty list.
            foreach (var role in element.Element("Roles").Descendants("Role"))
            {
                roles.Add((string)role);
            }
            Roles = roles;

            var allRoles = new List<string>();

            foreach (var role in element.Element("AllRoles").Descendants("Role"))
            {
                allRoles.Add((string)role);
            }
            AllRoles = allRoles;
        }
        #endregion

        /// <summary>
        /// Тип лицензии
        /// </summary>
        public LicenseType LicenseType { get; private set; }

        /// <summary>
        /// Идентификатор пакета лицензии
        /// </summary>
        public Guid PacketId { get; set; }

        /// <summary>
        /// Наименование пакета лицензии
        /// </summary>
        public string PacketName { get; set; }

        /// <summary>
        /// Дата создания лицензии
        /// </summary>
        public DateTime CreateDate { get; private set; }

        /// <summary>
        /// Дата начала действия лицензии
        /// </summary>
        public DateTime BeginDate { get; private set; }

        /// <summary>
        /// Дата окончания действия лицензии
        /// </summary>
        public DateTime EndDate { get; private set; }

        /// <summary>
        /// Роли лицензии
        /// </summary>
        public IEnumerable<string> Roles { get; private set; }

        /// <summary>
        /// Все роли лицензии
        /// </summary>
        public IEnumerable<string> AllRoles { get; private set; }
    }
}
