using System;
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses.KTS;
using Sector.Core;

namespace BrokerDataClasses
{
    // Общая таблица расходов в окне: валюта счёта, итоги в тенге, проверка итогов, сведения ДТС-1.
    public partial class TableCosts
    {
        private OTR_DTS1 fDts1;
        private int fDtsChangeDisabled;
        private string fDTSPlaceName;

        /// <summary>
        /// Таблица КТС (иначе - ДТ).
        /// </summary>
        public bool IsKTS
        {
            get { return MainObject is KTS2; }
        }

        /// <summary>
        /// Курсы валют документа (для КТС - корректируемой ДТ).
        /// </summary>
        public CurrencyList CurrencyList
        {
            get { return (MainObject as GTD)?.CurrencyList ?? (MainObject as KTS2)?.DT?.CurrencyList ?? new CurrencyList(); }
        }

        /// <summary>
        /// Курс валюты счёта за единицу (тенге - 1).
        /// </summary>
        public decimal Rate
        {
            get
            {
                string code = TotalInvoiceValue.Currency.Code;
                if (string.IsNullOrEmpty(code) || code == "KZT")
                {
                    return 1M;
                }
                return CurrencyList.GetCurrencyInfo(code)?.RateForEd ?? 0M;
            }
        }

        /// <summary>
        /// Общая фактурная стоимость в тенге (ввод пересчитывается в валюту счёта по курсу).
        /// </summary>
        public decimal TotalInvoiceValueTenge
        {
            get { return Utils.Round(TotalInvoiceValue.Count * Rate, 2); }
            set
            {
                if (Rate != 0M)
                {
                    TotalInvoiceValue.Count = value / Rate;
                }
                DoPropertyChanged(nameof(TotalInvoiceValueTenge));
            }
        }

        /// <summary>
        /// Общая таможенная стоимость в валюте счёта.
        /// </summary>
        public decimal TotalCustomsInCurrency
        {
            get { return Rate == 0M ? 0M : Utils.Round(TotalCustomsValue / Rate, 2); }
        }

        /// <summary>
        /// Начисления (графы 13а-19) за вычетом вычетов (графы 21-23).
        /// </summary>
        public decimal SumChargesAndDeductions
        {
            get
            {
                return Totals.Where(t => t.ChargesAndDeductionsType <= ChargesAndDeductionsType.PenaltyPenalties).Sum(t => t.Value)
                    - Totals.Where(t => t.ChargesAndDeductionsType >= ChargesAndDeductionsType.ValueConsumedServices && t.ChargesAndDeductionsType <= ChargesAndDeductionsType.FinalPayment).Sum(t => t.Value);
            }
        }

        /// <summary>
        /// Место прибытия, указываемое в ДТС документа.
        /// </summary>
        public string DTSPlaceName
        {
            get { return fDTSPlaceName; }
            set { fDTSPlaceName = value; DoPropertyChanged(nameof(DTSPlaceName)); }
        }

        /// <summary>
        /// Начисления и вычеты, добавляемые к статистической стоимости.
        /// </summary>
        public decimal SumStatChargesAndDeductions { get; set; }

        /// <summary>
        /// Вес для статистической стоимости.
        /// </summary>
        public decimal SumStatWeight { get; set; }

        /// <summary>
        /// Итог начислений и вычетов статистической стоимости (CalcStatisticalCost).
        /// </summary>
        public decimal TotalSumStatChargesAndDeductions { get; set; }

        /// <summary>
        /// Сведения ДТС-1 таблицы.
        /// </summary>
        public OTR_DTS1 Dts1
        {
            get
            {
                if (fDts1 == null)
                {
                    fDts1 = new OTR_DTS1(this);
                    fDts1.PropertyChanged += (s, e) =>
                    {
                        if (fDtsChangeDisabled == 0)
                        {
                            DoPropertyChanged(nameof(Dts1));
                        }
                    };
                }
                return fDts1;
            }
        }

        /// <summary>
        /// Пока не вызван парный DtsChangeEnable, изменения сведений ДТС-1 не сообщаются как изменения таблицы.
        /// </summary>
        public void DtsChangeDisable()
        {
            fDtsChangeDisabled++;
        }

        public void DtsChangeEnable()
        {
            if (fDtsChangeDisabled > 0)
            {
                fDtsChangeDisabled--;
            }
        }

        /// <summary>
        /// Открывает курсы валют документа (UIService.OpenCurrencyListDelegate; без него - ничего).
        /// </summary>
        public void OpenCurrencyList()
        {
            UIService.OpenCurrencyListDelegate?.Invoke(CurrencyList);
        }

        /// <summary>
        /// Расхождения введённых итогов с суммами по товарам (фактурная и таможенная стоимость, веса);
        /// пусто, если расхождений нет.
        /// </summary>
        public string ValidateMainParameters()
        {
            List<string> problems = new List<string>();
            if (TotalInvoiceValue.Count != SumInvoiceValue)
            {
                problems.Add("Не совпадает общая стоимость по счету с суммой по товарам.");
            }
            if (TotalCustomsValue != SumCustomsValue)
            {
                problems.Add("Не совпадает общая таможенная стоимость с суммой по товарам.");
            }
            if (TotalWeightBrutto != SumWeightBrutto)
            {
                problems.Add("Не совпадает общий вес брутто с суммой по товарам.");
            }
            if (TotalWeightNetto != SumWeightNetto)
            {
                problems.Add("Не совпадает общий вес нетто с суммой по товарам.");
            }
            return string.Join("\r\n", problems);
        }

        /// <summary>
        /// Графа 23 КТС: разница введённой общей таможенной стоимости и таможенной стоимости товаров.
        /// </summary>
        public void UpdateG23()
        {
            if (IsKTS)
            {
                TotalG23.Value = TotalCustomsValue - SumCustomsValue;
            }
        }

        /// <summary>
        /// Итоги таблицы (стоимость по счёту, веса) снова берутся из граф товаров.
        /// </summary>
        public void ResetByG42()
        {
            TotalInvoiceValue.Count = SumInvoiceValue;
            TotalWeightBrutto = SumWeightBrutto;
            TotalWeightNetto = SumWeightNetto;
            DoPropertyChanged(null);
        }

        /// <summary>
        /// При закрытии окна суммы распределяются по товарам, если таблица не ведётся вручную.
        /// </summary>
        public void NeedResetCalc()
        {
            if (CalcCostMode != CalcCostMode.Manually)
            {
                RecalcGoodys();
            }
        }

        /// <summary>
        /// Итог статистической стоимости: начисления и вычеты таблицы и введённые для статистики.
        /// </summary>
        public void CalcStatisticalCost()
        {
            TotalSumStatChargesAndDeductions = SumChargesAndDeductions + SumStatChargesAndDeductions;
            DoPropertyChanged(nameof(TotalSumStatChargesAndDeductions));
        }
    }
}
