// Plain stand-in of the absent customs-payment engine: a recalculation session of its new mechanism.
using System;

namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Сессия пересчёта гр.47: пересчёты товаров до её освобождения идут в одной сессии.
    /// </summary>
    public sealed class G47RecalcSession : IDisposable
    {
        internal G47RecalcSession()
        {
        }

        public void Dispose()
        {
        }
    }
}
