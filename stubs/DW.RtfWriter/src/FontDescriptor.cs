// Stand-in for DW.RtfWriter (not served here): a font of the document's font table.
namespace DW.RtfWriter
{
    public class FontDescriptor
    {
        internal FontDescriptor(int index)
        {
            Index = index;
        }

        internal int Index { get; }
    }
}
