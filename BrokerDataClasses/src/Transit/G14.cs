namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 14 ТД по решению 2: декларант (перевозчик) и документ, подтверждающий его статус.
    /// </summary>
    public class G14 : Declarant
    {
        /// <summary>Вид документа перевозчика (код).</summary>
        public string CarrierDocumentCode { get; set; }

        public string CarrierDocumentNumber { get; set; }

        /// <summary>Участник одной строкой для графы на форме.</summary>
        public string StringValue { get; set; }

        /// <summary>
        /// Собирает StringValue: «наименование, адрес» без пустых частей.
        /// </summary>
        public void ReCalcStringValue()
        {
            StringValue = TDText.Join(OrganizationName, TDText.Address(Address));
            DoPropertyChanged(nameof(StringValue));
        }
    }
}
