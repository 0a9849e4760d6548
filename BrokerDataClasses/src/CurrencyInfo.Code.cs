namespace BrokerDataClasses
{
    public partial class CurrencyInfo
    {
        /// <summary>
        /// Буквенный код валюты (USD, EUR...), по которому её ищут в курсах документа.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Число единиц валюты, за которое дан курс Rate (то же, что Quantity).
        /// </summary>
        public decimal Base
        {
            get { return Quantity; }
            set { Quantity = (int)value; }
        }
    }
}
