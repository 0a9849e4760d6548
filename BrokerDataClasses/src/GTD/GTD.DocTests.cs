using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Новая декларация по данным (без владельца).
        /// </summary>
        public GTD(object data)
            : this(data, null)
        {
        }

        /// <summary>
        /// Готовит XML декларации для отчёта свободного склада (SaveFreeStoreFile): у каждой строки
        /// товарной части без исходной стоимости (OriginalInvoiceCost пуст или 0) она берётся из данных
        /// спецификации GTM (тег SpecificationData): атрибут InvoiceCostTS, иначе сумма InvoiceCost
        /// её продуктов; графа 9 в отчёт не идёт. Остальное (Regime, g2, g22, g37, g44, g47...) остаётся.
        /// </summary>
        private static void PrepareFreeStoreXml(XDocument xdoc)
        {
            foreach (XElement item in xdoc.Descendants("GoodsGroupDescription").Elements("List").Elements("Item"))
            {
                XElement original = item.Element("OriginalInvoiceCost");
                decimal current;
                if (original != null && decimal.TryParse(original.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out current) && current != 0)
                {
                    continue;
                }
                XElement tag = item.Elements("GtmSecretTags").Elements("Item").FirstOrDefault(t => (string)t.Element("Name") == "SpecificationData");
                if (tag == null || string.IsNullOrWhiteSpace((string)tag.Element("Value")))
                {
                    continue;
                }
                XElement data = XElement.Parse((string)tag.Element("Value"));
                decimal cost;
                XAttribute costTs = data.Attribute("InvoiceCostTS");
                if (costTs != null)
                {
                    cost = decimal.Parse(costTs.Value, NumberStyles.Number, CultureInfo.InvariantCulture);
                }
                else
                {
                    cost = data.Descendants("Product").Elements("InvoiceCost")
                        .Sum(c => decimal.Parse(c.Value, NumberStyles.Number, CultureInfo.InvariantCulture));
                }
                string value = cost.ToString(CultureInfo.InvariantCulture);
                if (original == null)
                {
                    item.Add(new XElement("OriginalInvoiceCost", value));
                }
                else
                {
                    original.Value = value;
                }
            }
            xdoc.Descendants("g9").Remove();
        }
    }
}
