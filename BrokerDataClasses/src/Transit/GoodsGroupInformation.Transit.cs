using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Позиция описания товара; MainObject - товар (или декларация), к которому она относится.
    /// </summary>
    public partial class GoodsGroupInformation : SaveObject
    {
        public GoodsGroupInformation()
        {
        }

        public GoodsGroupInformation(SaveObject owner)
        {
            MainObject = owner;
        }
    }
}
