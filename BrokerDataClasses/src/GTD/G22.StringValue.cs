using System.Globalization;

namespace BrokerDataClasses
{
    public partial class G22
    {
        /// <summary>
        /// Текст графы: код валюты и общая сумма по счёту.
        /// </summary>
        public string StringValue
        {
            get { return ((Currency?.Code ?? string.Empty) + " " + Count.ToString("0.00", CultureInfo.InvariantCulture)).Trim(); }
        }
    }
}
