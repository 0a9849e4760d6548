namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Файл ДТС (автосохранение главного окна).
    /// </summary>
    public partial class DTS
    {
        /// <summary>
        /// ДТ, к которой относится документ, как её пишет файл документа (автосохранение).
        /// </summary>
        public System.Guid OwnerID_forxml
        {
            get { return OwnerID; }
        }

        public void SaveToFile(string fileName)
        {
            DocumentFile.Write(fileName, DocumentType.DTS, BuilXmlProperties());
        }

        public void LoadFromFile(string fileName)
        {
            LoadFromXmlNode(DocumentFile.Read(fileName, DocumentType.DTS));
        }
    }
}
