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
                /// С этой даты указания по заполнению графы 31 берутся по коду ТН ВЭД (TnvedInstructions).
                /// </summary>
                public static DateTime TransitionPeriodDateSprG31 { get; set; }
            }
        }
    }
}
