/*
 * Ties a free-text note to a goods number and a position given as a string.
 */
namespace Cloud.SDK.Models.DTS.Main
{
    public class DTSAdditionalDataType
    {
        public int GoodsNumber { get; set; }
        public string PositionNumber { get; set; }
        public string AdditionalInformation { get; set; }
    }
}
