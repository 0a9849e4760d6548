// Plain stand-in for the catalogue rates service (the customs-payment engine and its rates are not in the repository): it has no fee rates.
using System.Collections.Generic;
using System.Linq;
using Cat.Desktop.SDK.Dtos;

namespace BrokerDataClasses
{
    /// <summary>
    /// Служба ставок без каталога ставок: ставок сбора нет.
    /// </summary>
    public partial class CatalogRatesService : IRatesService
    {
        public IEnumerable<RateSborDto> GetSborRates(RateSborDtoFactory factory)
        {
            return Enumerable.Empty<RateSborDto>();
        }
    }
}
