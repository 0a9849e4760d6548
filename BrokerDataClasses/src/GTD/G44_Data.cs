using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Документ графы 44.
    /// </summary>
    public class G44_Data
    {
        public string DocumentCode { get; set; }

        public int PriznacDocNum { get; set; }

        public DateTime DocumentEndDate { get; set; }

        public decimal ProcessingGoodsCost { get; set; }

        /// <summary>
        /// Графа 8 ДТС-2: код таможенного органа, дата, регистрационный номер и номер товара прошлой ДТ.
        /// </summary>
        public string PrevDocPost { get; set; }

        public DateTime PrevDocDate { get; set; }

        public string PrevDocRegId { get; set; }

        public string PrevDTGoodVal { get; set; }

        /// <summary>
        /// Строка ничем не заполнена.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(DocumentCode) && string.IsNullOrWhiteSpace(PrevDocPost)
                && string.IsNullOrWhiteSpace(PrevDocRegId) && string.IsNullOrWhiteSpace(PrevDTGoodVal)
                && PrevDocDate == DateTime.MinValue;
        }
    }
}
