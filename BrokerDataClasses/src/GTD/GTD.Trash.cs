using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// ДТ в корзине: восстановление и окончательное удаление (таблица GTD, в ней же транзитные декларации).
    /// </summary>
    public partial class GTD
    {
        public static void RecoveryFromTrash(Guid id)
        {
            TrashSql.Execute(TrashSql.Recover, "GTD", id);
        }

        /// <summary>
        /// Удаляет ДТ насовсем вместе с ее ДТС, КТС и КДТ.
        /// </summary>
        public static void DeleteGTD(Guid id)
        {
            TrashSql.Execute("delete from [DTS] where [OwnerID] = @id; delete from [KTS] where [OwnerID] = @id; delete from [KDT] where [OwnerID] = @id", "", id);
            TrashSql.Execute(TrashSql.Delete, "GTD", id);
        }
    }
}
