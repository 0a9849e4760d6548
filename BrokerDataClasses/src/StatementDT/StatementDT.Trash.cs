using System;

namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Заявление до выпуска в корзине: восстановление и окончательное удаление (таблица StatementDT).
    /// </summary>
    public partial class StatementDT
    {
        public static void RecoveryFromTrash(Guid id)
        {
            TrashSql.Execute(TrashSql.Recover, "StatementDT", id);
        }

        public static void DeleteStatementDT(Guid id)
        {
            TrashSql.Execute(TrashSql.Delete, "StatementDT", id);
        }
    }
}
