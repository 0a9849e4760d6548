using Sector.Core;

namespace BrokerDataClasses.Transit
{
    public partial class G18
    {
        public G18()
        {
        }

        /// <summary>
        /// Графа 18 (21) документа mainObject.
        /// </summary>
        public G18(SaveObject mainObject)
        {
            MainObject = mainObject;
        }
    }
}
