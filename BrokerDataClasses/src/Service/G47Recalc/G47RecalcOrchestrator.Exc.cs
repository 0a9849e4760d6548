// Plain stand-in of the absent customs-payment engine: its recalculation sessions.
namespace BrokerDataClasses.Service.G47Recalc
{
    public sealed partial class G47RecalcOrchestrator
    {
        /// <summary>
        /// Начинает сессию пересчёта: пересчёты до её освобождения идут в одной сессии.
        /// </summary>
        public G47RecalcSession BeginRecalcSession()
        {
            return new G47RecalcSession();
        }
    }
}
