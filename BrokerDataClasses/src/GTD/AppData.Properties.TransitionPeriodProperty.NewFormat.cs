using System;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class TransitionPeriodProperty
            {
                /// <summary>
                /// Документ с датой расчёта date заполняется в новом формате: дата не раньше даты
                /// перехода на формат ДТ 5.12.0.
                /// </summary>
                public static bool IsNewFormatDT(DateTime date)
                {
                    return date.Date >= TransitionPeriodDateDT_5_12_0.Date;
                }
            }
        }
    }
}
