// Plain stand-in of the absent customs-payment engine: the catalogue of VAT rates is not in the repository, so it has no VAT rates.
using System;
using System.Collections.Generic;
using Cat.Desktop.SDK.Entities;

namespace BrokerDataClasses
{
    public partial class CatalogRatesService
    {
        public List<IRate> GetNDSRates(DateTime date)
        {
            return new List<IRate>();
        }
    }
}
