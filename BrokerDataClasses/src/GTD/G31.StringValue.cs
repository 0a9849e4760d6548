using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class G31
    {
        /// <summary>
        /// Текст графы 31, собранный при чтении заново: его пункты берутся из строк товарной части,
        /// контейнеров и графы 40, которые о своих изменениях не сообщают.
        /// </summary>
        [XmlIgnore]
        public new string StringValue
        {
            get
            {
                ReCalcStringValue();
                return base.StringValue;
            }
            set { base.StringValue = value; }
        }

        /// <summary>
        /// Текст графы 31 по пунктам: "1. " описание товара и наименования товарной части (с формы
        /// первой редакции - с объёмом двигателя "ОБЪЕМ: "), "3. "
        /// контейнеры, "6. " условия переработки, "11. " сведения СТЗ из графы 40 товара; пустые
        /// пункты не пишутся, пункты - с новой строки.
        /// </summary>
        public override void ReCalcStringValue()
        {
            var lines = new List<string>();
            bool withEngineVolume = ((MainObject as GTDGoody)?.MainObject as GTD)?.Resolution > 0;
            IEnumerable<string> names = GoodsGroupDescription == null ? Enumerable.Empty<string>()
                : new[] { GoodsGroupDescription.GoodsDescription }.Concat(GoodsGroupDescription.List.Select(s =>
                    withEngineVolume && !string.IsNullOrWhiteSpace(s.EngineVolume) ? s.GoodsName + " ОБЪЕМ: " + s.EngineVolume.Trim() : s.GoodsName));
            AddLine(lines, 1, string.Join(", ", names.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim())));
            AddLine(lines, 3, Containers?.StringValue);
            AddLine(lines, 6, GoodsCondition?.StringValue);
            AddLine(lines, 11, (MainObject as GTDGoody)?.g40?.StringValueSTZ);
            StringValue = string.Join("\r\n", lines);
        }

        /// <summary>
        /// Код единицы измерения "кубический сантиметр".
        /// </summary>
        private const string CubicCentimeterCode = "111";

        private void FillEngineVolumeSum(GoodsQuantity quantity)
        {
            if (quantity == null || GoodsGroupDescription == null)
            {
                return;
            }
            decimal sum = 0;
            foreach (GoodsGroupInformation item in GoodsGroupDescription.List)
            {
                decimal volume;
                if (decimal.TryParse(item.EngineVolume, NumberStyles.Number, CultureInfo.InvariantCulture, out volume))
                {
                    sum += volume;
                }
            }
            quantity.QuantityGoods = sum;
            if (quantity.Unit == null)
            {
                quantity.Unit = new CodeInfo();
            }
            quantity.Unit.Code = CubicCentimeterCode;
        }

        private static void AddLine(List<string> lines, int number, string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                lines.Add(number + ". " + text.Trim());
            }
        }
    }
}
