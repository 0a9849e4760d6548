using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml;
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
        private bool fIsG25FromXmlData;
        private bool fIsG25aFromGTD;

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
        /// Графа 11а: цена в валюте договора; её ввод в загруженную строку пересчитывает сумму в национальной
        /// валюте по курсу валюты договора ДТС (без него - по курсу графы 11) с округлением таблицы расходов.
        /// </summary>
        public decimal G11a_1
        {
            get { return fG11a_1; }
            set
            {
                fG11a_1 = value;
                Changed(nameof(G11a_1));
                DTS1 dts = MainObject as DTS1;
                decimal rate = dts == null ? 0M : dts.CurrencyContractRate != 0M ? dts.CurrencyContractRate : dts.g11CurrencyRate;
                if (IsLoaded && rate != 0M)
                {
                    G11a_2 = RoundUtils.Round2(value * rate, 2, dts.DateCalculate);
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

        /// <summary>
        /// Графа 25а: таможенная стоимость в национальной валюте: 12 + 20 - 24; у строки, взявшей её из ДТ
        /// (IsG25aFromGTD), - графа 45 товара ДТ, правка граф строки её не меняет.
        /// </summary>
        [XmlIgnore]
        public decimal G25a { get { return IsG25aFromGTD ? CustomsValue : G12 + G20 - G24; } }

        /// <summary>
        /// Графа 25б: таможенная стоимость в долларах США (без курса - 0): у строки по данным XML
        /// (IsG25FromXmlData) - по курсу доллара ДТС с математическим округлением, иначе - по курсу валют ДТ.
        /// </summary>
        [XmlIgnore]
        public decimal G25b
        {
            get
            {
                if (IsG25FromXmlData)
                {
                    decimal usdRate = (MainObject as DTS1)?.USDRate ?? 0M;
                    return usdRate == 0M ? 0M : Math.Round(G25a / usdRate, 2, MidpointRounding.AwayFromZero);
                }
                decimal rate = (MainObject as DTS1)?.fdt?.CurrencyList.GetRate("USD") ?? 0M;
                return rate == 0M ? 0M : Utils.Round(G25a / rate, 2);
            }
        }

        /// <summary>
        /// Графы 25а и 25б строки считаются по её графам, как в XML ДТС (строка создана при настройке
        /// RoundProperty.DtsCustomsValueFromXmlData); сохраняется со строкой, так что строки, сохранённые
        /// без настройки, при открытии не пересчитываются.
        /// </summary>
        public bool IsG25FromXmlData { get { return fIsG25FromXmlData; } set { fIsG25FromXmlData = value; Changed(nameof(IsG25FromXmlData)); } }

        /// <summary>
        /// Графа 25а строки - графа 45 товара ДТ (режим итогового округления графы 45 без настройки XML).
        /// </summary>
        public bool IsG25aFromGTD { get { return fIsG25aFromGTD; } set { fIsG25aFromGTD = value; Changed(nameof(IsG25aFromGTD)); } }

        /// <summary>Метод определения таможенной стоимости товара.</summary>
        public string MethodNumberCode { get; set; }

        /// <summary>Номер листа товара в электронной копии.</summary>
        public int ElSheetNumber { get; set; }

        /// <summary>Место доставки товара (графа 17) в электронной копии.</summary>
        public string ElBorderPlace { get; set; }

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
        /// Пишет строку элементами XML (элемент - сохраняемое свойство, значения в инвариантной культуре);
        /// со skipEmpty нулевые и пустые значения не пишутся.
        /// </summary>
        public void DoSerialize(StringBuilder text, bool skipEmpty)
        {
            foreach (PropertyInfo property in StoredProperties())
            {
                object value = property.GetValue(this, null);
                string s = Convert.ToString(value, CultureInfo.InvariantCulture);
                if (value is bool)
                    s = s.ToLowerInvariant();
                if (skipEmpty && (string.IsNullOrEmpty(s) || (value is decimal && (decimal)value == 0M) || (value is int && (int)value == 0) || (value is bool && !(bool)value)))
                    continue;
                text.Append('<').Append(property.Name).Append('>').Append(System.Security.SecurityElement.Escape(s)).Append("</").Append(property.Name).Append('>');
            }
        }

        /// <summary>
        /// Заполняет строку из элементов, записанных DoSerialize; графы не пересчитываются (строка
        /// сохраняет свои суммы и способ расчёта граф 25).
        /// </summary>
        public void Desialize(XmlNodeList nodes)
        {
            bool loaded = IsLoaded;
            IsLoaded = false;
            try
            {
                foreach (XmlElement node in nodes)
                {
                    PropertyInfo property = GetType().GetProperty(node.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (property == null || !property.CanWrite || property.IsDefined(typeof(XmlIgnoreAttribute), true))
                        continue;
                    Type type = property.PropertyType;
                    object value = type == typeof(string) ? node.InnerText : Convert.ChangeType(node.InnerText, type, CultureInfo.InvariantCulture);
                    property.SetValue(this, value, null);
                }
            }
            finally
            {
                IsLoaded = loaded;
            }
        }

        private System.Collections.Generic.IEnumerable<PropertyInfo> StoredProperties()
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 && !property.IsDefined(typeof(XmlIgnoreAttribute), true)
                    && (property.PropertyType.IsPrimitive || property.PropertyType == typeof(decimal) || property.PropertyType == typeof(string)))
                    yield return property;
            }
        }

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
