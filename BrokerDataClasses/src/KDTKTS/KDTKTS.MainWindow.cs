namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTS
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
