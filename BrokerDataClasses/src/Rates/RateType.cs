namespace BrokerDataClasses
{
    /// <summary>
    /// Вид ставки для Rates.SelectRate.
    /// </summary>
    public enum RateType
    {
        SBOR,
        SborAutoIn,

        /// <summary>Ставки ВТО (пониженные) на импорт и на экспорт.</summary>
        ВТО_И,
        ВТО_Э,

        /// <summary>Ставки пошлины, акциза и НДС.</summary>
        Duty,
        Excise,
        Nds,
        NDS = Nds,
        Rate_NDS = Nds,
    }
}
