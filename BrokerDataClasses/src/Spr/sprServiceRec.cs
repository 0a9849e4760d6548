using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Услуга прайс-листа кассового блока. Cost — цена за единицу: в тенге при NDSTenge, иначе в
    /// условных единицах; CostWithNDS — цена уже включает НДС по ставке NDS (в процентах).
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "ActService", IsHistoryTable = false)]
    public class sprServiceRec : BaseDictionaryRecord
    {
        [NeedSave]
        public System.Guid ID { get; set; }

        [NeedSave]
        public System.Guid PriceID { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 300)]
        [NeedSave]
        public string Name { get; set; }

        [NeedSave]
        public string Unit { get; set; }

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

        /// <summary>
        /// Код и наименование по ГСВС (для ЭСФ).
        /// </summary>
        [NeedSave]
        public string CodeGsvs { get; set; }

        [NeedSave]
        public string NameGsvs { get; set; }

        public override bool EqualsID(object obj)
        {
            return obj is sprServiceRec rec && Equals(rec.ID, ID);
        }

        /// <summary>
        /// Выбор единицы измерения (2): её краткое наименование, без него - полное.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprUnitsRec unit)
            {
                Unit = string.IsNullOrEmpty(unit.ShortName) ? unit.Name : unit.ShortName;
                DoPropertyChanged(nameof(Unit));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
