using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 47: расчёт платежей товара.
    /// </summary>
    public partial class G47 : SaveObject
    {
        public G47()
        {
        }

        public G47(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public bool IsCombineDutyAdvalor { get; set; }

        public G47ItemList List { get; set; } = new G47ItemList();

        /// <summary>
        /// Ставка рефинансирования, которую окно расчёта пени предлагает по умолчанию (последняя введённая).
        /// </summary>
        public static decimal Peni_Rate { get; set; }

        /// <summary>
        /// Коэффициент кратности ставки для расчёта пени (последний введённый).
        /// </summary>
        public static decimal Peni_coef { get; set; }
    }
}
