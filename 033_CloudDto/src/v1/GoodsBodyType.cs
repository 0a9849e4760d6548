/*
 * Flat record of a goods item's identification: ids, specification and sheet references, item
 * number, codes, signs, origin countries and tags. Codes and signs are strings. Flags are bools
 * that read false when not set.
 */
using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// Identification and classification of a goods item.
    /// </summary>
    public class GoodsBodyType
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Both ids are Guids and read Guid.Empty when not set.
        /// </summary>
        public Guid TotalGoodyId { get; set; }
        public string SpecificationId { get; set; }
        public string SpecificationNumber { get; set; }
        public int SheetNumber { get; set; }
        public int GoodsNumeric { get; set; }
        public string GoodFeatures { get; set; }
        public string GoodsAddTNVEDCode { get; set; }
        public string GoodsTNVEDCode { get; set; }
        public string GoodsClassificationCode { get; set; }
        /// <summary>
        /// A separate flag beside GoodsAddTNVEDCode. Nothing here keeps the two in step.
        /// </summary>
        public bool GoodsAddTNVEDCodeExists { get; set; }
        public string AdditionalSign { get; set; }
        public string IntellectPropertySign { get; set; }
        public string PriznakP { get; set; }
        public string PriznakI { get; set; }
        public string PriznakS { get; set; }
        public string PriznakN { get; set; }
        /// <summary>
        /// Two code-and-name pairs for origin country. Each name is stored beside its code, not
        /// derived from it.
        /// </summary>
        public string OriginCountryCode { get; set; }
        public string OriginCountryName { get; set; }
        public string OriginCountryCode2 { get; set; }
        public string OriginCountryName2 { get; set; }
        public bool GratisDeleveryIndicator { get; set; }
        public string CustomsCostCorrectMethod { get; set; }
        public string CustomsCostSolution { get; set; }
        public bool CustomsCostClearIndicator { get; set; }
        public bool IsSubGoodsIndicator { get; set; }
        public bool IsMainGoodsIndicator { get; set; }
        public bool ComboDutyIndicator { get; set; }
        public string CIMSign { get; set; }
        public string RestrictionSign { get; set; }
        public string RestrictionSignSMP { get; set; }
        public string RestrictionSignISN { get; set; }
        public string NTMCodes { get; set; }
        /// <summary>
        /// Null when no tags were set.
        /// </summary>
        public GtmTagType[] GtmTags { get; set; }
    }
}
