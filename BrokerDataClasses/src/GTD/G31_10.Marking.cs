namespace BrokerDataClasses
{
    public partial class G31_10
    {
        /// <summary>
        /// Прежний код маркировки в 31.10 проставляется автоматически.
        /// </summary>
        public bool NeedAutoSetOldMarkingCode { get; set; }

        /// <summary>
        /// Признак маркировки товара (средствами идентификации).
        /// </summary>
        public bool PriznakCIM { get; set; }

        /// <summary>
        /// Количество средств идентификации (маркировки), указываемое вместо кодов.
        /// </summary>
        public int CIMQuantity { get; set; }
    }
}
