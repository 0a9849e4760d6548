namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Метод 4: цена единицы идентичных товаров.
    /// </summary>
    public class Method46BasisType
    {
        public decimal IdenticalDealNationalPrice { get; set; }

        /// <summary>Единица измерения цены идентичных товаров.</summary>
        public Unit IdenticalDealCode { get; set; } = new Unit();
    }
}
