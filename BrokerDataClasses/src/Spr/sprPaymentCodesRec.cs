using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Запись справочника «Коды платежей»: группа, применение при импорте и экспорте, страны
    /// (Казахстан, Россия, Беларусь) и тип платежа (ключи окна DlgPaymentCodeEdit: 1 сбор,
    /// 2 пошлина, 3 акциз, 4 НДС, 5 защитная пошлина, 6 прочие, 1000 не определено).
    /// </summary>
    [SaveClass(AutoIncKey = true, TableName = "PaymentCodes")]
    public class sprPaymentCodesRec : sprClassifierRec
    {
        [NeedSave]
        public string PaymentGroupName { get; set; }

        [NeedSave]
        public bool Import { get; set; }

        [NeedSave]
        public bool Export { get; set; }

        [NeedSave]
        public bool KAZ { get; set; }

        [NeedSave]
        public bool RUS { get; set; }

        [NeedSave]
        public bool BEL { get; set; }

        [NeedSave]
        public int PaymentType { get; set; }
    }
}
