using System.Linq;
using System.Threading.Tasks;
using BrokerDataClasses.Service.G47Recalc;

namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Выбранная ставка таможенного сбора: основная и дополнительная части, как она показывается.
        /// </summary>
        public decimal SelectedSborOsn { get; set; }

        public decimal SelectedSborDop { get; set; }

        public string SelectedSborRateDisplay { get; set; }

        /// <summary>
        /// Пересчёт графы 47 товара новым механизмом; с calcGb затем пересчитывается графа B документа.
        /// </summary>
        public async Task RecalcG47NewAsync(bool calcGb = true)
        {
            await G47RecalcOrchestrator.CreateWith(null, null).RecalcAsync(new[] { this }, false);
            if (calcGb)
            {
                (MainObject as GTD)?.DoCalcGB(false, false);
            }
        }

        /// <summary>
        /// Выбранная ставка акциза (строка графы 47 вида td5100).
        /// </summary>
        public RateInfo SelectedExcise { get; set; }

        /// <summary>
        /// Выбранная вторая ставка акциза (строка графы 47 вида td5500).
        /// </summary>
        public RateInfo SelectedExcise2 { get; set; }

        /// <summary>
        /// Выбранная ставка антидемпинговой (компенсационной) пошлины.
        /// </summary>
        public RateInfo SelectedAntideping { get; set; }

        /// <summary>
        /// Выбранная ставка специальной пошлины.
        /// </summary>
        public RateInfo SelectedSpecial { get; set; }

        /// <summary>
        /// Выбранная ставка защитной пошлины.
        /// </summary>
        public RateInfo SelectedSafeDuty { get; set; }

        /// <summary>
        /// Дополнительные коды ставок графы 47 товара (пошлины, акцизов, антидемпинговой, специальной и
        /// защитной пошлин), через ", " без повторов; страница товара показывает их под графой 31.
        /// </summary>
        public string G47AddCodesStr
        {
            get
            {
                return string.Join(", ", new[] { SelectedDuty, SelectedExcise, SelectedExcise2, SelectedAntideping, SelectedSpecial, SelectedSafeDuty }
                    .Where(r => r != null && !string.IsNullOrWhiteSpace(r.AddCode)).Select(r => r.AddCode.Trim()).Distinct());
            }
        }

        /// <summary>
        /// Признак акциза при вывозе (графа 36): его смена пересчитывает ставки товара.
        /// </summary>
        public bool ExpExciseFlag { get; set; }

        /// <summary>
        /// Подбор ставок старым механизмом: каталога ставок в репозитории нет, ставки не меняются;
        /// строки графы 47 пересчитываются (CalcG47Lines).
        /// </summary>
        public void GetRates(bool force)
        {
            CalcG47Lines(force);
        }
    }
}
