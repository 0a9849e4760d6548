/*
 * Carries one code-tree row with its key, code, optional unit, validity dates, language, parent
 * link and display order, and inherits the description fields and CData.
 */
using System;
using Cat.Desktop.SDK.Services;

namespace Cat.Desktop.SDK.Dtos
{
    public class TnvedDto : TnvedDescriptionDto, ITnved
    {
        public int Key { get; set; }
        public string Code { get; set; }
        public Guid? UnitId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int LangID { get; set; }
        public bool Is10 { get; set; }
        public int Parent { get; set; }
        public int ViewOrder { get; set; }
    }
}
