namespace Cloud.Dto.v1
{
    /// <summary>
    /// One range, from FirstCIMID to LastCIMID; both bounds are strings.
    /// </summary>
    public class GoodsCIMRangeType
    {
        public string FirstCIMID { get; set; }
        public string LastCIMID { get; set; }
    }
}
