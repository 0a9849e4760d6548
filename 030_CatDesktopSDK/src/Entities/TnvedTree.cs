/*
 * Maps one row of the table named by its constants, dbo.TnvedTree: an int ID and an int Parent, a
 * code, TreeName and Name, an optional EdIzm Guid, a required StartDate and nullable EndDate, a
 * language id, an Is10 flag, a ViewOrder and a CData string.
 */
using Cat.Desktop.SDK.Services;
using System;

namespace Cat.Desktop.SDK.Entities
{
    public class TnvedTree
    {
        public const string TABLE_SCHEMA = "dbo";
        public const string TABLE_NAME = "TnvedTree";
        public int ID { get; set; }
        public string Code { get; set; }
        public string TreeName { get; set; }
        public string Name { get; set; }
        public Guid? EdIzm { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int LangID { get; set; }
        public bool Is10 { get; set; }
        public int Parent { get; set; }
        public int ViewOrder { get; set; }
        public string CData { get; set; }
    }
}
