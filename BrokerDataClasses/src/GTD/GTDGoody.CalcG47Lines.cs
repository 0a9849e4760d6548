namespace BrokerDataClasses
{
    /// <summary>
    /// Заглушка старого механизма расчёта гр.47 (CalcG47Lines): правил расчёта пошлин, акцизов и сборов в репозитории нет.
    /// Расчёт строит только строки НДС (CalcNdsLines), прочие строки гр.47 товара не меняет.
    /// </summary>
    public partial class GTDGoody
    {
        public void CalcG47Lines(bool isAll = false, bool isRecalc = false)
        {
            CalcNdsLines();
        }
    }
}
