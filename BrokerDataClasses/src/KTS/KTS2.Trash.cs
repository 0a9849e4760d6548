using System;

namespace BrokerDataClasses.KTS
{
    /// <summary>
    /// КТС в корзине: восстановление и окончательное удаление (таблица KTS).
    /// </summary>
    public partial class KTS2
    {
        public static void RecoveryKTSFromTrash(Guid id)
        {
            TrashSql.Execute(TrashSql.Recover, "KTS", id);
        }

        public static void DeleteKTSFromDB(Guid id)
        {
            TrashSql.Execute(TrashSql.Delete, "KTS", id);
        }
    }
}
