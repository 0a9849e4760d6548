using System.Xml.Serialization;
using BrokerDataClasses.DTS;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Товар ДТС-1 (графы 11-25 по товару); MainObject - ДТС.
    /// Графа 12 - сумма граф 11а и 11б, 20 - сумма начислений 13а-19, 24 - сумма вычетов 21-23,
    /// 25а - таможенная стоимость: 12 + 20 - 24; 25б - она же в долларах США по курсу ДТ.
    /// </summary>
    public class GoodyCost : SaveObject
    {
        private decimal fG11a_1;
        private decimal fG11a_2;
        private decimal fG11b;
        private decimal fG13a;
        private decimal fG13b;
        private decimal fG14a;
        private decimal fG14b;
        private decimal fG14v;
        private decimal fG14g;
        private decimal fG15;
        private decimal fG16;
        private decimal fG17;
        private decimal fG18;
        private decimal fG19;
        private decimal fG21;
        private decimal fG22;
        private decimal fG23;
        private decimal fCustomsValue;
        private string fMestoPribitia;

        public GoodyCost()
        {
        }

        public GoodyCost(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        /// <summary>Код ТН ВЭД товара.</summary>
        public string TNVED { get; set; }

        /// <summary>
        /// Графа 11а: цена в валюте договора; её ввод пересчитывает сумму в национальной валюте по
        /// курсу графы 11 ДТС (с округлением до копеек).
        /// </summary>
        public decimal G11a_1
        {
            get { return fG11a_1; }
            set
            {
                fG11a_1 = value;
                Changed(nameof(G11a_1));
                DTS1 dts = MainObject as DTS1;
                if (dts != null && dts.g11CurrencyRate != 0M)
                {
                    G11a_2 = Utils.Round(value * dts.g11CurrencyRate, 2);
                }
            }
        }

        /// <summary>Графа 11а: цена в национальной валюте.</summary>
        public decimal G11a_2 { get { return fG11a_2; } set { fG11a_2 = value; Changed(nameof(G11a_2)); } }

        /// <summary>Графа 11б: косвенные платежи.</summary>
        public decimal G11b { get { return fG11b; } set { fG11b = value; Changed(nameof(G11b)); } }

        [XmlIgnore]
        public decimal G12 { get { return G11a_2 + G11b; } }

        public decimal G13a { get { return fG13a; } set { fG13a = value; Changed(nameof(G13a)); } }

        public decimal G13b { get { return fG13b; } set { fG13b = value; Changed(nameof(G13b)); } }

        public decimal G14a { get { return fG14a; } set { fG14a = value; Changed(nameof(G14a)); } }

        public decimal G14b { get { return fG14b; } set { fG14b = value; Changed(nameof(G14b)); } }

        public decimal G14v { get { return fG14v; } set { fG14v = value; Changed(nameof(G14v)); } }

        public decimal G14g { get { return fG14g; } set { fG14g = value; Changed(nameof(G14g)); } }

        public decimal G15 { get { return fG15; } set { fG15 = value; Changed(nameof(G15)); } }

        public decimal G16 { get { return fG16; } set { fG16 = value; Changed(nameof(G16)); } }

        public decimal G17 { get { return fG17; } set { fG17 = value; Changed(nameof(G17)); } }

        public decimal G18 { get { return fG18; } set { fG18 = value; Changed(nameof(G18)); } }

        public decimal G19 { get { return fG19; } set { fG19 = value; Changed(nameof(G19)); } }

        [XmlIgnore]
        public decimal G20 { get { return G13a + G13b + G14a + G14b + G14v + G14g + G15 + G16 + G17 + G18 + G19; } }

        public decimal G21 { get { return fG21; } set { fG21 = value; Changed(nameof(G21)); } }

        public decimal G22 { get { return fG22; } set { fG22 = value; Changed(nameof(G22)); } }

        public decimal G23 { get { return fG23; } set { fG23 = value; Changed(nameof(G23)); } }

        [XmlIgnore]
        public decimal G24 { get { return G21 + G22 + G23; } }

        /// <summary>Графа 25а: таможенная стоимость в национальной валюте.</summary>
        [XmlIgnore]
        public decimal G25a { get { return G12 + G20 - G24; } }

        /// <summary>Графа 25б: таможенная стоимость в долларах США по курсу валют ДТ (без курса - 0).</summary>
        [XmlIgnore]
        public decimal G25b
        {
            get
            {
                decimal rate = (MainObject as DTS1)?.fdt?.CurrencyList.GetRate("USD") ?? 0M;
                return rate == 0M ? 0M : Utils.Round(G25a / rate, 2);
            }
        }

        /// <summary>
        /// Таможенная стоимость товара в ДТ (графа 45), с которой сверяется графа 25а.
        /// </summary>
        public decimal CustomsValue { get { return fCustomsValue; } set { fCustomsValue = value; Changed(nameof(CustomsValue)); } }

        /// <summary>Графа 25а не совпадает с таможенной стоимостью товара в ДТ.</summary>
        [XmlIgnore]
        public bool IsErrorCustomsValue { get { return G25a != CustomsValue; } }

        /// <summary>Графа 17: место прибытия товара.</summary>
        public string MestoPribitia { get { return fMestoPribitia; } set { fMestoPribitia = value; Changed(nameof(MestoPribitia)); } }

        /// <summary>
        /// Значение графы изменилось: с ним - итоговые графы и сверка с ДТ.
        /// </summary>
        private void Changed(string name)
        {
            DoPropertyChanged(name);
            DoPropertyChanged(nameof(G12));
            DoPropertyChanged(nameof(G20));
            DoPropertyChanged(nameof(G24));
            DoPropertyChanged(nameof(G25a));
            DoPropertyChanged(nameof(G25b));
            DoPropertyChanged(nameof(IsErrorCustomsValue));
        }
    }
}
