namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGC
    {
        public string BuildXmlProperties()
        {
            XmlProperties = DocumentXml.Build(this);
            return XmlProperties;
        }

        /// <summary>
        /// Документ изменён после последнего сохранения (по XML последнего BuildXmlProperties).
        /// </summary>
        public bool IsNeedSave()
        {
            return DocumentXml.IsChanged(this);
        }
    }
}
