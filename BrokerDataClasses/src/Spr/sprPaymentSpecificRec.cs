/*
 * Payment kind record saved to PaymentSpecific with a key that is not auto-incremented; the grid
 * shows the code, a filterable name and the payable flag.
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Виды платежей».
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "PaymentSpecific", IsHistoryTable = false)]
    public class sprPaymentSpecificRec : BaseDictionaryRecord
    {
        [DictionaryGridColumn(Name = "Код", Width = 80, Sort = GridColumnSort.Ascending)]
        [NeedSave]
        public string Code { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 300, ColumnFilter = GridColumnFilter.Contains)]
        [NeedSave]
        public string Name { get; set; }

        [DictionaryGridColumn(Name = "Подлежит уплате", Width = 80)]
        [NeedSave]
        public bool Payable { get; set; }

        public override bool EqualsID(object obj)
        {
            // Identity is the Code string alone. sprPaymentSpecific.PaymentPayable also finds
            // records by Code with Any, so if two records share a code and one is payable, that
            // code counts as payable.
            return obj is sprPaymentSpecificRec rec && Equals(rec.Code, Code);
        }
    }
}
