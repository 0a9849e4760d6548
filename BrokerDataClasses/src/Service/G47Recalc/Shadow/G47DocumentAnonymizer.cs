using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Обезличивание XML документа задания (элементы без корня): значения участников (графы 2, 8, 9, 14, 50/54),
    /// описания и изготовители товаров, номера документов гр.44, комментарий, грузополучатель и экспедитор
    /// заменяются выдуманными; то же значение везде в документе получает ту же замену. Поля расчёта гр.47 не трогаются.
    /// </summary>
    public class G47DocumentAnonymizer
    {
        private static readonly string[] Participants = { "g2", "g8", "g9", "g14", "g50_g54" };

        private static readonly HashSet<string> ParticipantLeaves = new HashSet<string>
        {
            "OrganizationName", "City", "StreetHouse", "StringValue", "FillerSurname", "FillerName",
            "FillerMiddleName", "ContactPhonesStr", "BIN", "IIN", "RNN"
        };

        private static readonly string[] Paths =
        {
            "/Root/Goodys/Item/g31//GoodsDescription", "/Root/Goodys/Item/g31//GoodsName",
            "/Root/Goodys/Item/g31//Manufacturer", "/Root/Goodys/Item/g44//DocumentNum",
            "/Root/Comment", "/Root/consignee", "/Root/forwarder"
        };

        /// <summary>Исходное значение -> замена.</summary>
        public Dictionary<string, string> ReplacedValues { get; } = new Dictionary<string, string>();

        public string AnonymizeFragment(string fragment)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml("<Root>" + fragment.TrimStart('\uFEFF') + "</Root>");
            var texts = new List<XmlNode>();
            foreach (string participant in Participants)
                foreach (XmlNode block in doc.SelectNodes("/Root/" + participant))
                    foreach (XmlNode leaf in block.SelectNodes(".//*").Cast<XmlNode>().Where(n => ParticipantLeaves.Contains(n.LocalName)))
                        texts.AddRange(Texts(leaf));
            foreach (string path in Paths)
                foreach (XmlNode node in doc.SelectNodes(path))
                    texts.AddRange(Texts(node));
            foreach (XmlNode text in texts)
                text.Value = Replace(text.Value.Trim());
            // Значение, найденное у участника, заменяется и там, где оно повторяется в других графах, если оно
            // не число и не короткое (такие совпадения случайны и могут быть полями расчёта).
            foreach (XmlNode text in doc.SelectNodes("//text()"))
                if (IsDistinctive(text.Value.Trim()) && ReplacedValues.TryGetValue(text.Value.Trim(), out string replacement))
                    text.Value = replacement;
            return doc.DocumentElement.InnerXml;
        }

        private static IEnumerable<XmlNode> Texts(XmlNode node)
        {
            return node.SelectNodes(".//text()").Cast<XmlNode>().Where(t => t.Value.Trim().Length > 0);
        }

        /// <summary>
        /// Цифры заменяются цифрами той же длины (номера, БИН, телефоны), остальное - "Обезличено N".
        /// </summary>
        private string Replace(string value)
        {
            if (ReplacedValues.TryGetValue(value, out string known))
                return known;
            int number = ReplacedValues.Count + 1;
            string replacement;
            if (value.All(char.IsDigit))
            {
                replacement = number.ToString(CultureInfo.InvariantCulture).PadLeft(value.Length, '0');
                if (replacement == value || replacement.Length > value.Length)
                    replacement = new string(value.Select(c => c == '9' ? '0' : (char)(c + 1)).ToArray());
            }
            else
            {
                replacement = "Обезличено " + number.ToString(CultureInfo.InvariantCulture);
            }
            ReplacedValues[value] = replacement;
            return replacement;
        }

        /// <summary>
        /// Длинное значение не числом или номер из 9 и более цифр (БИН, ИИН, РНН).
        /// </summary>
        private static bool IsDistinctive(string value)
        {
            if (value.All(char.IsDigit))
                return value.Length >= 9;
            return value.Length > 3 && !decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number);
        }
    }
}
