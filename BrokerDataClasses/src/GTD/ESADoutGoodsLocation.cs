using System;
using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Документ о месте нахождения товаров (графа 30).
    /// </summary>
    public class ESADoutGoodsLocation : SaveObject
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

        /// <summary>
        /// Выбор СВХ из справочника (47): документ о его включении в реестр.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprSVHRec svh)
            {
                PrDocumentName = svh.DocName;
                PrDocumentNumber = svh.DocNumber;
                PrDocumentDate = svh.DocDate;
                DoPropertyChanged(string.Empty);
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
