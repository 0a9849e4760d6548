/*
 * Keeps grid column layouts as XML. SaveLayout writes one Column element per column, holding its
 * name, field name, width, visibility, visible index and sort order, and hands the text to
 * GridLayoutManager under the key. RestoreLayout parses such text and applies each element to the
 * matching column, leaving unmatched columns untouched.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Xpf.Grid;

namespace Broker
{
    /// <summary>
    /// Сохраняет и восстанавливает раскладку таблицы (имя колонки, ширина, видимость, порядок, сортировка) в XML
    /// через GridLayoutManager.
    /// </summary>
    public static class GridHelper
    {
        public static void SaveLayout(string key, GridControl grid)
        {
            // Width is written with the invariant culture, so a value such as "120.5" parses back
            // the same way under any locale.
            XElement root = new XElement("Layout",
                grid.Columns.Select(c => new XElement("Column",
                    new XAttribute("Name", c.Name ?? ""),
                    new XAttribute("FieldName", c.FieldName ?? ""),
                    new XAttribute("Width", c.Width.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("Visible", c.Visible),
                    new XAttribute("VisibleIndex", c.VisibleIndex),
                    new XAttribute("SortOrder", c.SortOrder))));
            GridLayoutManager.SetData(key, root.ToString());
        }

        /// <summary>
        /// Колонки ищутся по имени; колонки, которых нет в раскладке, не меняются.
        /// </summary>
        public static void RestoreLayout(string xml, GridControl grid)
        {
            // XElement.Parse throws on text that is not well-formed XML.
            XElement root = XElement.Parse(xml);
            foreach (XElement item in root.Elements("Column"))
            {
                string name = (string)item.Attribute("Name");
                // The stored Name is tried first when it is non-empty; otherwise FieldName is
                // used. For example, Name="" with FieldName="Price" picks the column bound to
                // Price, and so does a stored name that no column has.
                GridColumn column = grid.Columns.FirstOrDefault(c => !string.IsNullOrEmpty(name) && c.Name == name)
                    ?? grid.Columns.FirstOrDefault(c => c.FieldName == (string)item.Attribute("FieldName"));
                if (column == null)
                    continue;
                // A missing or unparsable width leaves the column's current width in place.
                if (double.TryParse((string)item.Attribute("Width"), NumberStyles.Float, CultureInfo.InvariantCulture, out double width))
                    column.Width = width;
                // An absent attribute keeps the current value through ??, but present text that is
                // not a valid bool or int makes the explicit conversion throw.
                column.Visible = (bool?)item.Attribute("Visible") ?? column.Visible;
                column.VisibleIndex = (int?)item.Attribute("VisibleIndex") ?? column.VisibleIndex;
                // The sort order was saved as the enum's name, for example "Ascending", which
                // Enum.TryParse reads back; anything unparsable leaves the sort unchanged.
                if (Enum.TryParse((string)item.Attribute("SortOrder"), out ColumnSortOrder sortOrder))
                    column.SortOrder = sortOrder;
            }
        }
    }
}
