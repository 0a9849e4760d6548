using System;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// ДТС в корзине: восстановление и окончательное удаление (таблица DTS).
    /// </summary>
    public partial class DTS
    {
        public static void RecoveryDTSFromTrash(Guid id)
        {
            TrashSql.Execute(TrashSql.Recover, "DTS", id);
        }

        public static void DeleteDTSFromDB(Guid id)
        {
            TrashSql.Execute(TrashSql.Delete, "DTS", id);
        }
    }
}
