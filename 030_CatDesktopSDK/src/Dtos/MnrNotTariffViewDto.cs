using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// One row of IMNRService.GetNotTariffView, with code, document and act fields in one flat
    /// record. Every nullable member may be absent.
    /// </summary>
    public class MnrNotTariffViewDto
    {
        public Guid CodesID { get; set; }
        public Guid DocId { get; set; }
        public string GroupCode { get; set; }
        public bool IsException { get; set; }
        public string CodeComment { get; set; }
        public string Document { get; set; }
        public string DocComment { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool? Regime { get; set; }
        public string Regimes { get; set; }
        public Guid ID { get; set; }
        public string NormAct { get; set; }
        public string ActNomer { get; set; }
        public DateTime? ActDate { get; set; }
        public string ActDescr { get; set; }
        public DateTime? ActEndDate { get; set; }
        public int Dir { get; set; }
        public Guid? CountryId { get; set; }
    }
}
