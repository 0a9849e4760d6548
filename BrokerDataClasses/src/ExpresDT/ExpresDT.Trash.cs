using System;

namespace BrokerDataClasses.ExpresDT
{
    /// <summary>
    /// Экспресс-ДТ в корзине: восстановление и окончательное удаление (таблица ExpresDT).
    /// </summary>
    public partial class ExpresDT
    {
        public static void RecoveryExpresDTFromTrash(Guid id)
        {
            TrashSql.Execute(TrashSql.Recover, "ExpresDT", id);
        }

        public static void DeleteExpresDTFromDB(Guid id)
        {
            TrashSql.Execute(TrashSql.Delete, "ExpresDT", id);
        }
    }
}
