using System.Linq;
using System.Xml.Serialization;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Подраздел 1 графы 33: код товара по ТН ВЭД (то же, что g33).
        /// </summary>
        [XmlIgnore]
        public string g33_1
        {
            get { return g33; }
            set { g33 = value; }
        }

        /// <summary>
        /// Признак классификатора в графе 33.
        /// </summary>
        public string g33_1_1 { get; set; }

        /// <summary>
        /// Коды, которые ставит процедура документа (после смены процедуры с previousDirection/
        /// previousCode): графа 43 "7" для импорта 70, 90, 93, 94 с очисткой графы 45 (уходя из них,
        /// снимается только поставленная ими "7", и признак очистки с ней), графа 36 - пошлина, акциз, НДС (ИМ70 - ZZ, Z, ZZ; иначе код справочника
        /// режимов, без него ОО/О/ОО); сбор не меняется.
        /// </summary>
        public void SetProcedureDefaults(Direction previousDirection, string previousCode)
        {
            var gtd = MainObject as GTD;
            if (gtd == null || string.IsNullOrEmpty(gtd.Regime.RegimeCode))
            {
                return;
            }
            Direction direction = gtd.Regime.Direction;
            string code = gtd.Regime.RegimeCode;
            string g43Code = ProcedureDefaults.G43CodePlaceDefault(direction, code);
            if (g43Code != null)
            {
                g43.CodePlase = g43Code;
                Is_g45_clear = true;
            }
            else if (ProcedureDefaults.ShouldClearAutoG43(previousDirection, previousCode, direction, code, g43.CodePlase))
            {
                g43.CodePlase = null;
                Is_g45_clear = false;
            }
            sprRegimeRec rec = AppData.Dictionarys.Count > 0 ? FindRegimeRec(direction, code) : null;
            g36.Duty.Code = ProcedureDefaults.DutyPrefCode(direction, code, rec != null && rec.Duty ? rec.DutyPrefCode : null);
            g36.Excise.Code = ProcedureDefaults.ExcisePrefCode(direction, code, rec != null && rec.Excise ? rec.ExcisePrefCode : null);
            g36.NDS.Code = ProcedureDefaults.NdsPrefCode(direction, code, rec != null && rec.NDS ? rec.NDSPrefCode : null);
        }

        /// <summary>
        /// Справочник режимов (таможенных процедур).
        /// </summary>
        private const int RegimeDictionaryID = 9;

        /// <summary>
        /// Запись справочника режимов о процедуре; null, если справочник не загружен или записи нет.
        /// </summary>
        private static sprRegimeRec FindRegimeRec(Direction direction, string code)
        {
            if (!AppData.Dictionarys.ExistDictionary(RegimeDictionaryID))
            {
                return null;
            }
            return ((sprRegime)AppData.Dictionarys.GetDictionary(RegimeDictionaryID)).GetRec(direction, code);
        }

        /// <summary>
        /// Следующий пересчёт графы 47 сохраняет выбранную пошлину (после смены страны); пересчёт
        /// признак гасит.
        /// </summary>
        [XmlIgnore]
        public bool PreserveSelectedDutyOnce { get; set; }

        /// <summary>
        /// Акциз товара комбинированный: в графе 47 есть строка платежа по второй ставке акциза.
        /// </summary>
        public bool Hascomboexcise
        {
            get { return g47.List.Any(i => i.ItemType == G47ItemType.td5500); }
        }

        /// <summary>
        /// Ставка таможенного сбора в процентах (способ расчёта сбора SelectedSborMethod).
        /// </summary>
        public decimal SelectedSborPercent { get; set; }

        /// <summary>
        /// Графа 38: второе значение веса нетто.
        /// </summary>
        public decimal g38_2 { get; set; }
    }
}
