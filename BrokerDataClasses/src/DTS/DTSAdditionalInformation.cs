namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Дополнительное сведение ДТС-1 (графы 7-9): код вида и текст.
    /// </summary>
    public class DTSAdditionalInformation
    {
        public int KindCode { get; set; }

        public string Description { get; set; }
    }
}
