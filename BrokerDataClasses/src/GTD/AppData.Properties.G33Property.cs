using System;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            /// <summary>
            /// Настройки графы 33.
            /// </summary>
            public static partial class G33Property
            {
                /// <summary>
                /// Дата начала применения признаков ограничения: с неё товары группируются в списки
                /// и с учётом признаков ограничения.
                /// </summary>
                public static DateTime StartDateTimeOfUseRestrictionSign { get; set; }

                /// <summary>
                /// Графа 33 (подраздел 2, часть 2) вводится вручную; иначе - выбором из классификатора.
                /// </summary>
                public static bool G33PrintC { get; set; }
            }
        }
    }
}
