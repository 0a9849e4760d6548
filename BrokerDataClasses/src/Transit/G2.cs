namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 2 ТД: отправитель.
    /// </summary>
    public class G2 : Declarant
    {
        /// <summary>Код МПО.</summary>
        public string MPO { get; set; }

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
