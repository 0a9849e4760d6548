// Stand-in for DW.RtfWriter (not served here): margins in points, indexed by side.
namespace DW.RtfWriter
{
    public class Margins
    {
        private readonly float[] values = new float[4];

        public float this[Direction d]
        {
            get { return values[(int)d]; }
            set { values[(int)d] = value; }
        }
    }
}
