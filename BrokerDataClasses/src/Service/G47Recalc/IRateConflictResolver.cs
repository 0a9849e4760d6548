using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Выбор одной ставки там, где расчёт нашёл несколько подходящих.
    /// </summary>
    public interface IRateConflictResolver
    {
        Task<RateResolution> ResolveAsync(IReadOnlyList<RateConflict> conflicts);
    }
}
