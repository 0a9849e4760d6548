/*
 * Stores a named group with X and Y offsets and an iteration count, all zero or empty by default.
 * Its setters only assign. PrintEditor creates groups through AddGroup and finds them by Name with
 * FindGroup.
 */
namespace RepoLibrary
{
    #region PrintGroup
    //=========================================================================
    public class PrintGroup
    {
        #region Private
        string name = "";
        double offsetx = 0;
        double offsety = 0;
        int iteratecount = 0;
        #endregion
        #region Constructor and destructor
        public PrintGroup()
		{
		}
		#endregion
		#region Properties/Events
		//--------------------------------------------------------

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value) { name = value; }
            }
        }

        public double OffsetX
        {
            get { return offsetx; }
            set
            {
                if (offsetx != value) { offsetx = value; }
            }
        }


        public double OffsetY
        {
            get { return offsety; }
            set
            {
                if (offsety != value) { offsety = value; }
            }
        }


        public int IterateCount
        {
            get { return iteratecount; }
            set
            {
                if (iteratecount != value) { iteratecount = value; }
            }
        }
        #endregion
    }
    #endregion
}
