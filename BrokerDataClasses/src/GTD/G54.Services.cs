/*
 * Builds box 50-54 data, and the owner constructor also records the owning object in MainObject.
 */
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class G54
    {
        public G54()
        {
        }

        public G54(SaveObject owner)
            : this()
        {
            MainObject = owner;
        }
    }
}
