namespace BrokerDataClasses
{
    public partial class G20
    {
        /// <summary>
        /// Текст графы, как он выводится в отчётах (хранится в тексте записи SaveObject).
        /// </summary>
        public new string StringValue
        {
            get { return base.StringValue; }
            set { base.StringValue = value; }
        }
    }
}
