using System;
using System.ComponentModel;

namespace BrokerDataClasses
{
    public partial interface IRatesService
    {
        /// <summary>
        /// Ставки вида rateType для кода ТН ВЭД tnved на дату date (countryId - страна, Guid.Empty - без
        /// отбора по стране; dopCode - дополнительный код ТН ВЭД).
        /// </summary>
        BindingList<RateInfo> GetRates(RateType rateType, string tnved, DateTime date, Guid countryId, bool isExport, string dopCode);
    }
}
