using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Партии книжки МДП: товары ТД по МДП делятся на партии 1..N; новая партия заводится, когда
    /// последняя уже задействована каким-нибудь товаром.
    /// </summary>
    public partial class TD
    {
        /// <summary>Число заведённых партий МДП.</summary>
        public int MdpPartCount { get; set; } = 1;

        /// <summary>Номера партий МДП по порядку: 1..N (не меньше, чем номера у товаров).</summary>
        [XmlIgnore]
        public List<int> MdpNumParts
        {
            get
            {
                int count = Math.Max(MdpPartCount, Goodys.Count == 0 ? 1 : Goodys.Max(g => g.MDP_PartNumber));
                return Enumerable.Range(1, count).ToList();
            }
        }

        /// <summary>Новую партию можно завести, только когда последняя партия есть у товара.</summary>
        public bool IsAllowAddMdpNumPart()
        {
            int last = MdpNumParts.Count;
            return Goodys.Any(g => g.MDP_PartNumber == last);
        }

        /// <summary>Заводит следующую партию и возвращает её номер.</summary>
        public int GetNextMdpNumPart()
        {
            MdpPartCount = MdpNumParts.Count + 1;
            return MdpPartCount;
        }
    }
}
