using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace BrokerDataClasses.DTS
{
    public partial class DTS1
    {
        /// <summary>
        /// Сведения о пересчёте валюты (графа 11а товаров в валюте графы 11).
        /// </summary>
        public RecalcInfo RecalcInfo { get; set; } = new RecalcInfo();

        /// <summary>
        /// Общая таблица расходов декларации, к которой составлена ДТС (без декларации - null).
        /// </summary>
        [XmlIgnore]
        public TableCosts TableCosts
        {
            get { return fdt?.TableCosts; }
        }

        /// <summary>
        /// Дополняет ДТС данными декларации gtd: товар ДТС с тем же порядковым номером получает
        /// таможенную стоимость (графа 45) товара ДТ, пустой код ТН ВЭД - код ДТ; сведения о
        /// пересчёте валюты строятся заново.
        /// </summary>
        public void AssignCustomsValue(GTD gtd)
        {
            if (gtd == null)
                return;
            for (int i = 0; i < Goodys.Count && i < gtd.Goodys.Count; i++)
            {
                GoodyCost goody = Goodys[i];
                goody.CustomsValue = gtd.Goodys[i].g45;
                if (string.IsNullOrEmpty(goody.TNVED))
                    goody.TNVED = gtd.Goodys[i].g33;
            }
            RecalcInfo.List.Clear();
            if (!string.IsNullOrEmpty(g11CurrencyCode))
            {
                foreach (var item in Goodys.Select((g, i) => new { Goody = g, Num = i + 1 }).Where(x => x.Goody.G11a_1 != 0M))
                {
                    RecalcInfo.List.Add(new RecalcInfoItem
                    {
                        MainObject = this,
                        GoodyNum = item.Num,
                        Position = "11а",
                        CurrencyCode = g11CurrencyCode,
                        Summa = item.Goody.G11a_1,
                        Kurs = g11CurrencyRate
                    });
                }
            }
        }

        /// <summary>
        /// Из декларации (source - GTD) ДТС берёт сведения ДТС-1 её общей таблицы расходов (графы 7-9,
        /// места прибытия), дату расчёта, валюту счёта (графа 22) с курсом и по товару на каждый товар
        /// ДТ: код ТН ВЭД, фактурную стоимость (графа 11а; у итогового товара - сумма его списочных
        /// товаров) и начисления и вычеты таблицы расходов (графы 11б, 13а-23; строки, распределяемые вручную, -
        /// в национальной валюте с остатком округления, кроме графы 25а из ДТ); затем - таможенную
        /// стоимость (AssignCustomsValue). При настройке RoundProperty.DtsCustomsValueFromXmlData графы 25
        /// строк считаются по их графам (IsG25FromXmlData), без неё в режиме итогового округления графы 45
        /// графа 25а - графа 45 товара ДТ (IsG25aFromGTD). Другой источник копируется как обычно.
        /// </summary>
        public override void Assign(object source)
        {
            GTD gtd = source as GTD;
            if (gtd == null)
            {
                base.Assign(source);
                return;
            }
            fdt = gtd;
            OTR_DTS1 table = gtd.TableCosts.Dts1;
            G7a = table.g7a;
            G7b = table.g7b;
            G7v = table.g7v;
            G7v_str = table.g7v_txt;
            G8a = table.g8a;
            G8b = table.g8b;
            G8b_str = table.g8_txt;
            G9a = table.g9a;
            G9a_str = table.g9a_txt;
            G9b = table.g9b;
            G9b_str = table.g9b_txt;
            G9v = table.g9c;
            MestoPribitia = string.IsNullOrEmpty(gtd.TableCosts.DTSPlaceName) ? table.g17name : gtd.TableCosts.DTSPlaceName;
            MestoPribitia18 = table.g18name;
            DateCalculate = gtd.DateCalculate;
            g11CurrencyCode = gtd.g22.Currency.Code;
            g11CurrencyRate = string.IsNullOrEmpty(g11CurrencyCode) || g11CurrencyCode == "KZT" ? 1M : gtd.CurrencyList.GetRate(g11CurrencyCode);
            CurrencyContractCode = g11CurrencyCode;
            CurrencyContractRate = g11CurrencyRate;
            USDRate = gtd.CurrencyList.GetRate("USD");
            Property.RoundProperty round = AppData.Properties.RoundProperty;
            bool fromXml = round.DtsCustomsValueFromXmlData;
            bool fromGtd = !fromXml && round.TableCostRoundMode == RoundUtils.G45FinalRoundMode;
            Goodys.Clear();
            Dictionary<ChargesAndDeductionsType, Dictionary<GTDGoody, decimal>> national = fromGtd ? null : gtd.TableCosts.NationalManualRows();
            foreach (GTDGoody goody in gtd.Goodys)
            {
                Func<Func<GTDGoody, decimal>, decimal> sum = value => goody.IsTotalGoody
                    ? gtd.ListGoodys.Where(g => g.TotalGoodyID == goody.ID).Sum(value)
                    : value(goody);
                Func<ChargesAndDeductionsType, Func<GTDGoody, decimal>, decimal> row = (type, value) => sum(g =>
                    national != null && national.TryGetValue(type, out Dictionary<GTDGoody, decimal> values) && values.TryGetValue(g, out decimal v) ? v : value(g));
                GoodyCost cost = new GoodyCost(this) { TNVED = goody.g33, MestoPribitia = MestoPribitia, IsG25FromXmlData = fromXml, IsG25aFromGTD = fromGtd };
                Goodys.Add(cost);
                cost.G11a_1 = sum(g => g.g42.Count);
                cost.G11b = row(ChargesAndDeductionsType.VatUndefined, g => g.TableCostEX11);
                cost.G13a = row(ChargesAndDeductionsType.ExciseTax, g => g.TableCostG13a);
                cost.G13b = row(ChargesAndDeductionsType.Vat, g => g.TableCostG13b);
                cost.G14a = row(ChargesAndDeductionsType.StateDuty, g => g.TableCostG14a);
                cost.G14b = row(ChargesAndDeductionsType.CustomDuty, g => g.TableCostG14b);
                cost.G14v = row(ChargesAndDeductionsType.AntidumpingDuty, g => g.TableCostG14v);
                cost.G14g = row(ChargesAndDeductionsType.SpecialDuty, g => g.TableCostG14g);
                cost.G15 = row(ChargesAndDeductionsType.CustomsFee, g => g.TableCostG15);
                cost.G16 = row(ChargesAndDeductionsType.SpecialCommission, g => g.TableCostG16);
                cost.G17 = row(ChargesAndDeductionsType.OtherCharges, g => g.TableCostG17);
                cost.G18 = row(ChargesAndDeductionsType.InterestRateFee, g => g.TableCostG18);
                cost.G19 = row(ChargesAndDeductionsType.PenaltyPenalties, g => g.TableCostG19);
                cost.G21 = row(ChargesAndDeductionsType.ValueConsumedServices, g => g.TableCostG21);
                cost.G22 = row(ChargesAndDeductionsType.OtherDeductions, g => g.TableCostG22);
                cost.G23 = row(ChargesAndDeductionsType.FinalPayment, g => g.TableCostG23);
            }
            AssignCustomsValue(gtd);
        }

        /// <summary>
        /// Место прибытия ДТС (графа 17) переносится во все товары.
        /// </summary>
        public void ApplyMestoPribitiaToAllGoods()
        {
            foreach (GoodyCost goody in Goodys)
                goody.MestoPribitia = MestoPribitia;
        }
    }
}
