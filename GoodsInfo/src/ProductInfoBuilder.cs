// The rate and measure queries are the plainest stand-in: the first commit holds no rules for
// choosing rates, so the report lists the catalogue rows whose group code is a prefix of the
// entered code (dbo.Rates; dbo.MNRDocsTnvedCode with its act and document, joined as in 030's
// MNRService), valid on the date unless the history is asked for. Fees are not told apart from
// duties: ShowRates or ShowSbor shows the one rates table.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using GoodsInfo.Domain;
using GoodsInfo.ProductInfo;

namespace GoodsInfo
{
    /// <summary>
    /// Справка по товару (ставки, меры нетарифного регулирования) в виде HTML.
    /// </summary>
    public static class ProductInfoBuilder
    {
        private const string RatesSql =
            @"select r.[GroupeCode] as [Код], r.[PaymentCode] as [Вид платежа], r.[Description] as [Наименование],
                     r.[TaxAdvalor] as [Адвалорная ставка, %], r.[TaxSpecific] as [Специфическая ставка],
                     r.[BeginDate] as [Начало действия], r.[EndDate] as [Окончание действия], r.[Comment] as [Примечание]
              from [dbo].[Rates] r
              where @tnved like r.[GroupeCode] + '%'
                and (@history = 1 or ((r.[BeginDate] is null or r.[BeginDate] <= @date) and (r.[EndDate] is null or r.[EndDate] >= @date)))
              order by len(r.[GroupeCode]) desc, r.[BeginDate]";

        /// <summary>
        /// Measures are filtered by direction as well as by code prefix. The regime test passes
        /// when no regime was entered, the row has no regime flag or a flag other than 1, or its
        /// Regimes text contains the regime, e.g. regime 40 in "10,40". Without history, both the
        /// code row and its act must be in force on the date.
        /// </summary>
        private const string MerasSql =
            @"select c.[GroupCode] as [Код], d.[DocName] as [Документ], a.[Name] as [Нормативный акт], a.[Nomer] as [Номер акта],
                     a.[StartDate] as [Дата акта], c.[StartDate] as [Начало действия], c.[EndDate] as [Окончание действия], c.[Comment] as [Примечание]
              from [dbo].[MNRDocsTnvedCode] c
              inner join [dbo].[MNRNormAct] a on c.[DocId] = a.[ID] and c.[Dir] = a.[Dir]
              inner join [dbo].[MNRDocument] d on c.[DocumentId] = d.[id]
              where @tnved like c.[GroupCode] + '%'
                and c.[Dir] = @dir
                and (@regime = '' or c.[Regime] is null or c.[Regime] <> 1 or c.[Regimes] like '%' + @regime + '%')
                and (@history = 1 or ((c.[StartDate] is null or c.[StartDate] <= @date) and (c.[EndDate] is null or c.[EndDate] >= @date)
                                      and (a.[EndDate] is null or a.[EndDate] >= @date)))
              order by a.[StartDate], a.[ID] desc";

        /// <summary>
        /// Opens one connection, runs the chosen queries in turn, closes it, and only then builds
        /// the page; rates come before measures. With neither option set, the page holds just the
        /// header and the signature line. Query failures propagate to the caller.
        /// </summary>
        public static string GetHTML(string connectionString, InputData data, ProductInfoViewOptions options)
        {
            var sections = new List<KeyValuePair<string, DataTable>>();
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                if (options.ShowRates || options.ShowSbor)
                {
                    sections.Add(new KeyValuePair<string, DataTable>("Ставки", Load(connection, RatesSql, data)));
                }
                if (options.ShowMeras)
                {
                    sections.Add(new KeyValuePair<string, DataTable>("Меры нетарифного регулирования", Load(connection, MerasSql, data)));
                }
            }
            return BuildHtml(data, options, sections);
        }

        private static DataTable Load(SqlConnection connection, string sql, InputData data)
        {
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@tnved", (data.Tnved ?? "").Trim());
                // A missing date means today, so the date filter always has a value.
                command.Parameters.AddWithValue("@date", data.Date ?? DateTime.Today);
                command.Parameters.AddWithValue("@history", data.IsShowHistory);
                // Dir 0 is import, 1 export, as 030's MNRService maps it.
                command.Parameters.AddWithValue("@dir", data.Direction == GtdDirectionEnum.Import ? 0 : 1);
                command.Parameters.AddWithValue("@regime", data.Regime ?? "");
                var table = new DataTable();
                using (var adapter = new SqlDataAdapter(command))
                {
                    // The table's column names are the Russian aliases from the query, which
                    // BuildHtml prints as headers.
                    adapter.Fill(table);
                }
                return table;
            }
        }

        /// <summary>
        /// Заголовок с входными данными, по таблице на каждый раздел и подпись с версиями.
        /// </summary>
        internal static string BuildHtml(InputData data, ProductInfoViewOptions options, IEnumerable<KeyValuePair<string, DataTable>> sections)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"/>");
            // The title is encoded for both the window title and the heading; a null title gives
            // empty ones.
            html.Append("<title>").Append(Encode(options.Title)).Append("</title>");
            html.Append("<style>body{font-family:Arial,sans-serif;font-size:10pt}table{border-collapse:collapse}td,th{border:1px solid #999;padding:2px 6px;vertical-align:top}</style>");
            html.Append("</head><body>");
            html.Append("<h2>").Append(Encode(options.Title)).Append("</h2><table>");
            Row(html, "Код ТН ВЭД", data.Tnved);
            Row(html, "Наименование", data.TnvedName);
            Row(html, "Направление", data.Direction == GtdDirectionEnum.Import ? "Ввоз" : "Вывоз");
            Row(html, "Дата", data.Date.HasValue ? data.Date.Value.ToString("dd.MM.yyyy") : "");
            // The regime row appears only when a regime was entered; the country row appears only
            // on request and shows CodeLat2.
            if (!string.IsNullOrEmpty(data.Regime))
            {
                Row(html, "Режим", data.Regime);
            }
            if (options.ShowCountryOnInputData)
            {
                Row(html, "Страна", data.CodeLat2);
            }
            html.Append("</table>");

            foreach (var section in sections)
            {
                html.Append("<h3>").Append(Encode(section.Key)).Append("</h3>");
                var table = section.Value;
                // An empty or null result still gets its heading, followed by a "no data" line, so
                // every chosen section is visible.
                if (table == null || table.Rows.Count == 0)
                {
                    html.Append("<p>Нет данных.</p>");
                    continue;
                }
                html.Append("<table><tr>");
                foreach (DataColumn column in table.Columns)
                {
                    html.Append("<th>").Append(Encode(column.ColumnName)).Append("</th>");
                }
                html.Append("</tr>");
                // Rows print in query order: for rates the most specific group first, for measures
                // by act date.
                foreach (DataRow row in table.Rows)
                {
                    html.Append("<tr>");
                    foreach (DataColumn column in table.Columns)
                    {
                        // Every cell goes through Format and then Encode, so nulls print empty and
                        // markup characters in catalogue text cannot break the table.
                        html.Append("<td>").Append(Encode(Format(row[column]))).Append("</td>");
                    }
                    html.Append("</tr>");
                }
                html.Append("</table>");
            }

            // The signature joins program name, version and catalogue version, e.g. "App 1.2,
            // версия справочников 15".
            html.Append("<p>").Append(Encode(string.Format("{0} {1}, версия справочников {2}", data.AppName, data.AppVer, data.SpravVer))).Append("</p>");
            html.Append("</body></html>");
            return html.ToString();
        }

        private static void Row(StringBuilder html, string name, string value)
        {
            // Name and value are both encoded; a null value prints as an empty cell.
            html.Append("<tr><td>").Append(Encode(name)).Append("</td><td>").Append(Encode(value)).Append("</td></tr>");
        }

        private static string Format(object value)
        {
            // DBNull from the database and null both print as empty.
            if (value == null || value == DBNull.Value)
            {
                return "";
            }
            // Dates lose their time part; other values use ToString, so numbers follow the current
            // culture's formatting.
            return value is DateTime ? ((DateTime)value).ToString("dd.MM.yyyy") : value.ToString();
        }

        private static string Encode(string text)
        {
            // Only the markup characters: the text stays readable in the saved .doc.
            return (text ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }
}
