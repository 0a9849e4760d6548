using Sector.Core;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class TransitionPeriodProperty
            {
                /// <summary>
                /// Графа документа заполняется в новом формате (формат ДТ 5.12.0).
                /// Заглушка: правило выбора формата по документу в первом коммите отсутствует,
                /// поэтому решает только наступление перехода на формат ДТ 5.12.0.
                /// </summary>
                public static bool IsNewFormatDT(SaveObject data)
                {
                    return IsTransitionPeriodDateDT_5_12_0;
                }
            }
        }
    }
}
