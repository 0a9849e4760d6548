using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Коды процедур СТЗ (графа 37.2), НДС которых считается по строкам графы 40 с настройкой IsCalcFromG40.
        /// </summary>
        private static readonly string[] StzProcedures = { "77", "78" };

        /// <summary>
        /// Ставка НДС товара берётся из графы 40: при ВДТ в графе 7, для процедур СТЗ с настройкой IsCalcFromG40 и
        /// для процедур 40-53/70/90/93/96 с их настройками. g40NdsFlag - графа 40 для этого не заполнена (нет строк,
        /// участвующих в расчёте), ставка выбирается по ставкам НДС.
        /// </summary>
        public bool ShouldUseG40NdsRate(out bool g40NdsFlag)
        {
            g40NdsFlag = false;
            GTD gtd = MainObject as GTD;
            if (gtd == null)
                return false;
            G47Property settings = AppData.Properties.G47;
            string procedure = g37.G37_2;
            bool fromG40 = gtd.g7 == "ВДТ"
                || (settings.IsCalcFromG40 && StzProcedures.Contains(procedure))
                || (g37.G37_1 == "40" && (
                    (procedure == "53" && settings.IsCalcFromG40Proc4053)
                    || (procedure == "70" && settings.IsCalcFromG40Proc4070)
                    || (procedure == "90" && settings.IsCalcFromG40Proc4090)
                    || (procedure == "93" && settings.IsCalcFromG40Proc4093)
                    || (procedure == "96" && settings.IsCalcFromG40Proc4096)));
            if (fromG40)
                g40NdsFlag = !g40.List.Any(d => d.IsCalculatable);
            return fromG40;
        }

        /// <summary>
        /// Подпись (код ТН ВЭД и ставки по документам графы 44), по которой ставка НДС выбрана; null - выбора не было.
        /// </summary>
        private string fNdsChoiceSignature;

        /// <summary>
        /// Ставка НДС товара с авторасчётом графы 47 (иначе и до загрузки товара - прежняя SelectedNDS):
        /// базовая ставка кода на дату расчёта (или ставка пользователя), а при пониженных ставках кода для документов
        /// графы 44 - выбранная из них и базовой (Rates.ChooseRate; не выбрана - базовая). С checkChooseRate по набору,
        /// по которому выбор уже сделан, и при сохранённой пониженной ставке не спрашивается.
        /// </summary>
        private decimal ChooseNDS(bool checkChooseRate)
        {
            decimal selectedNDS = SelectedNDS;
            GTD gtd = MainObject as GTD;
            if (!IsLoaded || gtd == null || !gtd.AutoCalcG47)
                return selectedNDS;
            G47Property settings = AppData.Properties.G47;
            if (settings.UseCustomNDS)
                selectedNDS = settings.NDS;
            if (ShouldUseG40NdsRate(out bool g40NdsFlag) && !g40NdsFlag)
                return selectedNDS;

            DateTime date = gtd.DateCalculate;
            NdsRatesContext.Load(date);
            RateInfo baseRate = NdsRatesContext.GetBaseRate(g33);
            RateInfo defaultRate = baseRate;
            if (settings.UseCustomNDS && (baseRate == null || baseRate.TaxAdvalor != settings.NDS))
            {
                defaultRate = new RateInfo();
                if (baseRate != null)
                    defaultRate.Assign(baseRate);
                defaultRate.ID = Guid.NewGuid();
                defaultRate.GroupeCode = baseRate?.GroupeCode ?? "%";
                defaultRate.TaxAdvalor = settings.NDS;
                defaultRate.Comment = "Базовая ставка НДС";
                defaultRate.HasException = 0;
                defaultRate.ReducedNdsDocCodes = null;
                defaultRate.TRStr = GetRateString(defaultRate);
            }
            if (defaultRate != null)
                selectedNDS = defaultRate.TaxAdvalor;

            string[] documentCodes = g44?.List?.Select(d => d.DocumentCode).Where(c => !string.IsNullOrEmpty(c)).ToArray() ?? new string[0];
            List<RateInfo> rates = new List<RateInfo>(NdsRatesContext.GetRates(g33, documentCodes));
            if (rates.Count == 0)
            {
                fNdsChoiceSignature = null;
                return selectedNDS;
            }
            string signature = g33 + "#" + NdsRatesContext.GetRatesSignature(g33, documentCodes);
            if (checkChooseRate)
            {
                // Выбор по этому набору документов уже сделан (или сохранённая ставка - одна из пониженных): не спрашивать.
                if (signature == fNdsChoiceSignature)
                    return SelectedNDS;
                if (fNdsChoiceSignature == null && rates.Any(r => r.ReducedNdsDocCodesList.Length != 0 && r.TaxAdvalor == SelectedNDS))
                {
                    fNdsChoiceSignature = signature;
                    return SelectedNDS;
                }
            }
            fNdsChoiceSignature = signature;
            if (defaultRate != null && !rates.Any(r => r.ReducedNdsDocCodesList.Length == 0 && r.TaxAdvalor == defaultRate.TaxAdvalor))
                rates.Add(defaultRate);
            foreach (RateInfo rate in rates.Where(r => string.IsNullOrEmpty(r.TRStr)))
                rate.TRStr = GetRateString(rate);
            RateInfo chosen = Rates.ChooseRate(this, GoodyNum, RateType.Nds, g33, date, g34.Code, Guid.Empty, new BindingList<RateInfo>(rates), -1,
                string.Empty, string.Empty, documentCodes);
            if (chosen != null)
                return chosen.TaxAdvalor;
            return defaultRate != null ? defaultRate.TaxAdvalor : selectedNDS;
        }

        /// <summary>
        /// Текст ставки; справочники валют и единиц загружаются только для специфической части.
        /// </summary>
        private static string GetRateString(RateInfo rate)
        {
            if (rate.TaxSpecific == 0m)
                return Rates.GetAdvalorString(rate);
            return GetRateStringByDictionaries(rate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetRateStringByDictionaries(RateInfo rate)
        {
            return Rates.GetRateString(rate, (sprCurrency)AppData.Dictionarys.GetDictionary(DictionaryType.sprCurrency),
                (sprUnits)AppData.Dictionarys.GetDictionary(DictionaryType.sprUnits));
        }

        /// <summary>
        /// Строки НДС графы 47 с авторасчётом: при ставке из графы 40 - по строке на каждую участвующую в расчёте строку
        /// графы 40 (ставка, выбранная для строки, а не выбрана - базовая на дату её документа; основа - её таможенная стоимость), иначе одна строка по выбранной ставке;
        /// НДС, который процедура не исчисляет (ИМ70 с ZZ), - без строк.
        /// С преференцией по НДС с коэффициентом 0 строка - условно начисленная (УН) и к ней строка преференции (УМ) без суммы.
        /// Строки КДТ и КДТ-КТС (свои типы строк, G47ItemKdt и G47ItemKDTKTS) не строятся.
        /// </summary>
        private void CalcNdsLines()
        {
            GTD gtd = MainObject as GTD;
            if (gtd == null || !gtd.AutoCalcG47 || gtd is KDT.KDT || gtd is KDTKTS.KDTKTS)
                return;
            foreach (G47Item item in g47.List.Where(i => i.PaymentType == PaymentType.Nds).ToList())
                g47.List.Remove(item);
            if (ProcedureDefaults.IsNdsNotCalculated(gtd.Regime.Direction, gtd.Regime.RegimeCode, g36.NDS.Code))
                return;
            if (ShouldUseG40NdsRate(out bool g40NdsFlag) && !g40NdsFlag)
            {
                int lineNumber = 0;
                foreach (DocG40 doc in g40.List.Where(d => d.IsCalculatable))
                    AddNdsLine(++lineNumber, doc.NdsRate != 0m ? doc.NdsRate : G47Property.GetDefaultNDS(doc.DocDate), doc.CustomsCost);
                return;
            }
            SelectedNDS = ChooseNDS(true);
            G47Item nds = AddNdsLine(1, SelectedNDS, g45);
            CalcNDS();
            nds.PaymentAmount = NdsAmount(nds);
        }

        private G47Item AddNdsLine(int lineNumber, decimal rate, decimal taxBase)
        {
            bool exempt = !string.IsNullOrEmpty(g36.NDS.Code) && g36.NDS.Koef == 0m;
            G47Item nds = new G47Item(this)
            {
                PaymentModeCode = "5010",
                PaymentType = PaymentType.Nds,
                ItemType = G47ItemType.Nds,
                LineNumber = lineNumber,
                PaymentCode = exempt ? "УН" : "ИУ",
                Rate = rate,
                TaxBase = taxBase,
            };
            nds.PaymentAmount = NdsAmount(nds);
            g47.List.Add(nds);
            if (exempt)
            {
                g47.List.Add(new G47Item(this)
                {
                    PaymentModeCode = nds.PaymentModeCode,
                    PaymentType = PaymentType.Nds,
                    ItemType = G47ItemType.PreferentialNds,
                    LineNumber = lineNumber,
                    PaymentCode = "УМ",
                    Rate = rate,
                    TaxBase = taxBase,
                });
            }
            return nds;
        }

        private static decimal NdsAmount(G47Item nds)
        {
            return Math.Round(nds.TaxBase * nds.Rate / 100m, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Процедура 40/21 (графа 37).
        /// </summary>
        private bool IsProc4021()
        {
            return g37.G37_1 == "40" && g37.G37_2 == "21";
        }

        /// <summary>
        /// Основа НДС процедуры 40/21 - только стоимость переработки: настройка IsCalcNDSFromProcessingCostProc4021 и
        /// дата расчёта с 11.04.2026.
        /// </summary>
        private bool IsNdsBaseProcessingCostOnly()
        {
            GTD gtd = MainObject as GTD;
            return IsProc4021() && gtd != null && AppData.Properties.G47.IsCalcNDSFromProcessingCostProc4021
                && gtd.DateCalculate.Date >= G47Property.NdsFromProcessingCostProc4021Date;
        }

        /// <summary>
        /// Основа основной строки НДС графы 47: таможенная стоимость (для процедуры 40/21 - стоимость переработки
        /// графы 31) и прочие платежи к уплате (ИУ); при основе только из стоимости переработки прочие платежи не входят.
        /// С преференцией по НДС в графе 36 основа дополняется по преференции (DoPrefNDS).
        /// </summary>
        public void CalcNDS()
        {
            G47Item nds = g47.List.FirstOrDefault(i => i.ItemType == G47ItemType.Nds && i.PaymentType == PaymentType.Nds);
            if (nds == null)
                return;
            decimal all = IsProc4021() ? g31.StoimSyr : g45;
            if (!IsNdsBaseProcessingCostOnly())
                all += g47.List.Where(i => i != nds && i.PaymentType != PaymentType.Nds && i.PaymentCode == "ИУ").Sum(i => i.RateTotal);
            nds.TaxBase = all;
            if (!string.IsNullOrEmpty(g36.NDS.Code))
                DoPrefNDS(nds, g36.NDS, all, true);
        }

        /// <summary>
        /// Основа НДС при преференции по НДС: all и (с addConditional) условно начисленные платежи (УН), кроме основы только
        /// из стоимости переработки процедуры 40/21.
        /// </summary>
        private void DoPrefNDS(G47Item nds, g36Item pref, decimal all, bool addConditional)
        {
            decimal taxBase = all;
            if (addConditional && pref != null && !IsNdsBaseProcessingCostOnly())
                taxBase += g47.List.Where(i => i != nds && i.PaymentType != PaymentType.Nds && i.PaymentCode == "УН").Sum(i => i.RateTotal);
            nds.TaxBase = taxBase;
        }
    }
}
