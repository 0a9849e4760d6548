using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ClosedXML.Excel;

namespace Broker
{
    /// <summary>
    /// Excel forms written from the program's templates (Templates\*.xlsx): each value goes into the template's cell of
    /// the same defined name; names the template doesn't define are skipped, the rest of the template stays as it is.
    /// </summary>
    internal static class ExcelTemplateFill
    {
        public static void Fill(string template, string fileName, IEnumerable<KeyValuePair<string, object>> values)
        {
            using (XLWorkbook workbook = new XLWorkbook(template))
            {
                Dictionary<string, IXLDefinedName> names = workbook.DefinedNames.ToDictionary(n => n.Name, StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, object> value in values)
                {
                    IXLDefinedName name;
                    if (names.TryGetValue(value.Key, out name) && name.Ranges.Any())
                        name.Ranges.First().FirstCell().Value = Text(value.Value);
                }
                workbook.SaveAs(fileName);
            }
        }

        public static KeyValuePair<string, object> Value(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }

        /// <summary>
        /// The printed text: strings as they are, numbers without trailing zeros, dates dd.MM.yyyy, a box its StringValue, or its Code when that is empty.
        /// </summary>
        private static string Text(object value)
        {
            switch (value)
            {
                case null:
                    return "";
                case string s:
                    return s;
                case decimal d:
                    return d.ToString("0.##", CultureInfo.InvariantCulture);
                case int i:
                    return i.ToString(CultureInfo.InvariantCulture);
                case DateTime date:
                    return date == DateTime.MinValue ? "" : date.ToString("dd.MM.yyyy");
            }
            PropertyInfo property = value.GetType().GetProperty("StringValue", typeof(string));
            if (property == null)
                return value.ToString();
            string text = (string)property.GetValue(value, null);
            if (string.IsNullOrEmpty(text))
                text = (string)value.GetType().GetProperty("Code", typeof(string))?.GetValue(value, null);
            return text ?? "";
        }
    }
}
