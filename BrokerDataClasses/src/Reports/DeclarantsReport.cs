/*
 * Builds the per-declarant report. DoSelect reads each declaration's id, goods count, customs cost
 * and the parts of its graph 54 filler name from XmlProperties. It applies the same period, status
 * and user filters as DeclarationsReport through that class's shared helpers. Build then groups
 * the rows into the table and records declarations without a filler name in SkippedDocuments,
 * which the base Select resets before each run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Sector.Core;

namespace BrokerDataClasses.Reports
{
    /// <summary>
    /// ДТ за период по лицам, заполнившим гр. 54 (ФИО из XML документа): число ДТ, товаров и таможенная стоимость.
    /// ДТ без ФИО в гр. 54 в отчёт не входят, их список - SkippedDocuments.
    /// </summary>
    public class DeclarantsReport : ReportInfo
    {
        public DeclarantsReport()
        {
            ID = ReportID.Declarants;
            Name = "ДТ по декларантам (гр. 54)";
            Description = "Количество ДТ, товаров и таможенная стоимость за период по лицам, заполнившим графу 54. ДТ без данных декларанта в графе 54 в отчет не входят.";
        }

        protected override DataTable DoSelect(DateTime from, DateTime toExclusive, IList<Guid> users)
        {
            // Each name part is taken from the first matching node of the XML column; a missing
            // node yields NULL, which Text turns into null. The period is half-open on ReportDate,
            // falling back to CreateDate, and @Selection 0 disables the status filter.
            string sql = @"select gtd.ID, gtd.CountGoody, gtd.TotalCustomsCost,
gtd.XmlProperties.value('(/g50_g54/FillerSurname)[1]', 'nvarchar(200)') as FillerSurname,
gtd.XmlProperties.value('(/g50_g54/FillerName)[1]', 'nvarchar(200)') as FillerName,
gtd.XmlProperties.value('(/g50_g54/FillerMiddleName)[1]', 'nvarchar(200)') as FillerMiddleName
from GTD gtd
where gtd.DocTypeID = 2 and gtd.IsDeleted = 0
and isnull(gtd.ReportDate, gtd.CreateDate) >= @From and isnull(gtd.ReportDate, gtd.CreateDate) < @To
and (@Selection = 0 or gtd.[Status] = @Selection)" + DeclarationsReport.UsersCondition(users);
            var rows = new List<(Guid Id, string Filler, int Goods, decimal Cost)>();
            using (var cmd = new SqlCommand(sql, MSSQLUtils.Connection))
            {
                cmd.Parameters.AddWithValue("@From", from);
                cmd.Parameters.AddWithValue("@To", toExclusive);
                cmd.Parameters.AddWithValue("@Selection", ReportDTSelection);
                DeclarationsReport.AddUsers(cmd, users);
                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        // Indexes follow the select list; a NULL goods count or cost becomes 0.
                        rows.Add((r.GetGuid(0), FillerName(Text(r, 3), Text(r, 4), Text(r, 5)),
                            r.IsDBNull(1) ? 0 : Convert.ToInt32(r.GetValue(1)), r.IsDBNull(2) ? 0m : r.GetDecimal(2)));
                    }
                }
            }
            return Build(rows);
        }

        /// <summary>
        /// Строки по ФИО (по алфавиту); ДТ без ФИО - в SkippedDocuments.
        /// </summary>
        public DataTable Build(IList<(Guid Id, string Filler, int Goods, decimal Cost)> rows)
        {
            var table = new DataTable(Name);
            table.Columns.Add("Declarant", typeof(string)).Caption = "Декларант (гр. 54)";
            table.Columns.Add("DTCount", typeof(int)).Caption = "Кол-во ДТ";
            table.Columns.Add("GoodsCount", typeof(int)).Caption = "Кол-во товаров";
            table.Columns.Add("CustomsCost", typeof(decimal)).Caption = "Таможенная стоимость";
            // Empty fillers are excluded. Names differing only in letter case share one group,
            // keyed by the first spelling met. Example: 'Иванов И' twice with 3 and 5 goods plus
            // 'ИВАНОВ И' once with 1 good gives one row with 3 DT and 9 goods.
            foreach (var g in rows.Where(r => r.Filler.Length > 0).GroupBy(r => r.Filler, StringComparer.CurrentCultureIgnoreCase).OrderBy(g => g.Key))
            {
                table.Rows.Add(g.Key, g.Count(), g.Sum(r => r.Goods), g.Sum(r => r.Cost));
            }
            // When nothing is skipped, SkippedDocuments is left untouched, so after Select it
            // stays null.
            var skipped = rows.Where(r => r.Filler.Length == 0).Select(r => r.Id).ToList();
            if (skipped.Count > 0)
            {
                SkippedDocuments = new ReportSkippedDocuments
                {
                    Message = $"В отчет не вошли ДТ без данных декларанта в графе 54: {skipped.Count}. Сохранить их список?"
                };
                SkippedDocuments.DocumentIds.AddRange(skipped);
            }
            return table;
        }

        private static string Text(SqlDataReader r, int i)
        {
            return r.IsDBNull(i) ? null : r.GetString(i);
        }

        private static string FillerName(string surname, string name, string middleName)
        {
            // Blank parts are dropped and the rest trimmed, so (" Petrov ", "Ivan", null) becomes
            // "Petrov Ivan". If every part is missing, the result is an empty string, which Build
            // treats as skipped.
            return string.Join(" ", new[] { surname, name, middleName }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }
    }
}
