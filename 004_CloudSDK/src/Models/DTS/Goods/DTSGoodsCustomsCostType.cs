/*
 * Carries one goods entry's numbering, code, declared cost in two amounts, weights and four method
 * blocks. Nothing here limits how many of the four blocks are filled: each may be null, or several
 * may be set at once.
 */
namespace Cloud.SDK.Models.DTS.Goods
{
    public class DTSGoodsCustomsCostType
    {
        public int Key { get; set; }
        public int SheetNumber { get; set; }
        public int GoodsSerialNumberRB { get; set; }
        public int SheetGoodsSerialNumber { get; set; }
        public int GTDGoodsNumber { get; set; }
        public string GoodsTNVEDCode { get; set; }

        public decimal NationalDeclaredCustomsCost { get; set; }
        public decimal DollarDeclaredCustomsCost { get; set; }
        public string GoodsAddTNVEDCode { get; set; }
        public string MethodNumberCode { get; set; }
        public string BaseMethodNumberCode { get; set; }

        public decimal GrossWeightQuantity { get; set; }
        public decimal NetWeightQuantity { get; set; }

        public DTSMethod1Type DTSMethod1 { get; set; }
        public DTSMethod236Type DTSMethod236 { get; set; }
        public DTSMethod46Type DTSMethod46 { get; set; }
        public DTSMethod56Type DTSMethod56 { get; set; }
    }
}
