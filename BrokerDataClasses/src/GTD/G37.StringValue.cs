namespace BrokerDataClasses
{
    public partial class G37
    {
        /// <summary>
        /// Текст графы: коды процедуры и предшествующей процедуры.
        /// </summary>
        public string StringValue
        {
            get { return G37_12; }
        }
    }
}
