/*
 * Holds one int counter for each GoodsType section and names it after that section: eighteen
 * counters for the eighteen sections, from Body to PresentedDocument. Each counter reads 0 when
 * not set. No code links a counter to its section, so a new GoodsType section needs its counter
 * added here by hand.
 */
namespace Cloud.Dto.v1
{
    /// <summary>
    /// Version of each section of a goods item, one counter per section.
    /// </summary>
    public class GoodsObjectVersionsType
    {
        public int BodyVersion { get; set; }
        public int MeasurementVersion { get; set; }
        public int RateVersion { get; set; }
        public int DescriptionVersion { get; set; }
        public int PackagingVersion { get; set; }
        public int ContainerVersion { get; set; }
        public int ExciseVersion { get; set; }
        public int DeliveryTermVersion { get; set; }
        public int ConditionVersion { get; set; }
        public int CIMDetailVersion { get; set; }
        public int STZVersion { get; set; }
        public int PreferencyVersion { get; set; }
        public int ProcedureVersion { get; set; }
        public int QuotaVersion { get; set; }
        public int PaymentVersion { get; set; }
        public int PercentVersion { get; set; }
        public int PrecedingDocumentVersion { get; set; }
        public int PresentedDocumentVersion { get; set; }
    }
}
