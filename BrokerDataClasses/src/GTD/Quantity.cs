namespace BrokerDataClasses
{
    /// <summary>
    /// Количество в единице измерения; StringValue - количество, введённое текстом. Два
    /// количества равны при равных числе, коде единицы и тексте.
    /// </summary>
    public class Quantity
    {
        public decimal QuantityGoods { get; set; }

        public Unit Unit { get; set; } = new Unit();

        public string StringValue { get; set; }

        public override bool Equals(object obj)
        {
            return obj is Quantity other && QuantityGoods == other.QuantityGoods && Unit?.Code == other.Unit?.Code && StringValue == other.StringValue;
        }

        public override int GetHashCode()
        {
            return QuantityGoods.GetHashCode() ^ (Unit?.Code ?? string.Empty).GetHashCode();
        }
    }
}
