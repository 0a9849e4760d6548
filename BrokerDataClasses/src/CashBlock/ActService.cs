using System;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses.CashBlock
{
    /// <summary>
    /// Услуга в акте, скопированная из прайс-листа (Assign из sprServiceRec: совпадающие по имени
    /// поля). Cost — цена за единицу в тенге (NDSTenge) или в условных единицах, которые
    /// пересчитываются по курсу акта; скидка акта (в процентах) уменьшает сумму; CostWithNDS —
    /// цена уже включает НДС по ставке NDS (в процентах), иначе НДС начисляется сверху.
    /// </summary>
    public class ActService : SaveObject
    {
        public ActService()
        {
        }

        public ActService(ActDoc act)
        {
            MainObject = act;
        }

        [NeedSave]
        public Guid ID { get; set; }

        [NeedSave]
        public string Name { get; set; }

        [NeedSave]
        public string Unit { get; set; }

        public decimal Quantity { get; set; } = 1;

        [NeedSave]
        public decimal Cost { get; set; }

        [NeedSave]
        public bool CostWithNDS { get; set; }

        [NeedSave]
        public decimal NDS { get; set; }

        [NeedSave]
        public bool NDSTenge { get; set; }

        [NeedSave]
        public int DocCode { get; set; }

        [NeedSave]
        public int OperCode { get; set; }

        [NeedSave]
        public string CodeUsl { get; set; }

        [NeedSave]
        public string CodeGsvs { get; set; }

        [NeedSave]
        public string NameGsvs { get; set; }

        /// <summary>
        /// Пустая строка-заготовка: услуга ещё не выбрана.
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty
        {
            get { return ID == Guid.Empty && string.IsNullOrEmpty(Name); }
        }

        /// <summary>
        /// Цена за единицу в тенге.
        /// </summary>
        [XmlIgnore]
        public decimal CostTenge
        {
            get
            {
                decimal rate = MainObject is ActDoc act && act.CurrencyRate > 0 ? act.CurrencyRate : 1;
                return NDSTenge ? Cost : Math.Round(Cost * rate, 2);
            }
        }

        /// <summary>
        /// Сумма со скидкой в тенге, как её даёт цена (с НДС при CostWithNDS).
        /// </summary>
        private decimal Amount
        {
            get
            {
                decimal discount = MainObject is ActDoc act ? act.Discount : 0;
                return Math.Round(CostTenge * Quantity * (100 - discount) / 100, 2);
            }
        }

        [XmlIgnore]
        public decimal NDSSum
        {
            get { return Math.Round(CostWithNDS ? Amount * NDS / (100 + NDS) : Amount * NDS / 100, 2); }
        }

        [XmlIgnore]
        public decimal SumWithoutNDS
        {
            get { return CostWithNDS ? Amount - NDSSum : Amount; }
        }

        [XmlIgnore]
        public decimal Total
        {
            get { return SumWithoutNDS + NDSSum; }
        }

        public override void Assign(object source)
        {
            base.Assign(source);
            DoPropertyChanged(string.Empty);
        }
    }
}
