using System;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Настройки программы.
        /// </summary>
        public static partial class Properties
        {
            /// <summary>
            /// Даты перехода на новые форматы документов.
            /// </summary>
            public static partial class TransitionPeriodProperty
            {
                /// <summary>
                /// С этой даты (графа А) КДТ проверяется и правилами ДТ (формат ДТ 5.12.0).
                /// </summary>
                public static DateTime TransitionPeriodDateDT_5_12_0 { get; set; }

                /// <summary>
                /// Наступил переход на формат ДТ2 (длинные наименования участников - до 120 знаков).
                /// </summary>
                public static bool IsTransitionPeriodDateDT2 { get; set; }

                /// <summary>
                /// Наступил переход на формат ТД 507 (длинные наименования участников ТД).
                /// </summary>
                public static bool IsTransitionPeriodDateTD507 { get; set; }

                /// <summary>
                /// XML-шаблон электронной копии декларации на транспортные средства.
                /// </summary>
                public static string GetPathTDTS()
                {
                    return Core.FileUtils.GetPath() + @"Templates\TDTS.xml";
                }
            }
        }
    }
}
