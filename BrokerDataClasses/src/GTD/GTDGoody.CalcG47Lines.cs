namespace BrokerDataClasses
{
    /// <summary>
    /// Заглушка старого механизма расчёта гр.47 (CalcG47Lines): правил расчёта таможенных платежей в репозитории нет.
    /// Расчёт ничего не считает и строки гр.47 товара не меняет.
    /// </summary>
    public partial class GTDGoody
    {
        public void CalcG47Lines(bool isRecalc = false)
        {
        }
    }
}
