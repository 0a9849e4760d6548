using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cat.Desktop.SDK.Dtos;

namespace BrokerDataClasses
{
    /// <summary>
    /// Каталог мер нетарифного регулирования (KZNTM).
    /// </summary>
    public interface IKzntmService
    {
        /// <summary>
        /// Меры, действующие для кода ТН ВЭД на дату: мера по коду, её описание и категория.
        /// </summary>
        Task<IEnumerable<(KEDEN_NTMTARDto tar, KEDEN_NTMTABDto tab, KEDEN_NTMCATDto cat)>> GetFilteredData(string tnved, DateTime date);
    }
}
