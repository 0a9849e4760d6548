using System.ComponentModel;

namespace BrokerDataClasses.DTS2
{
    public partial class DTSout_CUType
    {
        /// <summary>
        /// Товары ДТС: по одному на товар ДТ, с методом и расчётом таможенной стоимости.
        /// </summary>
        public BindingList<GoodsCustomsCostType> DTSout_CUGoodsCustomsCost { get; set; } = new BindingList<GoodsCustomsCostType>();

        /// <summary>
        /// Пересчёт сумм в иностранной валюте по товарам и позициям.
        /// </summary>
        public BindingList<DTSCurrencyPaymentType> DTSCurrencyPayment { get; set; } = new BindingList<DTSCurrencyPaymentType>();
    }
}
