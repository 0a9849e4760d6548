using Sector.Core;

namespace BrokerDataClasses
{
    public partial class g36Item
    {
        /// <summary>
        /// Часть графы 36 товара (или самой графы 36).
        /// </summary>
        public g36Item(SaveObject owner)
            : this(owner as G36 ?? (owner as GTDGoody)?.g36)
        {
        }

        /// <summary>
        /// Часть графы заполнена (false, пока её заполняют).
        /// </summary>
        public bool IsLoaded { get; set; }
    }
}
