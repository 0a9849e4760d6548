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

        Duty = AduavnayaPoshlina,
        Excise = Aktsiz,
        Sbor = Fee,
        AkzTax = Aktsiz,
        Proceeds = Aktsiz,
        NDS = Nds,
        НДС = Nds,

        /// <summary>Антидемпинговая (компенсационная) пошлина.</summary>
        Compensation = ВозвратНДС + 1,

        /// <summary>Специальная пошлина.</summary>
        Special,

        /// <summary>Защитная пошлина.</summary>
        Protduty,

        ExcisePayment = Aktsiz,
        okAkz = Aktsiz,
        okSbor = Fee,
        okTam = AduavnayaPoshlina,
        okAntidemp = Compensation,
        omakNDS = Nds,
        /// <summary>Строка суммы платежа (пошлины), входящей в основу НДС.</summary>
        PaymentAmount = AduavnayaPoshlina,
    }
}
