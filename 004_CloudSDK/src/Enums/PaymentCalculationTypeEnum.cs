namespace Cloud.SDK.Enums
{
    /// <summary>
    /// There is no zero member, so default(PaymentCalculationTypeEnum) is not a named value; the
    /// empty payment is 1000, well apart from the real payment kinds 1 to 8.
    /// </summary>
    public enum PaymentCalculationTypeEnum
    {
        /// <summary>
        /// Сбор
        /// </summary>
        Sbor = 1,

        /// <summary>
        /// Пошлина
        /// </summary>
        Duty = 2,

        /// <summary>
        /// Акцизы
        /// </summary>
        Excise = 3,

        /// <summary>
        /// НДС
        /// </summary>
        NDS = 4,

        /// <summary>
        /// Пошлина по безопасности
        /// </summary>
        SafeDuty = 5,

        /// <summary>
        /// Прочие платежи
        /// </summary>
        OtherPayment = 6,

        /// <summary>
        /// Антидемпинговая пошлина (специальная пошлина)
        /// </summary>
        Antideping = 7,

        /// <summary>
        /// Cпециальные защитные пошлины (ввоз на территории РК)
        /// </summary>
        Special = 8,

        /// <summary>
        /// Пустой платеж (когда платежей нет)
        /// </summary>
        None = 1000
    }
}
