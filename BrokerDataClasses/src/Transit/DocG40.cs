using System;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Предшествующий документ графы 40 ТД: вид (TD, DT, WD...), код таможенного органа, номер.
    /// </summary>
    public class DocG40 : SaveObject
    {
        public DocG40()
        {
        }

        public DocG40(SaveObject owner)
        {
            MainObject = owner;
        }

        public string PrevDocCod { get; set; }

        public string CodeCustom { get; set; }

        public string DocNumber { get; set; }

        /// <summary>Вид документа (код из справочника предшествующих документов).</summary>
        public string DocCode { get; set; }

        public string DocName { get; set; }

        public DateTime DocDate { get; set; }

        /// <summary>Номер товара в предшествующем документе.</summary>
        public string GoodNumber { get; set; }

        /// <summary>Страна таможенного органа.</summary>
        public string CountryCustom { get; set; }

        /// <summary>Дополнительный состав номера документа.</summary>
        public string DopSostav { get; set; }

        /// <summary>
        /// Копирует документ из другой строки графы 40.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is DocG40 doc)
            {
                PrevDocCod = doc.PrevDocCod;
                CodeCustom = doc.CodeCustom;
                DocNumber = doc.DocNumber;
                DocCode = doc.DocCode;
                DocName = doc.DocName;
                DocDate = doc.DocDate;
                GoodNumber = doc.GoodNumber;
                CountryCustom = doc.CountryCustom;
                DopSostav = doc.DopSostav;
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
