using System.Linq;

namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Графы 36 и 44 знают свой товар (MainObject): их редакторы и пересчёты идут от товара.
        /// </summary>
        private void SetBoxesOwner()
        {
            g36.MainObject = this;
            g44.MainObject = this;
        }

        /// <summary>
        /// Ставка НДС товара берётся из графы 40: строка графы 40 несёт выбранную ставку.
        /// </summary>
        public bool ShouldUseG40NdsRate()
        {
            return g40.List.Any(d => d.NdsRate != 0m);
        }

        /// <summary>
        /// Заглушка: выбор ставки НДС - часть расчёта платежей, которого в репозитории нет; ставка не меняется,
        /// с recalc запрашивается пересчёт графы 47.
        /// </summary>
        public void GetNDSRates(bool recalc)
        {
            if (recalc)
            {
                RequestG47Recalc(true);
            }
        }

        /// <summary>
        /// Запрос пересчёта графы 47 товара.
        /// </summary>
        public void RequestG47Recalc(bool force = false)
        {
            CalcG47Lines(force);
        }
    }
}
