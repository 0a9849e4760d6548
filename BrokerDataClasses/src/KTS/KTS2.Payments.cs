using System.Linq;

namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        private KTSGB fGB;

        /// <summary>
        /// Регистрационный номер корректируемой ДТ (таможенный орган, дата, номер).
        /// </summary>
        public GA DTNumber { get; set; } = new GA();

        /// <summary>
        /// Корректируемая ДТ.
        /// </summary>
        public GTD DT { get; set; }

        /// <summary>
        /// Графа B КТС.
        /// </summary>
        public KTSGB GB
        {
            get { return fGB ?? (fGB = new KTSGB(this)); }
            set { fGB = value; }
        }

        /// <summary>
        /// Заполняет графу B по графе 47 товаров: одна запись на код вида платежа с суммой платежей
        /// товаров (кроме итоговых товаров списков) по этому коду; итог графы пересчитывается.
        /// </summary>
        public void DoFillGB()
        {
            var groups = Goodys.Where(g => !g.IsTotalGoody)
                .SelectMany(g => g.G47.List)
                .Where(i => !string.IsNullOrEmpty(i.PaymentModeCode))
                .GroupBy(i => i.PaymentModeCode)
                .ToList();
            GB.List.Clear();
            foreach (var group in groups)
            {
                GB.List.Add(new KTSGBItem(this)
                {
                    PaymentModeCode = group.Key,
                    PaymentCurrencyCode = group.First().PaymentCurrencyCode,
                    PaymentAmount = group.Sum(i => i.PaymentAmount)
                });
            }
            GB.CalcTotalAmount();
        }
    }
}
