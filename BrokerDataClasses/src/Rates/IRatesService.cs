using System.Collections.Generic;
using Cat.Desktop.SDK.Dtos;

namespace BrokerDataClasses
{
    /// <summary>
    /// Служба ставок каталога.
    /// </summary>
    public partial interface IRatesService
    {
        /// <summary>
        /// Ставки таможенного сбора (валюта - через фабрику).
        /// </summary>
        IEnumerable<RateSborDto> GetSborRates(RateSborDtoFactory factory);
    }
}
