namespace BrokerDataClasses
{
    public partial class Declarant
    {
        /// <summary>
        /// Участник не заполнен: нет наименования, номеров и адреса (графы 9 и 14 заполняются из
        /// граф 2 и 8 только пока пусты).
        /// </summary>
        public bool IsClear
        {
            get
            {
                return string.IsNullOrEmpty(OrganizationName) && string.IsNullOrEmpty(ShortName) && string.IsNullOrEmpty(BIN)
                    && string.IsNullOrEmpty(ITN?.BIN) && string.IsNullOrEmpty(ITN?.RNN)
                    && string.IsNullOrEmpty(Address?.City) && string.IsNullOrEmpty(Address?.StreetHouse);
            }
        }

        /// <summary>
        /// Признак контрагента (ContractorIndicatorInt: 1 - да, 0 - нет).
        /// </summary>
        public bool ContractorIndicator
        {
            get { return ContractorIndicatorInt != 0; }
            set { ContractorIndicatorInt = value ? 1 : 0; }
        }
    }
}
