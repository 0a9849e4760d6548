using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Документ таблицы GTD (ДТ или ТД) в корзину: пометка удаления с датой, из последних документов.
    /// </summary>
    public partial class GTD
    {
        public static void DeleteToTrash(Guid id)
        {
            TrashSql.Execute("update [{0}] set [IsDeleted] = 1, [DeleteDate] = cast(getdate() as date) where [ID] = @id; delete from [LastDocuments] where [ID] = @id", "GTD", id);
        }
    }
}
