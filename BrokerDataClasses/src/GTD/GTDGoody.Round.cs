namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        private bool fIsRounding;
        private decimal fRoundG42Count;
        private decimal fRoundG45;

        /// <summary>
        /// Товар округляется (между BeginRound и EndRound).
        /// </summary>
        public bool IsRounding
        {
            get { return fIsRounding; }
        }

        /// <summary>
        /// Начало округления граф 42 и 45 товара: запоминает их значения до округления.
        /// </summary>
        public void BeginRound()
        {
            fIsRounding = true;
            fRoundG42Count = g42.Count;
            fRoundG45 = g45;
        }

        /// <summary>
        /// Конец округления: если графа 42 или 45 изменилась и в декларации включён авторасчёт
        /// графы 47, платежи товара пересчитываются.
        /// </summary>
        public void EndRound()
        {
            fIsRounding = false;
            if (g42.Count == fRoundG42Count && g45 == fRoundG45)
                return;
            if (MainObject is GTD gtd && gtd.AutoCalcG47)
                RequestG47Recalc();
        }
    }
}
