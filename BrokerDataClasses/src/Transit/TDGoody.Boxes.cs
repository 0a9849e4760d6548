using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графы товара ТД, которые правят редакторы граф (Broker.Transit.eG*) и форма товара (eGoods).
    /// </summary>
    public partial class TDGoody
    {
        public TDGoody()
        {
            g31 = new G31 { MainObject = this };
            g44 = new G44();
        }

        /// <summary>Новый товар декларации td.</summary>
        public TDGoody(SaveObject td) : this()
        {
            MainObject = td;
        }

        /// <summary>Отправитель и получатель товара (по партиям книжки МДП); с основного листа - графы 2 и 8 ТД.</summary>
        public G2 G2 { get; set; } = new G2();

        public G8 G8 { get; set; } = new G8();

        /// <summary>Графа 31: описание товара.</summary>
        public G31 g31 { get; set; }

        /// <summary>Графа 33 (доп. информация к коду), печатается в графе 44 по решению 2.</summary>
        public string g33_di { get; set; }

        /// <summary>Графа 34: страна происхождения.</summary>
        public CodeInfo g34 { get; set; } = new CodeInfo();

        /// <summary>Код страны графы 34, как его правит форма.</summary>
        [XmlIgnore]
        public string G34Code
        {
            get { return g34.Code; }
            set { g34.Code = value; }
        }

        /// <summary>Графа 35: вес брутто, кг.</summary>
        public decimal g35 { get; set; }

        /// <summary>Графа 37: процедура.</summary>
        public G37 g37 { get; set; } = new G37();

        /// <summary>Графа 41: количество в дополнительной единице и её код.</summary>
        public G41 g41 { get; set; } = new G41();

        /// <summary>Графа 42: стоимость товара и валюта.</summary>
        public Money g42 { get; set; } = new Money();

        private G44 fg44;

        /// <summary>Графа 44: документы товара; её владелец - товар (и после чтения файла).</summary>
        public G44 g44
        {
            get { return fg44; }
            set
            {
                fg44 = value;
                if (value != null)
                    value.MainObject = this;
            }
        }

        /// <summary>Номер партии книжки МДП, к которой относится товар (с 1).</summary>
        public int MDP_PartNumber { get; set; } = 1;

        /// <summary>Сообщает форме об изменении графы (G34Code после смены стиля).</summary>
        public new void DoPropertyChanged(string propertyName)
        {
            base.DoPropertyChanged(propertyName);
        }
    }
}
