using System.ComponentModel;

namespace BrokerDataClasses
{
    /// <summary>
    /// Выбор одной ставки вида rateType из предложенных (null - выбор отменён).
    /// </summary>
    public delegate RateInfo ChooseRate(RateType rateType, BindingList<RateInfo> rates);
}
