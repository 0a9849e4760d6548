// Plain stand-in for the catalogue rates service (the customs-payment engine and its rates are not in the repository): it has no rates.
using System;
using System.ComponentModel;

namespace BrokerDataClasses
{
    public partial class CatalogRatesService
    {
        public BindingList<RateInfo> GetRates(RateType rateType, string tnved, DateTime date, Guid countryId, bool isExport, string dopCode)
        {
            return new BindingList<RateInfo>();
        }
    }
}
