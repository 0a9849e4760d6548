namespace BrokerDataClasses.TnvedInfo
{
    /// <summary>
    /// Строка сведений о коде ТН ВЭД: код и признак справочной (не выбираемой) строки.
    /// </summary>
    public class TnvedInfoRow
    {
        public string Code { get; set; }

        public bool IsRef { get; set; }
    }
}
