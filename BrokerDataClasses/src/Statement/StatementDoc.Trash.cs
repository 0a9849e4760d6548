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
            SetDeleted(id, true);
        }

        /// <summary>
        /// Возвращает заявление из корзины.
        /// </summary>
        public static void RecoveryStatementFromTrash(Guid id)
        {
            SetDeleted(id, false);
        }

        /// <summary>
        /// Удаляет заявление из базы окончательно.
        /// </summary>
        public static void DeleteDoc(Guid id)
        {
            MSSQLUtils.ExecuteNonQuery("delete from StatementDocs where ID = @ID",
                new Dictionary<string, object> { { "@ID", id } });
        }

        private static void SetDeleted(Guid id, bool deleted)
        {
            MSSQLUtils.ExecuteNonQuery("update StatementDocs set IsDeleted = @IsDeleted where ID = @ID",
                new Dictionary<string, object> { { "@IsDeleted", deleted }, { "@ID", id } });
        }
    }
}
