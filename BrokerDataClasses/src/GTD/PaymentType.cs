namespace BrokerDataClasses
{
    /// <summary>
    /// Вид платежа графы 47.
    /// </summary>
    public enum PaymentType
    {
        Fee,
        SborFee,
        AduavnayaPoshlina,
        Aktsiz,
        Nds,

        /// <summary>Возврат НДС.</summary>
        ВозвратНДС,
    }
}
