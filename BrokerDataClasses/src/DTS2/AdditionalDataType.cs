using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Дополнительные сведения ДТС-2: номер товара, графа (позиция) и текст сведений.
    /// </summary>
    public class AdditionalDataType : SaveObject
    {
        public AdditionalDataType()
        {
        }

        public AdditionalDataType(SaveObject header)
        {
            MainObject = header;
        }

        public int GoodsNum { get; set; }

        public string PositionNumber { get; set; }

        public string AdditionalInformation { get; set; }
    }
}
