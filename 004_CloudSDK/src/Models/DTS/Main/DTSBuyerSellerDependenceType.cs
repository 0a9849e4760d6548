/*
 * Holds three column strings on buyer–seller dependence and a text tied to the third.
 */
namespace Cloud.SDK.Models.DTS.Main
{
    public class DTSBuyerSellerDependenceType
    {
        public string Column7A { get; set; }
        public string Column7B { get; set; }
        public string Column7C { get; set; }

        public string Column7CDescription { get; set; }
    }
}
