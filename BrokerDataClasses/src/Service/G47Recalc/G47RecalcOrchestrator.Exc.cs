using System.Threading;

namespace BrokerDataClasses.Service.G47Recalc
{
    public sealed partial class G47RecalcOrchestrator
    {
        private G47RecalcSession fSession;

        /// <summary>
        /// Открытая сессия пересчёта (null - вне сессии).
        /// </summary>
        public G47RecalcSession CurrentSession
        {
            get { return Volatile.Read(ref fSession); }
        }

        /// <summary>
        /// Начинает сессию пересчёта: пересчёты до её освобождения идут в одной сессии.
        /// </summary>
        public G47RecalcSession BeginRecalcSession()
        {
            G47RecalcSession session = null;
            session = new G47RecalcSession(() => Interlocked.CompareExchange(ref fSession, null, session));
            Interlocked.Exchange(ref fSession, session);
            return session;
        }
    }
}
