using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Средство таможенной идентификации (графа 20 ТД по решению 2); MainObject - декларация.
    /// </summary>
    public class IdentifierMeans : SaveObject
    {
        public IdentifierMeans()
        {
        }

        public IdentifierMeans(BrokerSaveObject owner)
        {
            MainObject = owner;
        }

        /// <summary>Код способа идентификации.</summary>
        public string CustomsIdentificationMethodCode { get; set; }

        /// <summary>Номера (сведения) средств идентификации.</summary>
        public string CustomsIdentificationMeansIdDetails { get; set; }

        /// <summary>Количество пломб.</summary>
        public int SealQuantity { get; set; }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(CustomsIdentificationMethodCode) && string.IsNullOrEmpty(CustomsIdentificationMeansIdDetails) && SealQuantity == 0;
        }
    }
}
