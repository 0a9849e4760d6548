namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Количество товара в единице измерения (с кодом и справочником единицы для электронной копии).
    /// </summary>
    public class QuantityType
    {
        public decimal QuantityGoods { get; set; }

        public Unit Unit { get; set; } = new Unit();
    }
}
