namespace BrokerDataClasses.Transit
{
    public partial class G31
    {
        /// <summary>Текст графы 31, как его показывает форма и печатает ТД.</summary>
        public string StringValue { get; set; }
    }
}
