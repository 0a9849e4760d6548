using System.Linq;

namespace BrokerDataClasses
{
    public partial class GoodsCondition
    {
        /// <summary>Текст графы: заполненные сведения о переработке через "; ".</summary>
        public string StringValue { get; set; }

        public void ReCalcStringValue()
        {
            StringValue = string.Join("; ", new[] { RateOutputGoods, GoodsIdentification, TNVEDCode }.Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
