namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Заглушка выбора вида расчёта гр.47 нового механизма: правил классификации товаров в репозитории нет,
    /// поэтому любой товар получает обычный вид (Standard).
    /// </summary>
    public static class G47RecalcStrategyResolver
    {
        public static G47StrategyKind Resolve(GTDGoody goody)
        {
            return G47StrategyKind.Standard;
        }
    }
}
