using System;
using System.Threading;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Платная функция текущего потока: Begin задаёт её до Dispose возвращённого объекта, затем восстанавливается прежняя
    /// (вложенные блоки).
    /// </summary>
    public sealed class PayModeSlot
    {
        private readonly ThreadLocal<PayMode> fCurrent = new ThreadLocal<PayMode>();

        /// <summary>
        /// Функция, отмеченная текущим блоком; null вне блоков.
        /// </summary>
        public PayMode Current
        {
            get { return fCurrent.Value; }
        }

        public IDisposable Begin(PayMode mode)
        {
            PayMode previous = fCurrent.Value;
            fCurrent.Value = mode;
            return new Scope(this, previous);
        }

        private sealed class Scope : IDisposable
        {
            private readonly PayModeSlot fSlot;
            private readonly PayMode fPrevious;
            private bool fDisposed;

            public Scope(PayModeSlot slot, PayMode previous)
            {
                fSlot = slot;
                fPrevious = previous;
            }

            public void Dispose()
            {
                if (fDisposed)
                    return;
                fDisposed = true;
                fSlot.fCurrent.Value = fPrevious;
            }
        }
    }
}
