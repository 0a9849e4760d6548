using System;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class DTProperty
            {
                /// <summary>
                /// С этого момента электронная копия ДТ (резолюция 2) выгружается по шаблону v1_2.
                /// </summary>
                public static DateTime Solution21SwitchDateTemp { get; set; }

                /// <summary>
                /// Признак представления документов графы 44 заполняется нулем автоматически.
                /// </summary>
                public static bool AutofillG44DocPriznacByZeroEnabled { get; set; }
            }

            public static partial class TransitionPeriodProperty
            {
                /// <summary>
                /// XML-шаблон электронной копии ДТ.
                /// </summary>
                public static string GetPathDT()
                {
                    return Core.FileUtils.GetPath() + @"Templates\dttesadout.xml";
                }
            }
        }
    }
}
