namespace BrokerDataClasses
{
    /// <summary>
    /// Вид строки графы 47.
    /// </summary>
    public enum G47ItemType
    {
        Regular,
        RaschetItem,

        /// <summary>Строка платежа по основной ставке.</summary>
        td5100,

        /// <summary>Строка платежа по второй ставке (второй акциз).</summary>
        td5500,

        /// <summary>Строка преференции (освобождения) к строке платежа.</summary>
        Preference,

        Main = Regular,
        Normal = Regular,
        Payment = Regular,
        FILLED = Regular,
        PREFERENCE = Preference,
        COMMON = Regular,
        G47 = Regular,

        /// <summary>Строка НДС (основная) и строка преференции по НДС.</summary>
        Nds = Regular,
        PreferentialNds = Preference,
    }
}
