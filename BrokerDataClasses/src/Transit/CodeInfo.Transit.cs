namespace BrokerDataClasses
{
    public partial class CodeInfo
    {
        /// <summary>Буквенный код (для страны - двухбуквенный).</summary>
        public string CodeLat2 { get; set; }
    }
}
