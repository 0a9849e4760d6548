namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Методы 2, 3: стоимость идентичных товаров в национальной валюте.
    /// </summary>
    public class Method2BasisType
    {
        public decimal IdenticalDealNationalAmount { get; set; }
    }
}
