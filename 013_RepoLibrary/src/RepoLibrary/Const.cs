using System.Printing;

namespace RepoLibrary
{
    public static class Const
    {
        /// <summary>
        /// A4 in device-independent units (1/96 inch), the page size of VisualPage: 794 x 1122.
        /// </summary>
        public static PageMediaSize A4PaperSize
        {
            get { return new PageMediaSize(PageMediaSizeName.ISOA4, 794, 1122); }
        }
    }
}
