using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Заглушка контекста пользователя и служб справочников (служба ставок, фасад справочников): их в репозитории нет.
    /// Вызовы ничего не создают.
    /// </summary>
    public static partial class AppData
    {
        public static void InitializeContext(Guid userId)
        {
        }

        public static void CreateCatServices(bool remote)
        {
        }
    }
}
