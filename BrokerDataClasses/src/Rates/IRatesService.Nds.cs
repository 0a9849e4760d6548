using System;
using System.Collections.Generic;
using Cat.Desktop.SDK.Entities;

namespace BrokerDataClasses
{
    public partial interface IRatesService
    {
        /// <summary>
        /// Ставки НДС каталога на дату (базовые и пониженные по группам ТН ВЭД).
        /// </summary>
        List<IRate> GetNDSRates(DateTime date);
    }
}
