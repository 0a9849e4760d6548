// Stand-in for DW.RtfWriter (not served here): the styles of a character format.
namespace DW.RtfWriter
{
    public class FontStyle
    {
        internal bool Bold { get; private set; }

        public void addStyle(FontStyleFlag flag)
        {
            if (flag == FontStyleFlag.Bold)
                Bold = true;
        }
    }
}
