/*
 * Checks two pieces of RateViewer logic without a window. ProductInfoBuilder.BuildHtml renders the
 * input data, an optional country and regime, one headed section per named DataTable and a footer
 * into HTML. ConnectionHelper.GetConnectionStr turns a .udl file into a SQL Server connection
 * string that carries the given application name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using GoodsInfo;
using GoodsInfo.Domain;
using GoodsInfo.Helpers;
using GoodsInfo.ProductInfo;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// 037_RateViewer's logic outside WPF: the GoodsInfo report it shows and its connection from default.udl.
    /// </summary>
    [TestClass]
    public class RateViewerTests
    {
        [TestMethod]
        public void ReportShowsInputDataAndEachSectionEncoded()
        {
            // The name holds <, > and &, which the report must HTML-encode; Export is expected to
            // print as Вывоз and the date as dd.MM.yyyy.
            var data = new InputData
                       {
                           Tnved = "0101210000",
                           TnvedName = "Лошади <чистопородные> & пони",
                           Direction = GtdDirectionEnum.Export,
                           Date = new DateTime(2024, 1, 15),
                           CodeLat2 = "KZ",
                           AppName = "RateViewer",
                           AppVer = "1.2",
                           SpravVer = 77
                       };
            var options = new ProductInfoViewOptions { Title = "Ставки по товару", ShowCountryOnInputData = false, ShowRates = true, ShowSbor = true };
            var rates = new DataTable();
            rates.Columns.Add("Код");
            rates.Columns.Add("Адвалорная ставка, %", typeof(decimal));
            rates.Columns.Add("Начало действия", typeof(DateTime));
            rates.Columns.Add("Окончание действия", typeof(DateTime));
            // The DBNull end date must render as an empty cell, the decimal 5m as 5 and the start
            // date as 01.03.2020, as the row assertion below spells out.
            rates.Rows.Add("0101", 5m, new DateTime(2020, 3, 1), DBNull.Value);
            // A table with a column but no rows still gets its h3 heading, followed by the no-data
            // paragraph instead of a grid.
            var meras = new DataTable();
            meras.Columns.Add("Документ");

            // Sections are passed as an ordered array of title and table pairs; the title of each
            // becomes its heading.
            string html = ProductInfoBuilder.BuildHtml(data, options, new[]
                                                                   {
                                                                       new KeyValuePair<string, DataTable>("Ставки", rates),
                                                                       new KeyValuePair<string, DataTable>("Меры нетарифного регулирования", meras)
                                                                   });

            StringAssert.Contains(html, "<h2>Ставки по товару</h2>");
            StringAssert.Contains(html, "<td>0101210000</td>");
            StringAssert.Contains(html, "Лошади &lt;чистопородные&gt; &amp; пони");
            StringAssert.Contains(html, "<td>Вывоз</td>");
            StringAssert.Contains(html, "<td>15.01.2024</td>");
            StringAssert.Contains(html, "<th>Адвалорная ставка, %</th>");
            StringAssert.Contains(html, "<tr><td>0101</td><td>5</td><td>01.03.2020</td><td></td></tr>");
            StringAssert.Contains(html, "<h3>Меры нетарифного регулирования</h3><p>Нет данных.</p>");
            StringAssert.Contains(html, "RateViewer 1.2, версия справочников 77");
            // ShowCountryOnInputData is false here, so the CodeLat2 value must not appear anywhere
            // in the page.
            Assert.IsFalse(html.Contains("KZ"), "the country is shown only when asked for");

            options.ShowCountryOnInputData = true;
            data.Regime = "40";
            // An empty section array still renders the input data; Regime, set only now, appears
            // as its own row next to the country.
            html = ProductInfoBuilder.BuildHtml(data, options, new KeyValuePair<string, DataTable>[0]);
            StringAssert.Contains(html, "<td>Страна</td><td>KZ</td>");
            StringAssert.Contains(html, "<td>Режим</td><td>40</td>");
        }

        [TestMethod]
        public void ConnectionComesFromUdlWithApplicationName()
        {
            // A fresh GUID in the name keeps parallel or repeated runs from reading each other's
            // file.
            string udl = Path.Combine(Path.GetTempPath(), "rateviewer_" + Guid.NewGuid().ToString("N") + ".udl");
            // Data Link file layout: the [oledb] header, a comment line, then the OLE DB init
            // string, whose Provider keyword is not a SqlClient keyword.
            File.WriteAllLines(udl, new[]
                                    {
                                        "[oledb]",
                                        "; Everything after this line is an OLE DB initstring",
                                        "Provider=SQLOLEDB.1;Integrated Security=SSPI;Persist Security Info=False;Initial Catalog=Broker;Data Source=127.0.0.1"
                                    });
            try
            {
                // SqlConnectionStringBuilder throws on keywords it does not know, such as
                // Provider, so a successful parse also shows the helper dropped the OLE DB-only
                // part; Integrated Security=SSPI reads back as IntegratedSecurity true.
                var builder = new SqlConnectionStringBuilder(ConnectionHelper.GetConnectionStr(udl, "GoodsInfo"));
                Assert.AreEqual("127.0.0.1", builder.DataSource);
                Assert.AreEqual("Broker", builder.InitialCatalog);
                Assert.IsTrue(builder.IntegratedSecurity);
                Assert.AreEqual("GoodsInfo", builder.ApplicationName);
            }
            finally
            {
                File.Delete(udl);
            }
            // With the file now deleted, the helper must fail with exactly Exception, since
            // ThrowsException checks the exact type.
            Assert.ThrowsException<Exception>(() => ConnectionHelper.GetConnectionStr(udl, "GoodsInfo"));
        }
    }
}
