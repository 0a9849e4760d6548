using System;
using System.Linq;

namespace BrokerDataClasses
{
    public partial class RateInfo
    {
        /// <summary>
        /// Ставка каталога (Id записи ставки).
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Группа ТН ВЭД ставки: начало кода товара; "%" или пусто - ставка для любого кода (базовая).
        /// </summary>
        public string GroupeCode { get; set; }

        /// <summary>
        /// Коды документов графы 44 через запятую, при которых действует пониженная ставка НДС; пусто - без документов.
        /// </summary>
        public string ReducedNdsDocCodes { get; set; }

        /// <summary>
        /// Коды документов ReducedNdsDocCodes по одному, без пробелов, в их порядке.
        /// </summary>
        public string[] ReducedNdsDocCodesList
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ReducedNdsDocCodes))
                    return new string[0];
                return ReducedNdsDocCodes.Split(',').Select(c => c.Trim()).Where(c => c.Length != 0).ToArray();
            }
        }

        /// <summary>
        /// Ставка-исключение из группы (не 0): к кодам группы не применяется.
        /// </summary>
        public short HasException { get; set; }

        /// <summary>
        /// Начало и конец действия ставки (DateTime.MinValue - без границы).
        /// </summary>
        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// Копирует в ставку все значения другой ставки.
        /// </summary>
        public void Assign(RateInfo source)
        {
            MainObject = source.MainObject;
            ID = source.ID;
            GroupeCode = source.GroupeCode;
            ReducedNdsDocCodes = source.ReducedNdsDocCodes;
            HasException = source.HasException;
            BeginDate = source.BeginDate;
            EndDate = source.EndDate;
            PaymentCode = source.PaymentCode;
            TaxAdvalor = source.TaxAdvalor;
            TaxSpecific = source.TaxSpecific;
            TaxBase = source.TaxBase;
            TaxSign = source.TaxSign;
            TaxUnitID = source.TaxUnitID;
            TaxCurrencyID = source.TaxCurrencyID;
            ChildPref = source.ChildPref;
            IsVTO = source.IsVTO;
            TRStr = source.TRStr;
            Comment = source.Comment;
            AddCode = source.AddCode;
        }
    }
}
