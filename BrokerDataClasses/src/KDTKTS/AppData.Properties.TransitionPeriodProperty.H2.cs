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
                /// Документ с датой расчёта date заполняется в новом формате: дата не раньше перехода на формат ДТ 5.12.0.
                /// </summary>
                public static bool IsNewFormatDT(DateTime date)
                {
                    return date >= TransitionPeriodDateDT_5_12_0;
                }
            }
        }
    }
}
