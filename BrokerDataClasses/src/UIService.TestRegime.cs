using System;
using System.ComponentModel;
using System.Windows;

namespace BrokerDataClasses
{
    /// <summary>
    /// Ответы расчётов без окон: программа без интерфейса задаёт их делегатами.
    /// </summary>
    public static partial class UIService
    {
        /// <summary>
        /// Выбор одной ставки из предложенных (вид ставки, номер товара, код ТН ВЭД, ставки).
        /// </summary>
        public static SelectRates SelectRatesDelegate { get; set; }

        /// <summary>
        /// Ответ на вопрос об очистке платежей.
        /// </summary>
        public static NeedClearPayments NeedClearPaymentsDelegate { get; set; }

        /// <summary>
        /// Ответ на вопрос о загрузке ставок из базы данных.
        /// </summary>
        public static IsNeedLoadRatesFromDB IsNeedLoadRatesFromDBDelegate { get; set; }

        /// <summary>
        /// Режим без интерфейса: к пользователю не обращаться.
        /// </summary>
        public static void SetTestRegime()
        {
            CanInteract = false;
        }
    }
}
