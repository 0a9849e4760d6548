namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    /// <summary>
    /// Файл РОП (автосохранение главного окна).
    /// </summary>
    public partial class PGC
    {
        public System.Guid OwnerID_forxml
        {
            get { return OwnerID; }
        }

        public void SaveToFile(string fileName)
        {
            DocumentFile.Write(fileName, DocumentType.KDT, BuildXmlProperties());
        }

        public void LoadFromFile(string fileName)
        {
            LoadFromXmlNode(DocumentFile.Read(fileName, DocumentType.KDT));
        }
    }
}
