namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Методы 5 и 6: расчётная стоимость.
    /// </summary>
    public class DTSMethod56Type
    {
        public Method56BasisType Method56Basis { get; set; } = new Method56BasisType();
    }
}
