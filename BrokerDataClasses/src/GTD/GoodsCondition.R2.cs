using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class GoodsCondition
    {
        /// <summary>Текст графы 31.6: заполненные сведения о переработке через ", ".</summary>
        public string StringValue { get; set; }

        /// <summary>
        /// Порядок: норма выхода, способ идентификации, продукты переработки (описание и "количество
        /// единица"; код ТН ВЭД и вид не пишутся), замена, описание, операции, место и адрес
        /// переработки, лицо (краткое наименование, иначе полное) и его номер (БИН, иначе запасной).
        /// </summary>
        public void ReCalcStringValue()
        {
            var parts = new List<string> { RateOutputGoods, GoodsIdentification };
            foreach (ConditionsProduct product in WasteProducts)
            {
                parts.Add(product.GoodsDescription);
                Quantity quantity = product.ProcessingGoodsQuantity;
                if (quantity != null)
                {
                    string count = quantity.QuantityGoods == 0 ? null : quantity.QuantityGoods.ToString("0.######", CultureInfo.InvariantCulture);
                    parts.Add(string.Join(" ", new[] { count, quantity.Unit?.ShortName }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim())));
                }
            }
            parts.Add(Substitute);
            parts.Add(Description);
            parts.Add(OperationDesc);
            parts.Add(Place);
            parts.Add(AddressPlace?.StringValue);
            parts.Add(string.IsNullOrWhiteSpace(ShortName) ? OrganizationName : ShortName);
            parts.Add(string.IsNullOrWhiteSpace(ITN?.BIN) ? ITN?.Reserv : ITN.BIN);
            StringValue = string.Join(", ", parts.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }
    }
}
