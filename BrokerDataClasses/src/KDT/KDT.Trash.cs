using System;

namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// КДТ в корзине: восстановление и окончательное удаление (таблица KDT).
    /// </summary>
    public partial class KDT
    {
        public static void RecoveryKDTFromTrash(Guid id)
        {
            TrashSql.Execute(TrashSql.Recover, "KDT", id);
        }

        public static void DeleteKDTFromDB(Guid id)
        {
            TrashSql.Execute(TrashSql.Delete, "KDT", id);
        }
    }
}
