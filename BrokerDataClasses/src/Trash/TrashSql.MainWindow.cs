namespace BrokerDataClasses
{
    internal static partial class TrashSql
    {
        /// <summary>
        /// В корзину: документ отмечается удалённым сегодняшним днём и уходит из последних документов (так удаляется ДТ).
        /// </summary>
        public const string ToTrash = "update [{0}] set [IsDeleted] = 1, [DeleteDate] = cast(getdate() as date) where [ID] = @id; delete from [LastDocuments] where [ID] = @id";
    }
}
