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
    }
}
