/*
 * The goody's column 47 is created on first read and owned by this goody.
 */
namespace BrokerDataClasses.KTS
{
    public partial class KTSGoody2
    {
        private KTSG47 fG47;

        /// <summary>
        /// Графа 47 товара КТС.
        /// </summary>
        public KTSG47 G47
        {
            get { return fG47 ?? (fG47 = new KTSG47(this)); }
            set
            {
                // A null value is stored as is, so the next read creates a fresh empty column.
                fG47 = value;
                if (value != null)
                    value.MainObject = this;
            }
        }
    }
}
