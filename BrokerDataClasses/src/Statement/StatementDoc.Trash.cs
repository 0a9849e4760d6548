using System;
using System.Collections.Generic;
using Sector.Core;

namespace BrokerDataClasses.Statement
{
    public partial class StatementDoc
    {
        /// <summary>
        /// Помечает заявление удалённым (в корзину): список заявлений показывает только IsDeleted = 0.
        /// </summary>
        public static void DeleteToTrash(Guid id)
        {
            MSSQLUtils.ExecuteNonQuery("update [StatementDocs] set [IsDeleted] = 1, [DeleteDate] = @date where [ID] = @id",
                new Dictionary<string, object> { { "@date", DateTime.Now }, { "@id", id } });
        }

        /// <summary>
        /// Возвращает заявление из корзины.
        /// </summary>
        public static void RecoveryStatementFromTrash(Guid id)
        {
            TrashSql.Execute(TrashSql.Recover, "StatementDocs", id);
        }

        /// <summary>
        /// Удаляет заявление из базы окончательно.
        /// </summary>
        public static void DeleteDoc(Guid id)
        {
            TrashSql.Execute(TrashSql.Delete, "StatementDocs", id);
        }
    }
}
