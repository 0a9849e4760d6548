using System;
using System.Xml.Linq;

namespace Sector.Account.Models.Ticket
{
    /// <summary>
    /// Информация о всех дополнительных услугах лицензии АРМ
    /// </summary>
    public class OptionInfo
    {
        #region .ctor

        /// <summary>
        /// PacketId is an int here, while a licence's PacketId is a Guid. A missing date or id
        /// element throws and aborts parsing of the whole ticket.
        /// </summary>
        public OptionInfo(XElement element)
        {
            PacketId = (int)element.Element("PacketId");
            PacketName = (string)element.Element("PacketName");
            BeginDate = (DateTime)element.Element("BeginDate");
            EndDate = (DateTime)element.Element("EndDate");
            AdvanceDate = (DateTime)element.Element("AdvanceDate");
        }
        #endregion

        /// <summary>
        /// Идентификатор пакета
        /// </summary>
        public int PacketId { get; set; }

        /// <summary>
        /// Наименование пакета
        /// </summary>
        public string PacketName { get; set; }

        /// <summary>
        /// Дата начала использования дополнительных возможностей лицензии АРМ
        /// </summary>
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// Дата окончания использования дополнительных возможностей лицензии АРМ
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Дата окончания предоставления доступа к дополнительным возможностям лицензии АРМ
        /// </summary>
        public DateTime AdvanceDate { get; set; }
    }
}
