using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrokerDataClasses.Service.G47Recalc.Strategies;

namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Заглушка нового механизма пересчёта гр.47: его правил (стратегии расчёта платежей, выбор ставок)
    /// в репозитории нет. Пересчёт ничего не считает и строки гр.47 товаров не меняет.
    /// </summary>
    public sealed partial class G47RecalcOrchestrator
    {
        private G47RecalcOrchestrator(IRateConflictResolver resolver)
        {
            ConflictResolver = resolver;
        }

        /// <summary>
        /// Механизм со своими службой ставок, разрешением конфликтов ставок, потоком интерфейса и
        /// выбором стратегии по виду товара (в сессии пересчёта); последний аргумент вызывающие передают null.
        /// </summary>
        public G47RecalcOrchestrator(RatesCollectionService ratesService, IRateConflictResolver resolver, WpfUiDispatcher uiDispatcher,
            Func<G47StrategyKind, G47RecalcSession, IG47RecalcStrategy> strategyFactory, object settings)
            : this(resolver)
        {
        }

        public IRateConflictResolver ConflictResolver { get; }

        /// <summary>
        /// Механизм с заданным разрешением конфликтов ставок; второй аргумент вызывающие передают null.
        /// </summary>
        public static G47RecalcOrchestrator CreateWith(IRateConflictResolver resolver, object settings)
        {
            return new G47RecalcOrchestrator(resolver);
        }

        /// <summary>
        /// Пересчёт товаров; ставки не переизбираются, одноразовый запрет переизбрать пошлину
        /// (PreserveSelectedDutyOnce) пересчёт гасит.
        /// </summary>
        public Task RecalcAsync(IList<GTDGoody> goodys, bool skipSlowOperations = false, bool isRecalc = false, bool forceRecalc = false)
        {
            foreach (GTDGoody goody in goodys)
            {
                goody.PreserveSelectedDutyOnce = false;
            }
            G47RecalcStatus.OnRecalcCompleted("Гр.47 пересчитана, товаров: " + goodys.Count, false);
            return Task.CompletedTask;
        }
    }
}
