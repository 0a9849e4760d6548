namespace BrokerDataClasses.KDT
{
    public partial class KDT
    {
        protected override DocumentType FileDocumentType
        {
            get { return DocumentType.KDT; }
        }

        /// <summary>
        /// ДТ, к которой относится документ, как её пишет файл документа (автосохранение).
        /// </summary>
        public System.Guid OwnerID_forxml
        {
            get { return OwnerID; }
        }

        public int GoodysCount
        {
            get { return Goodys.Count; }
        }

        /// <summary>
        /// Отписывает КДТ от событий перед тем, как она отбрасывается. Как и ДТ, она на события своих
        /// граф не подписывается, поэтому отписывать нечего.
        /// </summary>
        public void UnregisterEventHandlersKDT()
        {
        }

        /// <summary>
        /// КДТ (и КДТ/КТС, они в той же таблице) - в корзину.
        /// </summary>
        public static void DeleteKDTToTrash(System.Guid id)
        {
            TrashSql.Execute(TrashSql.ToTrash, "KDT", id);
        }
    }
}
