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
        public static Func<RateType, int, string, BindingList<RateInfo>, RateInfo> SelectRatesDelegate { get; set; }

        /// <summary>
        /// Ответ на вопрос об очистке платежей.
        /// </summary>
        public static Func<string, string, MessageBoxButton, MessageBoxImage, MessageBoxResult> NeedClearPaymentsDelegate { get; set; }

        /// <summary>
        /// Ответ на вопрос о загрузке ставок из базы данных.
        /// </summary>
        public static Func<string, string, MessageBoxButton, MessageBoxImage, MessageBoxResult> IsNeedLoadRatesFromDBDelegate { get; set; }

        /// <summary>
        /// Режим без интерфейса: к пользователю не обращаться.
        /// </summary>
        public static void SetTestRegime()
        {
            CanInteract = false;
        }
    }
}
