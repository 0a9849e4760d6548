using Sector.Core;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Строка дополнительных сведений ДТС: номер товара, вид сведений (2, 3, 9) и их текст.
    /// </summary>
    public class AdditionalDataItem : SaveObject
    {
        public AdditionalDataItem()
        {
        }

        public AdditionalDataItem(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public int GoodyNum { get; set; }

        /// <summary>Графа (позиция) ДТС, к которой относятся сведения.</summary>
        public string PositionNumber { get; set; }

        public string CVDAdditionalInformationKindCode { get; set; }

        public string AdditionalInformation { get; set; }
    }
}
