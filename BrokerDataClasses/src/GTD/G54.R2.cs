namespace BrokerDataClasses
{
    public partial class G54
    {
        /// <summary>ИИН лица, заполнившего декларацию.</summary>
        public string IIN { get; set; }
    }
}
