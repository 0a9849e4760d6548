// Stand-in for DW.RtfWriter (not served here): one side of a table cell's border.
namespace DW.RtfWriter
{
    public class Border
    {
        public BorderStyle Style { get; set; }
    }
}
