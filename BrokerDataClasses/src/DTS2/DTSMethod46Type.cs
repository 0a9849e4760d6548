namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Методы 4 и 6: цена единицы идентичных товаров и вычеты.
    /// </summary>
    public class DTSMethod46Type
    {
        public Method46BasisType Method46Basis { get; set; } = new Method46BasisType();

        public Method46DeductionType Method46Deduction { get; set; } = new Method46DeductionType();

        public QuantityType DeclaratedGoodsQuantity { get; set; } = new QuantityType();
    }
}
