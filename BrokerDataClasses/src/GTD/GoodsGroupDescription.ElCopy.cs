using System.ComponentModel;
using System.Xml.Serialization;

namespace BrokerDataClasses
{
    public partial class GoodsGroupDescription
    {
        /// <summary>
        /// Позиции товарной части, как их пишет электронная копия (строки List).
        /// </summary>
        [XmlIgnore]
        public BindingList<GoodsGroupInformation> ElGoods
        {
            get { return List; }
        }
    }
}
