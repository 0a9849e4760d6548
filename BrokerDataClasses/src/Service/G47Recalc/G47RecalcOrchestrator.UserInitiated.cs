using System;
using System.Threading;

namespace BrokerDataClasses.Service.G47Recalc
{
    public sealed partial class G47RecalcOrchestrator
    {
        private static readonly Lazy<G47RecalcOrchestrator> fInstance = new Lazy<G47RecalcOrchestrator>(() => CreateWith(null, null));

        private int fUserInitiatedDepth;

        /// <summary>
        /// Механизм пересчёта программы (без особого разрешения конфликтов ставок).
        /// </summary>
        public static G47RecalcOrchestrator Instance
        {
            get { return fInstance.Value; }
        }

        /// <summary>
        /// Идёт пересчёт, запрошенный пользователем (кнопкой), а не автоматический после правки.
        /// </summary>
        public bool IsUserInitiatedRecalc
        {
            get { return Volatile.Read(ref fUserInitiatedDepth) > 0; }
        }

        /// <summary>
        /// Отмечает пересчёты, запрошенные до освобождения результата, как запрошенные пользователем.
        /// </summary>
        public IDisposable BeginUserInitiatedRecalc()
        {
            Interlocked.Increment(ref fUserInitiatedDepth);
            return new UserInitiatedScope(this);
        }

        private sealed class UserInitiatedScope : IDisposable
        {
            private G47RecalcOrchestrator fOwner;

            public UserInitiatedScope(G47RecalcOrchestrator owner)
            {
                fOwner = owner;
            }

            public void Dispose()
            {
                G47RecalcOrchestrator owner = Interlocked.Exchange(ref fOwner, null);
                if (owner != null)
                    Interlocked.Decrement(ref owner.fUserInitiatedDepth);
            }
        }
    }
}
