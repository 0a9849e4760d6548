/*
 * Goods item as a set of section objects under an int Key, with a version counter for each
 * section. Excise, DeliveryTerm, STZ, PrecedingDocument and PresentedDocument are arrays that can
 * hold several entries; the rest are single objects. Every section is null until assigned.
 */
namespace Cloud.Dto.v1
{
    /// <summary>
    /// One goods item of a declaration, split into the same sections as the declaration form.
    /// </summary>
    public class GoodsType
    {
        public int Key { get; set; }
        public GoodsBodyType Body { get; set; }
        public GoodsMeasurementType Measurement { get; set; }
        public GoodsRateType Rate { get; set; }
        public GoodsDescriptionType Description { get; set; }
        public GoodsPackagingType Packaging { get; set; }
        public GoodsContainerType Container { get; set; }
        public GoodsExciseType[] Excise { get; set; }
        public DeliveryTermType[] DeliveryTerm { get; set; }
        public GoodsConditionType Condition { get; set; }
        public GoodsCIMDetailType CIMDetail { get; set; }
        public GoodsSTZType[] STZ { get; set; }
        public GoodsPreferencyType Preferency { get; set; }
        public GoodsProcedureType Procedure { get; set; }
        public GoodsQuotaType Quota { get; set; }
        public GoodsPrecedingDocumentType[] PrecedingDocument { get; set; }
        public GoodsPaymentsType Payment { get; set; }
        public GoodsPercentType Percent { get; set; }
        public PresentedDocumentType[] PresentedDocument { get; set; }
        /// <summary>
        /// Holds one counter per section above. Adding a section here means adding its counter to
        /// GoodsObjectVersionsType.
        /// </summary>
        public GoodsObjectVersionsType GoodsObjectVersions { get; set; }
    }
}
