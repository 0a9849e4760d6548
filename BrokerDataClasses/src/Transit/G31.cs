using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 31 ТД: описание товара, упаковка, контейнеры; MainObject - товар.
    /// </summary>
    public partial class G31 : SaveObject
    {
        public GoodsGroupDescription GoodsGroupDescription { get; set; } = new GoodsGroupDescription();

        public GoodsPacking GoodsPacking { get; set; } = new GoodsPacking();

        public Containers Containers { get; set; } = new Containers();

        /// <summary>Описание товара по справочнику ТН ВЭД.</summary>
        public string GoodsDescriptionRef { get; set; }

        /// <summary>Признак продукции военного назначения.</summary>
        public bool MilitaryProductCategoryCode { get; set; }
    }
}
