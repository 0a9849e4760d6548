namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Какой код документа заполняется выбором из справочника видов документов.
    /// </summary>
    public enum FillerInfoAssignDocCodeMode
    {
        CustomsRepresCertificateCode,
        ContractRepresDeclCode,
        AuthoritesDocumentCode
    }
}
