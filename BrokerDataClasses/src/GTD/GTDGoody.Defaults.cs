using System.Linq;

namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Способ платежа строки графы 47, которую получает товар под условием пересмотра.
        /// </summary>
        public const string UrPaymentModeCode = "УР";

        /// <summary>
        /// Коды преференций графы 36 по умолчанию: сборы, пошлина, акциз и НДС - без льгот.
        /// </summary>
        public void SetDefaultPreferency()
        {
            g36.Tax.Code = GTD.DefaultPreferencyCode;
            g36.Duty.Code = GTD.DefaultPreferencyCode;
            g36.Excise.Code = GTD.DefaultPreferencyCode;
            g36.NDS.Code = GTD.DefaultPreferencyCode;
        }

        /// <summary>
        /// Графа 43 по умолчанию для процедуры: при ввозе - метод 1 (по стоимости сделки), при
        /// других направлениях графа 43 не заполняется.
        /// </summary>
        public void SetDefaultG43ByProcedure(Direction direction, string regimeCode)
        {
            g43.CodePlase = direction == Direction.Import && !string.IsNullOrEmpty(regimeCode) ? "1" : string.Empty;
            g43.CodeR = string.Empty;
        }

        /// <summary>
        /// Товар под условием пересмотра получает строку графы 47 со способом платежа "УР" (одну:
        /// если она уже есть, ничего не добавляется). Правил её расчёта в репозитории нет: строка
        /// добавляется пустой (заглушка расчёта платежей).
        /// </summary>
        public void AddingUrRow()
        {
            if (g47.List.Any(s => s.PaymentModeCode == UrPaymentModeCode))
                return;
            g47.List.Add(new G47Item(g47)
            {
                ItemType = G47ItemType.Regular,
                PaymentModeCode = UrPaymentModeCode,
                LineNumber = g47.List.Count == 0 ? 1 : g47.List.Max(s => s.LineNumber) + 1
            });
        }

        /// <summary>
        /// Товар изменён после последнего сохранения документа: его XML отличается от XML товара
        /// с тем же ID в последнем сохранении (не сохранявшийся документ - изменён весь).
        /// </summary>
        public bool WasChanged()
        {
            GTD document = GetParentObject<GTD>();
            return document == null || DocumentXml.IsGoodyChanged(document, this);
        }
    }
}
