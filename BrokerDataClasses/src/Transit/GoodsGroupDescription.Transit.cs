using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Описание товара графы 31; MainObject - товар.
    /// </summary>
    public partial class GoodsGroupDescription : SaveObject
    {
        /// <summary>Описание товара (текст графы 31.1 ТД).</summary>
        public string GoodsDescription { get; set; }
    }
}
