using System.ComponentModel;
using System.Xml.Serialization;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Сведения о преференциях товара: коды ТН ВЭД справочника товаров, пользующихся системой
        /// преференций, под которые подходит товар; страница ДТ следит за изменениями списка.
        /// </summary>
        [XmlIgnore]
        public BindingList<sprTNGetPreferencesRec> PrefInfo { get; } = new BindingList<sprTNGetPreferencesRec>();
    }
}
