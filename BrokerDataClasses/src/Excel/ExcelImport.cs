using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ClosedXML.Excel;
using Core;
using Sector.Core;

namespace BrokerDataClasses.Excel
{
    /// <summary>
    /// Импорт записей списка из первого листа книги Excel (.xlsx): столбцы A..Z привязываются к
    /// свойствам записи (FieldData), значения ячеек приводятся к типам свойств. Строки нумеруются с 1,
    /// как в Excel.
    /// </summary>
    public class ExcelImport
    {
        private const int PreviewRowCount = 15;

        private static readonly CultureInfo RuCulture = CultureInfo.GetCultureInfo("ru-RU");

        /// <summary>
        /// Types a cell can be converted to; properties of other types are not offered.
        /// </summary>
        private static readonly Type[] ImportTypes =
        {
            typeof(string), typeof(int), typeof(long), typeof(double), typeof(decimal), typeof(DateTime), typeof(DateTimeOffset), typeof(bool),
            typeof(int?), typeof(long?), typeof(double?), typeof(decimal?), typeof(DateTime?), typeof(DateTimeOffset?), typeof(bool?)
        };

        private XLWorkbook fBook;
        private IXLWorksheet fSheet;

        /// <summary>
        /// The file is opened for reading only, so a book still open in Excel can be read.
        /// </summary>
        public void Open(string fileName)
        {
            Close();
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fBook = new XLWorkbook(stream);
            }
            fSheet = fBook.Worksheet(1);
        }

        /// <summary>
        /// Releases the book; does nothing when none is open.
        /// </summary>
        public void Close()
        {
            fBook?.Dispose();
            fBook = null;
            fSheet = null;
        }

        /// <summary>
        /// Sheet rows 1..15 (fewer when the sheet ends earlier), cells as Excel shows them.
        /// </summary>
        public List<ExcelRec> GetFirst15()
        {
            var result = new List<ExcelRec>();
            PropertyInfo[] columns = typeof(ExcelRec).GetProperties();
            int lastRow = Math.Min(PreviewRowCount, LastRow());
            for (int row = 1; row <= lastRow; row++)
            {
                var rec = new ExcelRec();
                foreach (PropertyInfo column in columns)
                {
                    column.SetValue(rec, fSheet.Cell(row, column.Name).GetFormattedString());
                }
                result.Add(rec);
            }
            return result;
        }

        /// <summary>
        /// The writable public properties of type whose type a cell converts to, SaveObject's own
        /// flags left out. Name is the DisplayName or Description of the property, else its name.
        /// </summary>
        public static List<ClassPropery> GetPropertyToLoad(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && p.DeclaringType != typeof(SaveObject) && ImportTypes.Contains(p.PropertyType))
                .Select(p => new ClassPropery { Property = p.Name, Name = DisplayName(p) })
                .ToList();
        }

        /// <summary>
        /// Adds one record to data per sheet row startRow..endRow (startRow below 1 reads from 1, endRow
        /// below startRow reads to the last used row). Rows whose bound cells are all empty are
        /// skipped; an empty cell leaves the property as the new record has it. A record is created
        /// with the constructor taking mainObject, or without arguments. A cell that can't be
        /// converted adds a line to error and its row is not added. isTruncate is left as it comes:
        /// no record property declares a length limit to cut a value to.
        /// </summary>
        public void LoadData(List<FieldData> fields, System.ComponentModel.IBindingList data, int startRow, int endRow, SaveObject mainObject,
            ref string error, ref bool isTruncate, bool clear)
        {
            Type itemType = data.GetType().GetProperty("Item").PropertyType;
            var bound = fields.Where(f => !string.IsNullOrWhiteSpace(f.FieldName))
                .Select(f => new { Column = f.ExcelCol, Property = itemType.GetProperty(f.FieldName) })
                .ToList();
            if (startRow < 1)
            {
                startRow = 1;
            }
            if (endRow < startRow)
            {
                endRow = LastRow();
            }
            if (clear)
            {
                data.Clear();
            }

            var errors = new StringBuilder(error);
            for (int row = startRow; row <= endRow; row++)
            {
                var cells = bound.Select(b => fSheet.Cell(row, b.Column)).ToList();
                if (cells.All(c => string.IsNullOrWhiteSpace(c.GetFormattedString())))
                {
                    continue;
                }

                var item = CreateItem(itemType, mainObject);
                bool rowLoaded = true;
                item.BeginLoad();
                try
                {
                    for (int i = 0; i < bound.Count; i++)
                    {
                        string text = cells[i].GetFormattedString();
                        if (string.IsNullOrWhiteSpace(text))
                        {
                            continue;
                        }
                        if (TryConvert(cells[i], text, bound[i].Property.PropertyType, out object value))
                        {
                            bound[i].Property.SetValue(item, value);
                        }
                        else
                        {
                            errors.AppendLine(string.Format("Строка {0}, столбец {1}: значение \"{2}\" не подходит для поля \"{3}\", строка не загружена.",
                                row, bound[i].Column, text, DisplayName(bound[i].Property)));
                            rowLoaded = false;
                        }
                    }
                }
                finally
                {
                    item.EndLoad();
                }
                if (rowLoaded)
                {
                    data.Add(item);
                }
            }
            error = errors.ToString();
        }

        private int LastRow()
        {
            return fSheet.LastRowUsed()?.RowNumber() ?? 0;
        }

        private static string DisplayName(PropertyInfo property)
        {
            return property.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? property.GetCustomAttribute<DescriptionAttribute>()?.Description ?? property.Name;
        }

        private static SaveObject CreateItem(Type itemType, SaveObject mainObject)
        {
            ConstructorInfo ctor = mainObject == null ? null : itemType.GetConstructors()
                .FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(mainObject));
            return ctor != null ? (SaveObject)ctor.Invoke(new object[] { mainObject }) : (SaveObject)Activator.CreateInstance(itemType);
        }

        /// <summary>
        /// A string takes the text Excel shows. A number, date or boolean cell converts by value
        /// (a number to a date as an Excel date serial); a text cell is parsed: numbers with either
        /// decimal separator (NumberParser), dates in ru-RU (day first), booleans as true/false or a
        /// number (non-zero is true).
        /// </summary>
        private static bool TryConvert(IXLCell cell, string text, Type type, out object value)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            XLCellValue cellValue = cell.Value;
            value = null;
            try
            {
                if (target == typeof(string))
                {
                    value = text;
                    return true;
                }
                switch (cellValue.Type)
                {
                    case XLDataType.Number:
                        if (target == typeof(DateTime) || target == typeof(DateTimeOffset))
                        {
                            return TryConvertDate(DateTime.FromOADate(cellValue.GetNumber()), target, out value);
                        }
                        value = Convert.ChangeType(cellValue.GetNumber(), target, RuCulture);
                        return true;
                    case XLDataType.DateTime:
                        return TryConvertDate(cellValue.GetDateTime(), target, out value);
                    case XLDataType.Boolean:
                        value = Convert.ChangeType(cellValue.GetBoolean(), target, RuCulture);
                        return true;
                    case XLDataType.Text:
                        return TryParse(cellValue.GetText().Trim(), target, out value);
                    default:
                        return false;
                }
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        private static bool TryConvertDate(DateTime date, Type target, out object value)
        {
            value = null;
            if (target == typeof(DateTime))
            {
                value = date;
            }
            else if (target == typeof(DateTimeOffset))
            {
                value = new DateTimeOffset(date);
            }
            return value != null;
        }

        private static bool TryParse(string text, Type target, out object value)
        {
            value = null;
            bool parsed = false;
            if (target == typeof(decimal))
            {
                parsed = NumberParser.TryParseDecimal(text, out decimal d);
                value = d;
            }
            else if (target == typeof(double))
            {
                parsed = NumberParser.TryParseDouble(text, out double d);
                value = d;
            }
            else if (target == typeof(int))
            {
                parsed = int.TryParse(text, NumberStyles.Integer | NumberStyles.AllowThousands, RuCulture, out int n);
                value = n;
            }
            else if (target == typeof(long))
            {
                parsed = long.TryParse(text, NumberStyles.Integer | NumberStyles.AllowThousands, RuCulture, out long n);
                value = n;
            }
            else if (target == typeof(DateTime))
            {
                parsed = DateTime.TryParse(text, RuCulture, DateTimeStyles.None, out DateTime dt);
                value = dt;
            }
            else if (target == typeof(DateTimeOffset))
            {
                parsed = DateTimeOffset.TryParse(text, RuCulture, DateTimeStyles.None, out DateTimeOffset dt);
                value = dt;
            }
            else if (target == typeof(bool))
            {
                if (bool.TryParse(text, out bool b))
                {
                    parsed = true;
                    value = b;
                }
                else if (NumberParser.TryParseDecimal(text, out decimal d))
                {
                    parsed = true;
                    value = d != 0;
                }
            }
            return parsed;
        }
    }
}
