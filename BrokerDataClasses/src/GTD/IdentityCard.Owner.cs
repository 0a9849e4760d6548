/*
 * Constructors; the second one ties the identity card to its owning MainObject.
 */
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class IdentityCard
    {
        public IdentityCard()
        {
        }

        public IdentityCard(SaveObject mainObject)
        {
            MainObject = mainObject;
        }
    }
}
