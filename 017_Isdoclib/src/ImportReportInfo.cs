/*
 * Plain data holder for one import report row: a name, a user, counts of total, inserted, updated
 * and skipped entries, and a sort position.
 */
namespace Isdoc_lib
{
    public class ImportReportInfo
    {
        public string Name { get; set; }
        public string User { get; set; }
        public int Count { get; set; }
        public int Inserted { get; set; }
        public int Updated { get; set; }
        public int Skiped { get; set; }
        public int OrderIndex { get; set; }
    }
}
