using System;
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Сведения ДТС-1, вводимые в общей таблице расходов: документы графы 6 и ответы граф 7-9
    /// (да/нет с пояснениями), наименования начислений граф 17 и 18.
    /// </summary>
    public class OTR_DTS1 : SaveObject
    {
        public OTR_DTS1(SaveObject mainObject)
        {
            MainObject = mainObject;
            List.Add(new G6_item(this));
        }

        /// <summary>
        /// Документы графы 6 (всегда хотя бы одна строка).
        /// </summary>
        public BindingList<G6_item> List { get; } = new BindingList<G6_item>();

        public bool g7a { get; set; }

        public bool g7b { get; set; }

        public bool g7v { get; set; }

        public string g7v_txt { get; set; }

        public bool g8a { get; set; }

        public bool g8b { get; set; }

        public string g8_txt { get; set; }

        public bool g9a { get; set; }

        public string g9a_txt { get; set; }

        public bool g9b { get; set; }

        public string g9b_txt { get; set; }

        public bool g9c { get; set; }

        public string g17name { get; set; }

        public string g18name { get; set; }

        /// <summary>
        /// Сообщает об изменении всех сведений, чтобы привязанные поля перечитали их.
        /// </summary>
        public void UpdateBinding()
        {
            DoPropertyChanged(null);
        }

        /// <summary>
        /// Документ графы 6 ДТС-1.
        /// </summary>
        public class G6_item : SaveObject
        {
            public G6_item(OTR_DTS1 owner)
            {
                MainObject = owner;
            }

            public string PrDocumentCode { get; set; }

            public string PrDocumentName { get; set; }

            public string PrDocumentNumber { get; set; }

            public DateTime DocumentDate { get; set; }
        }
    }
}
