using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using Core;

namespace BrokerDataClasses.Reports
{
    public partial class ReportInfo
    {
        private DataTable fResult;

        public ReportID ID { get; set; }

        /// <summary>
        /// Результат отчёта выгружается в файл для 1С (SaveTo1C).
        /// </summary>
        public bool Show1CButton { get; set; }

        /// <summary>
        /// Имя файла для 1С, предлагаемое при выгрузке.
        /// </summary>
        public string File1CName
        {
            get { return (Name ?? ID.ToString()) + ".rp1c"; }
        }

        /// <summary>
        /// Ход выборки; null - без индикации.
        /// </summary>
        public IProgress Progress { get; set; }

        /// <summary>
        /// Отбор деклараций по состоянию в базе: 0 - все, иначе значение DocStatusEnum.
        /// </summary>
        public int ReportDTSelection { get; set; }

        /// <summary>
        /// Декларации, пропущенные последней выборкой; null - пропущенных нет.
        /// </summary>
        public ReportSkippedDocuments SkippedDocuments { get; protected set; }

        /// <summary>
        /// Выборка за период с from по to включительно (даты без времени) по пользователям users ('id1','id2'; пусто - все).
        /// </summary>
        public DataTable Select(DateTime from, DateTime to, string users)
        {
            SkippedDocuments = null;
            fResult = null;
            Progress?.BeginProgressBar(Name);
            try
            {
                fResult = DoSelect(from.Date, to.Date.AddDays(1), ParseUsers(users));
            }
            finally
            {
                Progress?.EndProgressBar();
            }
            return fResult;
        }

        /// <summary>
        /// Строки отчёта за полуинтервал [from, toExclusive); users пуст - все пользователи.
        /// </summary>
        protected virtual DataTable DoSelect(DateTime from, DateTime toExclusive, IList<Guid> users)
        {
            return null;
        }

        /// <summary>
        /// Пишет таблицу в книгу Excel (заголовки - подписи колонок); возвращает путь записанного файла.
        /// </summary>
        public string SaveToFile(string fileName, DataTable table)
        {
            using (var wb = new XLWorkbook())
            {
                string sheet = new string((Name ?? "Отчет").Where(c => "[]:*?/\\".IndexOf(c) < 0).Take(31).ToArray());
                var ws = wb.Worksheets.Add(sheet.Length == 0 ? "Отчет" : sheet);
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    ws.Cell(1, c + 1).SetValue(table.Columns[c].Caption);
                    ws.Cell(1, c + 1).Style.Font.Bold = true;
                }
                for (int r = 0; r < table.Rows.Count; r++)
                {
                    for (int c = 0; c < table.Columns.Count; c++)
                    {
                        object v = table.Rows[r][c];
                        ws.Cell(r + 2, c + 1).Value = v is DBNull || v == null ? Blank.Value : XLCellValue.FromObject(v);
                    }
                }
                ws.Columns().AdjustToContents();
                wb.SaveAs(fileName);
            }
            return fileName;
        }

        /// <summary>
        /// Весь результат последней выборки в файл обмена с 1С: строка имён колонок и строки значений через табуляцию, UTF-8.
        /// </summary>
        public void SaveTo1C(string fileName)
        {
            if (fResult == null)
                throw new InvalidOperationException("Нет данных отчета: сначала сделайте выборку.");
            using (var writer = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                writer.WriteLine(string.Join("\t", fResult.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow row in fResult.Rows)
                {
                    writer.WriteLine(string.Join("\t", row.ItemArray.Select(Format1C)));
                }
            }
        }

        private static string Format1C(object value)
        {
            if (value is DateTime date)
                return date.ToString("dd.MM.yyyy");
            if (value is IFormattable number)
                return number.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
            return Convert.ToString(value)?.Replace('\t', ' ').Replace("\r", " ").Replace("\n", " ");
        }

        /// <summary>
        /// ID из строки вида 'id1','id2' (кавычки и пробелы не важны); нераспознанные части пропускаются.
        /// </summary>
        public static List<Guid> ParseUsers(string users)
        {
            var ids = new List<Guid>();
            foreach (string part in (users ?? string.Empty).Split(','))
            {
                if (Guid.TryParse(part.Trim().Trim('\''), out Guid id))
                    ids.Add(id);
            }
            return ids;
        }
    }
}
