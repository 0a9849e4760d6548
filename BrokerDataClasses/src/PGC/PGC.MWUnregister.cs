namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGC
    {
        /// <summary>
        /// Отписывает расчёт обеспечения от событий перед тем, как он отбрасывается. На события своих
        /// граф он не подписывается, поэтому отписывать нечего.
        /// </summary>
        public void UnregisterEventHandlersKDT()
        {
        }
    }
}
