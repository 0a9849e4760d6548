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

        /// <summary>
        /// Пересчёт гр.47 товаров документа при включении авторасчёта (AutoCalcG47): всех, кроме итоговых товаров списков.
        /// </summary>
        public static void CalcG47Lines(System.Collections.Generic.IEnumerable<GTDGoody> goodys)
        {
            foreach (GTDGoody goody in System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(goodys, g => !g.IsTotalGoody)))
                goody.CalcG47Lines(true);
        }
    }
}
