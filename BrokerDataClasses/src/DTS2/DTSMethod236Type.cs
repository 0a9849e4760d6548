namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Методы 2, 3 и 6: стоимость сделки с идентичными (однородными) товарами и корректировки.
    /// </summary>
    public class DTSMethod236Type
    {
        public Method2BasisType Method2Basis { get; set; } = new Method2BasisType();

        public Method2DealCorrectType Method2DealCorrect { get; set; } = new Method2DealCorrectType();

        public QuantityType IdenticalGoodsQuantity { get; set; } = new QuantityType();

        public QuantityType DeclaratedGoodsQuantity { get; set; } = new QuantityType();
    }
}
