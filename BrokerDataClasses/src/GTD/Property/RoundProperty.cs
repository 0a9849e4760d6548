namespace BrokerDataClasses.Property
{
    /// <summary>
    /// Настройки округления таблицы стоимостей и ДТС.
    /// </summary>
    public class RoundProperty
    {
        /// <summary>
        /// Режим округления таблицы стоимостей (настройка TableCostRoundMode): 3 - прежний (копейки переносятся
        /// между товарами с сохранением итога), 5 - итоговое округление графы 45 (половина - от нуля).
        /// </summary>
        public int TableCostRoundMode { get; set; }

        /// <summary>
        /// Таможенная стоимость ДТС (графа 25) берётся из данных XML документа.
        /// </summary>
        public bool DtsCustomsValueFromXmlData { get; set; }

        /// <summary>
        /// Отключить перенос разницы округления таблицы стоимостей (DisableDeltaTableCosts): не настраивается, всегда false.
        /// </summary>
        public bool DisableDeltaTableCosts
        {
            get { return false; }
        }

        /// <summary>
        /// Банковское округление (половина - к чётному) вне режима итогового округления графы 45.
        /// </summary>
        public bool UseBankRounding { get; set; }
    }
}
