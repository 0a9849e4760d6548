/*
 * Holds two column strings on selling limitation plus a describing text.
 */
namespace Cloud.SDK.Models.DTS.Main
{
    public class DTSSellingLimitationType
    {
        public string Column8A { get; set; }
        public string Column8B { get; set; }
        public string LimitationDescription { get; set; }
    }
}
