namespace BrokerDataClasses
{
    public partial class TransportMeans
    {
        /// <summary>Страна регистрации ТС (справочник 1).</summary>
        public CodeInfo Country { get; set; } = new CodeInfo();
    }
}
