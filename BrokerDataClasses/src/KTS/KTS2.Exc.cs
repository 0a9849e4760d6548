namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        /// <summary>
        /// Номер (NumID) ДТ, которую корректирует КТС.
        /// </summary>
        public string DTDocumentID { get; set; }
    }
}
