using System.ComponentModel;

namespace BrokerDataClasses
{
    /// <summary>
    /// Выбор одной ставки из предложенных (вид ставки, номер товара, код ТН ВЭД, ставки); null - не выбрано.
    /// </summary>
    public delegate RateInfo SelectRates(RateType rateType, int goodyNum, string tnved, BindingList<RateInfo> rates);
}
