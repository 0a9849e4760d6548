using System;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Платёжный документ графы B КТС: реквизиты документа и плательщик (БИН или ИИН).
    /// </summary>
    public class PaymentDocument : SaveObject
    {
        public PaymentDocument(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string PrDocumentName { get; set; }

        public string PrDocumentNumber { get; set; }

        public DateTime PrDocumentDate { get; set; }

        public string BIN { get; set; }

        public bool IsBIN { get; set; } = true;

        public bool IsIIN { get; set; }

        public ITN ITN { get; set; } = new ITN();
    }
}
