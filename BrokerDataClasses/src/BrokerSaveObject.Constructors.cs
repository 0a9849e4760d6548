/*
 * Gives BrokerSaveObject a constructor with no owner and one that stores the owning document in
 * MainObject.
 */
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class BrokerSaveObject
    {
        public BrokerSaveObject()
        {
        }

        /// <summary>
        /// Запись, принадлежащая документу mainObject.
        /// </summary>
        public BrokerSaveObject(SaveObject mainObject)
        {
            MainObject = mainObject;
        }
    }
}
