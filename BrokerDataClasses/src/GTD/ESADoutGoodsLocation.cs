using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Документ о месте нахождения товаров (графа 30).
    /// </summary>
    public class ESADoutGoodsLocation
    {
        public string PrDocumentName { get; set; }

        public string PrDocumentNumber { get; set; }

        public DateTime PrDocumentDate { get; set; }

        /// <summary>
        /// Строка ничем не заполнена.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(PrDocumentName) && string.IsNullOrWhiteSpace(PrDocumentNumber) && PrDocumentDate == DateTime.MinValue;
        }
    }
}
