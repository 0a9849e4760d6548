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
                /// С этой даты доступна форма ДТС-2 (методы 2-6).
                /// </summary>
                public static DateTime TransitionPeriodDateDTS2 { get; set; }
            }
        }
    }
}
