namespace BrokerDataClasses
{
    public partial class CodeInfo
    {
        /// <summary>Текст графы, если он введён вместо наименования (печать берёт его вместо Name).</summary>
        public string StringValue { get; set; }
    }
}
