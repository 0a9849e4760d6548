using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class TnvedAdditionalCodes
    {
        public string Tnved { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// Null when the row has no parent.
        /// </summary>
        public int? ParentID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
