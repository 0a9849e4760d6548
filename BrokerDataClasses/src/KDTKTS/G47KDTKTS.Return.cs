namespace BrokerDataClasses.KDTKTS
{
    public partial class G47KDTKTS
    {
        /// <summary>
        /// Валюта суммы к возврату по товару (поле страницы графы 47 под строками платежей).
        /// </summary>
        public string ReturnCurrency { get; set; }

        /// <summary>
        /// Сумма к возврату по товару, в валюте ReturnCurrency.
        /// </summary>
        public decimal ReturnAmount { get; set; }
    }
}
