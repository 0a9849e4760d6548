using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using RepoLibrary;

namespace BrokerDataClasses
{
    /// <summary>
    /// Печать документов по шаблонам программы (AppData.Report), как печатают ТД и акт: лист шаблона
    /// добавляется в PrintDocument, его переменные заполняются значениями граф. Переменная называется
    /// как графа в полях ввода страниц (ComponentName: "g2", "g8", "g14", "g31", "g44"...); текст графы —
    /// её StringValue (строки, числа и коды — как есть). Пустые значения не пишутся: текст шаблона
    /// остаётся. Номера и переменные настоящих шаблонов в первом коммите не заданы, кроме этих имён.
    /// </summary>
    internal static class DocumentPrint
    {
        /// <summary>Лист ДТ (основной): шаблон 1, поля граф заголовка и первого товара.</summary>
        public const int DeclarationTemplateID = 1;

        /// <summary>Добавочный лист ДТ: шаблон 2, поля граф товара (g31, g39, g40, g44...).</summary>
        public const int GoodsTemplateID = 2;

        /// <summary>Лист ПГЦ: шаблон 34 (товар: t1g4 — графа 31, t1g13 — графа 44).</summary>
        public const int PGCTemplateID = 34;

        /// <summary>
        /// Печатный текст значения: строка — сама, число — без лишних нулей, дата — dd.MM.yyyy,
        /// объект графы — его StringValue, а если он пуст — Code (страны, условия поставки).
        /// </summary>
        public static string Text(object value)
        {
            switch (value)
            {
                case null:
                    return "";
                case string s:
                    return s;
                case decimal d:
                    return d == 0 ? "" : d.ToString("0.##", CultureInfo.InvariantCulture);
                case int i:
                    return i == 0 ? "" : i.ToString(CultureInfo.InvariantCulture);
                case DateTime dt:
                    return dt == DateTime.MinValue ? "" : dt.ToString("dd.MM.yyyy");
            }
            foreach (string name in new[] { "StringValue", "Code" })
            {
                PropertyInfo property = value.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public, null, typeof(string), Type.EmptyTypes, null);
                string text = (string)property?.GetValue(value, null);
                if (!string.IsNullOrEmpty(text))
                    return text;
            }
            return "";
        }

        /// <summary>
        /// Добавляет лист шаблона и пишет в него значения; возвращает номер листа в документе.
        /// </summary>
        public static int AddSheet(PrintDocument document, int templateID, IEnumerable<KeyValuePair<string, object>> values)
        {
            return Fill(document, document.AddTemplatePages(templateID), values);
        }

        /// <summary>
        /// Добавляет листы шаблонов программы, в имени которых есть name (как печатные формы акта).
        /// </summary>
        public static void AddNamedSheets(PrintDocument document, string name, IEnumerable<KeyValuePair<string, object>> values)
        {
            List<KeyValuePair<string, object>> list = values.ToList();
            foreach (PrintTemplate template in AppData.Report.Templates.Where(t => t.Name != null && t.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) != -1).ToList())
                Fill(document, document.AddTemplatePages(template), list);
        }

        private static int Fill(PrintDocument document, int index, IEnumerable<KeyValuePair<string, object>> values)
        {
            foreach (KeyValuePair<string, object> value in values)
            {
                string text = Text(value.Value);
                if (text.Length > 0)
                    document.SetText(index, value.Key, text);
            }
            return index;
        }

        /// <summary>
        /// Графы заголовка декларации (лист 1).
        /// </summary>
        public static IEnumerable<KeyValuePair<string, object>> Header(GTD gtd)
        {
            yield return Value("numID", gtd.NumID);
            yield return Value("GA", gtd.gA.StringValue);
            yield return Value("G1R1", gtd.Regime.DirectionName);
            yield return Value("G1R2", gtd.Regime.RegimeCode);
            yield return Value("g2", gtd.g2);
            yield return Value("g8", gtd.g8);
            yield return Value("g9", gtd.g9);
            yield return Value("g14", gtd.g14);
            yield return Value("g15", gtd.g15);
            yield return Value("g17", gtd.g17);
            yield return Value("g18", gtd.g18);
            yield return Value("g20", gtd.g20);
            yield return Value("g21", gtd.g21);
            yield return Value("g22", gtd.g22);
            yield return Value("g12", gtd.g12);
            yield return Value("g29", gtd.g29);
            yield return Value("g30", gtd.g30_2);
            yield return Value("gB", gtd.gB);
            yield return Value("g54", gtd.g50_g54);
        }

        /// <summary>
        /// Графы товара (первый товар — на листе 1, остальные — на добавочных листах).
        /// </summary>
        public static IEnumerable<KeyValuePair<string, object>> Goods(GTDGoody goody)
        {
            yield return Value("g32", goody.GoodyNum);
            yield return Value("g31", goody.g31);
            yield return Value("g33", goody.g33);
            yield return Value("g34", goody.g34);
            yield return Value("g35", goody.g35);
            yield return Value("g37", goody.g37);
            yield return Value("g38", goody.g38);
            yield return Value("g39", goody.g39);
            yield return Value("g40", goody.g40);
            yield return Value("g41", (Text(goody.g41.CountValue) + " " + goody.g41.Name.Code).Trim());
            yield return Value("g42", goody.g42.Count);
            yield return Value("g44", goody.g44);
            yield return Value("g45", goody.g45);
            yield return Value("g46", goody.g46);
            yield return Value("g47", goody.g47);
        }

        /// <summary>
        /// Декларация по шаблонам ДТ: лист 1 с заголовком и первым товаром, добавочный лист на каждый
        /// следующий товар. progress получает процент готовых листов.
        /// </summary>
        public static PrintDocument Declaration(GTD gtd, string documentName, IList<GTDGoody> goods, IProgress<double> progress)
        {
            PrintDocument document = new PrintDocument(AppData.Report, documentName);
            IEnumerable<KeyValuePair<string, object>> first = goods.Count > 0 ? Goods(goods[0]) : Enumerable.Empty<KeyValuePair<string, object>>();
            AddSheet(document, DeclarationTemplateID, Header(gtd).Concat(first));
            progress?.Report(100.0 / Math.Max(goods.Count, 1));
            for (int i = 1; i < goods.Count; i++)
            {
                AddSheet(document, GoodsTemplateID, new[] { Value("GA", gtd.gA.StringValue) }.Concat(Goods(goods[i])));
                progress?.Report(100.0 * (i + 1) / goods.Count);
            }
            return document;
        }

        public static KeyValuePair<string, object> Value(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }
    }
}
