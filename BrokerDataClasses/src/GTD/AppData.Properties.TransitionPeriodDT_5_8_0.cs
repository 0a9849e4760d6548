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
                /// Дата перехода на формат ДТ 5.8.0 (графа 21: только количество ТС).
                /// </summary>
                public static DateTime TransitionPeriodDateDT_5_8_0 { get; set; }
            }
        }
    }
}
