using System;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Транзитная декларация в корзине: окончательное удаление (таблица GTD).
    /// </summary>
    public partial class TD
    {
        public static void DeleteGTD(Guid id)
        {
            TrashSql.Execute(TrashSql.Delete, "GTD", id);
        }
    }
}
