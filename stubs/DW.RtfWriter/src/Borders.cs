// Stand-in for DW.RtfWriter (not served here): the four borders of a table cell.
namespace DW.RtfWriter
{
    public class Borders
    {
        private readonly Border[] sides = { new Border(), new Border(), new Border(), new Border() };

        public Border this[Direction d]
        {
            get { return sides[(int)d]; }
        }
    }
}
