using System.Xml.Linq;

namespace Sector.Account.Models.Ticket
{
    /// <summary>
    /// Информация о ключе защиты
    /// </summary>
    internal class KeyInfo
    {
        #region .ctor

        public KeyInfo(XElement element)
        {
            // A missing keyId attribute or WorkplaceType element throws ArgumentNullException in
            // the cast. Missing string elements become null.
            KeyId = (uint)element.Attribute("keyId");
            WorkplaceType = (WorkplaceType)(int)element.Element("WorkplaceType");
            WorkplaceNumber = (string)element.Element("WorkplaceNumber");
            StationId = (string)element.Element("StationId");
        }
        #endregion
        
        /// <summary>
        /// Уникальный номер ключа, сгенерированный производителем ключа.
        /// </summary>
        public uint KeyId { get; set; }

        /// <summary>
        /// Тип ключа
        /// </summary>
        public WorkplaceType WorkplaceType { get; set; }

        /// <summary>
        /// Номер АРМ лицензии
        /// </summary>
        public string WorkplaceNumber { get; set; }

        /// <summary>
        /// Идентификатор станции АРМ лицензии
        /// </summary>
        public string StationId { get; set; }
    }
}
