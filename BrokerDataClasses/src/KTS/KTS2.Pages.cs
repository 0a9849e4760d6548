namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        public Regime Regime { get; set; } = new Regime();

        /// <summary>
        /// КТС к ДТ, выпущенной под обеспечение уплаты платежей.
        /// </summary>
        public bool IsObespech { get; set; }

        /// <summary>
        /// КТС по декларации: её номер и процедура, товары и списочные товары ДТ переносятся копиями
        /// (списочный товар сохраняет ссылку на свой итоговый товар); значения ДТ - значения до
        /// корректировки.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);
            GTD dt = source as GTD;
            if (dt == null)
                return;
            DT = dt;
            DTNumber = new GA { TO = dt.gA.TO, Date = dt.gA.Date, Num = dt.gA.Num };
            Regime = new Regime { Direction = dt.Regime.Direction, RegimeCode = dt.Regime.RegimeCode, Feature = dt.Regime.Feature };
            Goodys.Clear();
            foreach (GTDGoody goody in dt.Goodys)
                Goodys.Add(CopyGoody(goody));
            ListGoodys.Clear();
            foreach (GTDGoody goody in dt.ListGoodys)
                ListGoodys.Add(CopyGoody(goody));
        }

        private KTSGoody2 CopyGoody(GTDGoody goody)
        {
            KTSGoody2 copy = new KTSGoody2();
            copy.Assign(goody);
            copy.MainObject = this;
            copy.TotalGoodyID = goody.TotalGoodyID;
            copy.PreviousInvoicedCost = goody.g42.Count;
            copy.PreviousCustomsCost = goody.g45;
            copy.PreviousNetWeightQuantity = goody.g38;
            return copy;
        }
    }
}
