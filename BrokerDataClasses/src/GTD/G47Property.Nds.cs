using System;

namespace BrokerDataClasses
{
    public partial class G47Property
    {
        /// <summary>
        /// День, с которого базовая ставка НДС 16% (до него - 12%).
        /// </summary>
        private static readonly DateTime NdsChangeDate = new DateTime(2026, 1, 1);

        /// <summary>
        /// День, с которого НДС процедуры 40/21 считается от стоимости переработки без прочих платежей.
        /// </summary>
        public static readonly DateTime NdsFromProcessingCostProc4021Date = new DateTime(2026, 4, 11);

        /// <summary>
        /// Ставка НДС пользователя вместо базовой ставки.
        /// </summary>
        public bool UseCustomNDS { get; set; }

        /// <summary>
        /// Ставка НДС пользователя (настройка NDS_G47_DATA; не задана - 0).
        /// </summary>
        public decimal NDS
        {
            get { return Convert.ToDecimal(PropertiesData.GetValue(global::Property._PropertiesEnum.NDS_G47_DATA) ?? 0m); }
            set { PropertiesData.SetValue(global::Property._PropertiesEnum.NDS_G47_DATA, value); }
        }

        /// <summary>
        /// НДС процедур СТЗ считается по строкам графы 40 (по дате каждой строки).
        /// </summary>
        public bool IsCalcFromG40 { get; set; }

        /// <summary>
        /// НДС процедур 40-53, 40-70, 40-90, 40-93, 40-96 считается по строкам графы 40.
        /// </summary>
        public bool IsCalcFromG40Proc4053 { get; set; }

        public bool IsCalcFromG40Proc4070 { get; set; }

        public bool IsCalcFromG40Proc4090 { get; set; }

        public bool IsCalcFromG40Proc4093 { get; set; }

        public bool IsCalcFromG40Proc4096 { get; set; }

        /// <summary>
        /// НДС процедуры 40/21 с 11.04.2026 - от стоимости переработки без прочих платежей (настройка
        /// IS_CALC_NDS_FROM_PROCESSING_COST_PROC_4021; не задана - включена).
        /// </summary>
        public bool IsCalcNDSFromProcessingCostProc4021
        {
            get { return Convert.ToBoolean(PropertiesData.GetValue(global::Property._PropertiesEnum.IS_CALC_NDS_FROM_PROCESSING_COST_PROC_4021) ?? true); }
            set { PropertiesData.SetValue(global::Property._PropertiesEnum.IS_CALC_NDS_FROM_PROCESSING_COST_PROC_4021, value); }
        }

        /// <summary>
        /// Ставка НДС по умолчанию на дату: базовая ставка из ставок НДС, без неё - 12% до 01.01.2026 и 16% с этого дня.
        /// </summary>
        public static decimal GetDefaultNDS(DateTime date)
        {
            RateInfo baseRate = NdsRatesContext.GetBaseRate(date, string.Empty);
            if (baseRate != null)
                return baseRate.TaxAdvalor;
            return date.Date >= NdsChangeDate ? 16m : 12m;
        }
    }
}
