namespace BrokerDataClasses
{
    public partial class Address
    {
        /// <summary>Сообщает формам, что адрес одной строкой (StringValue) надо перечитать.</summary>
        public void ReCalcStringValue()
        {
            DoPropertyChanged(nameof(StringValue));
        }
    }
}
