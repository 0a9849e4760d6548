using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Товары, которые несут данные: списочные товары для ДТ со списками, иначе товары ДТ.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<GTDGoody> VirtualGoodys
        {
            get { return IsListGoodys ? ListGoodys : Goodys; }
        }

        /// <summary>
        /// Графа 12: общая таможенная стоимость.
        /// </summary>
        public decimal g12 { get; set; }

        /// <summary>
        /// Графа 22 вместе с безвозмездными поставками: сумма графы 22 и фактурная стоимость (гр. 42)
        /// товаров, поставленных безвозмездно.
        /// </summary>
        public decimal g22gratis
        {
            get { return g22.Count + VirtualGoodys.Where(g => g.g42GratisDelivery).Sum(g => g.g42.Count); }
        }

        /// <summary>
        /// Графу 12 можно не включать в расчёт (очищать графы 45 и 12 у выбранных товаров). Правила
        /// выбора процедур в репозитории нет: предлагается всегда (окно показывает это с 01.04.2017).
        /// </summary>
        public bool IsG12Clear()
        {
            return true;
        }

        /// <summary>
        /// Пока установлен, графа B не пересчитывается (DoCalcGB ничего не делает).
        /// </summary>
        public bool IsLockGB { get; set; }

        /// <summary>
        /// Валюта выбранной ставки таможенного сбора: латинский код и краткое наименование.
        /// </summary>
        public string SborCurCodeLat { get; set; }

        public string SborCurShortName { get; set; }

        /// <summary>
        /// Пени рассчитываются автоматически по периоду и ставкам рефинансирования.
        /// </summary>
        public bool AvtoCalcPeni { get; set; }

        /// <summary>
        /// Суммы платежей графы 47 всех товаров (кроме итоговых товаров списков) по кодам вида платежа.
        /// </summary>
        public Dictionary<string, decimal> G47TotalsByPaymentCode()
        {
            return VirtualGoodys.Where(g => !g.IsTotalGoody && g.g47 != null)
                .SelectMany(g => g.g47.List)
                .Where(i => !string.IsNullOrEmpty(i.PaymentModeCode))
                .GroupBy(i => i.PaymentModeCode)
                .ToDictionary(p => p.Key, p => p.Sum(i => i.PaymentAmount));
        }

        /// <summary>
        /// Пересчёт графы B по графе 47: сумма по ДТ (SumDT) каждой строки с кодом вида платежа,
        /// который есть в графе 47, становится суммой платежей товаров с этим кодом; строки с
        /// другими кодами не меняются.
        /// </summary>
        public void DoCalcGB(bool isUser = false, bool isBulkCalc = false)
        {
            if (IsLockGB || gB == null)
            {
                return;
            }
            Dictionary<string, decimal> totals = G47TotalsByPaymentCode();
            foreach (GBItem item in gB.List)
            {
                decimal sum;
                if (item.PaymentModeCode != null && totals.TryGetValue(item.PaymentModeCode, out sum))
                {
                    item.SumDT = sum;
                }
            }
            gB.ReCalcStringValue();
        }

        /// <summary>
        /// Графа 48: отсрочка платежей.
        /// </summary>
        public G48 g48 { get; set; } = new G48();

        /// <summary>
        /// Число товаров документа (столбец реестра CountGoody).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Sector.Core.NeedSave]
        public int CountGoody
        {
            get { return Goodys.Count; }
        }

        /// <summary>
        /// Направление документа, как в реестре: "ЭК" для экспорта, иначе "ИМ".
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Sector.Core.NeedSave]
        public string Direction
        {
            get { return Regime.Direction == BrokerDataClasses.Direction.Export ? "ЭК" : "ИМ"; }
        }

        /// <summary>
        /// Код процедуры документа (столбец реестра Proc).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Sector.Core.NeedSave]
        public string Proc
        {
            get { return Regime.RegimeCode; }
        }

        /// <summary>
        /// Таможенная стоимость документа: сумма граф 45 товаров.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public decimal TotalCustomsCost
        {
            get { return Goodys.Sum(g => g.g45); }
        }

        /// <summary>
        /// Вес нетто документа: сумма граф 38 товаров.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public decimal TotalWeightNetto
        {
            get { return Goodys.Sum(g => g.g38); }
        }
    }
}
