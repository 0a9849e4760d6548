namespace Cloud.Dto.v1
{
    /// <summary>
    /// Marking (CIM) details of a goods item with the ranges of marking codes.
    /// </summary>
    public class GoodsCIMDetailType
    {
        public string CIMMarkingFlag { get; set; }
        public bool CIMIndicator { get; set; }
        public bool MarkingCodeTypeIndicator { get; set; }
        public bool NeedAutoSetOldMarkingCode { get; set; }
        public int CIMQuantity { get; set; }
        public GoodsCIMRangeType[] CIMRange { get; set; }
    }
}
