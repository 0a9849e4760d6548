namespace BrokerDataClasses
{
    public partial class Address
    {
        /// <summary>
        /// Адрес не заполнен: нет индекса, страны, региона, населённого пункта и улицы.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(PostalCode) && string.IsNullOrWhiteSpace(Country?.Code) && string.IsNullOrWhiteSpace(Region)
                && string.IsNullOrWhiteSpace(City) && string.IsNullOrWhiteSpace(StreetHouse);
        }
    }
}
