using System.Linq;
using System.Threading.Tasks;
using BrokerDataClasses.Service.G47Recalc;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Графа 4: номер отгрузочной спецификации и число её листов (g4_1).
        /// </summary>
        public string g4 { get; set; }

        public string g4_1 { get; set; }

        /// <summary>
        /// Графа 4, второй подраздел: число позиций списка товаров (списочных товаров ДТ); без
        /// списка - пусто.
        /// </summary>
        public void UpdateG4_1()
        {
            g4_1 = ListGoodys.Count > 0 ? ListGoodys.Count.ToString() : "";
            DoPropertyChanged(nameof(g4_1));
        }

        /// <summary>
        /// Графа 6: общее количество грузовых мест - сумма мест по товарам (графа 31, упаковка).
        /// </summary>
        public void UpdateG6()
        {
            g6 = Goodys.Sum(g => g.g31.GoodsPacking.PakagePartQuantity).ToString();
            DoPropertyChanged(nameof(g6));
        }

        /// <summary>
        /// Пересчёт графы 47 всех товаров новым механизмом; с calcGb затем пересчитывается графа B.
        /// </summary>
        public async Task G47RecalcNewAsync(bool calcGb = true)
        {
            await G47RecalcOrchestrator.CreateWith(null, null).RecalcAsync(Goodys, false);
            if (calcGb)
            {
                DoCalcGB(false, false);
            }
        }

        /// <summary>
        /// Подбирает ставки графы 47 всех товаров и списочных товаров заново (старый механизм
        /// расчёта: GTDGoody.GetRates), затем пересчитывает графу B, если она считается автоматически.
        /// </summary>
        public void ReSelectG47Rates(bool force)
        {
            foreach (GTDGoody goody in Goodys.Concat(ListGoodys).ToList())
                goody.GetRates(force);
            if (AutoCalcGB)
                DoCalcGB();
        }
    }
}
