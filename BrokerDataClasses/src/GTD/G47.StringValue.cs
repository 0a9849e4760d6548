using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class G47
    {
        /// <summary>
        /// Текст графы 47, собранный при чтении заново: строки расчёта меняет расчёт платежей, который о
        /// своих изменениях не сообщает.
        /// </summary>
        [XmlIgnore]
        public new string StringValue
        {
            get
            {
                ReCalcStringValue();
                return base.StringValue;
            }
            set { base.StringValue = value; }
        }

        /// <summary>
        /// Текст графы 47 по строкам расчёта: вид платежа, основа начисления, ставка, сумма и особенность
        /// уплаты; пустые коды не пишутся, строки расчёта - с новой строки.
        /// </summary>
        public override void ReCalcStringValue()
        {
            StringValue = string.Join("\r\n", List.Select(i => string.Join(" ", new[] { i.PaymentModeCode, Number(i.TaxBase), Number(i.Rate),
                Number(i.PaymentAmount), i.PaymentCode }.Where(s => !string.IsNullOrWhiteSpace(s)))));
        }

        private static string Number(decimal value)
        {
            return value.ToString("0.####", CultureInfo.InvariantCulture);
        }
    }
}
