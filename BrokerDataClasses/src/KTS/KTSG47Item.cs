using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses.KTS
{
    /// <summary>
    /// Строка графы 47 корректировки таможенной стоимости.
    /// </summary>
    public class KTSG47Item : G47Item
    {
        public KTSG47Item()
        {
        }

        public KTSG47Item(SaveObject mainObject) : base(mainObject)
        {
        }

        /// <summary>
        /// Платёжные документы, которыми уплачен платёж строки.
        /// </summary>
        public BindingList<PaymentDocument> PaymentDocuments { get; set; } = new BindingList<PaymentDocument>();
    }
}
