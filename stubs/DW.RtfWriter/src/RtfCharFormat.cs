// Stand-in for DW.RtfWriter (not served here): the character format of a paragraph.
namespace DW.RtfWriter
{
    public class RtfCharFormat
    {
        public FontDescriptor Font { get; set; }

        public float FontSize { get; set; }

        public FontStyle FontStyle { get; } = new FontStyle();
    }
}
