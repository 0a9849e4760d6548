/*
 * Shows the non-tariff regulation measures for a goods code as HTML in an embedded browser.
 * ShowMnr fills a product query with the date, code, direction, regime, the code's looked-up name,
 * the application identity and the catalog version. It then builds HTML with only the measures
 * section enabled. The catalog version comes from a scalar database function read over the shared
 * application connection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GoodsInfo;
using Sector.Core;
using System.Data.SqlClient;
using BrokerDataClasses;

namespace Broker
{
    public partial class MnrGoodsInfo : Window
    {
        public MnrGoodsInfo()
        {
            InitializeComponent();
        }

        public void ShowMnr(DateTime date, string tnved, GoodsInfo.Domain.GtdDirectionEnum direction, string regime)
        {
            var inputData = new GoodsInfo.ProductInfo.InputData();
            inputData.Date = date;
            inputData.Tnved = tnved;
            inputData.Direction = direction;
            inputData.Regime = regime;

            var serv = new GoodsInfo.TnvedService(MSSQLUtils.ConnectionString);
            inputData.TnvedName = serv.GetNameByCode(inputData.Tnved, inputData.Date.Value);
            inputData.AppName = "D-Sector TS";
            inputData.AppVer = AppData.VERSION;
            // The int is turned back into text and parsed again, so a failed lookup (-1) becomes
            // "-1" and gives a SpravVer of -1, while a null result gives 0.
            string version = GetDatabaseVersion().ToString();
            int verInt = 0;
            if (!string.IsNullOrEmpty(version))
            {
                int.TryParse(version, out verInt);
            }
            inputData.SpravVer = verInt;

            var options = new GoodsInfo.ProductInfoViewOptions();
            options.Title = "Меры нетарифного регулирования";
            options.ShowCountryOnInputData = false;
            options.ShowSbor = false;
            options.ShowMeras = true;
            options.ShowRates = false;

            var html = GoodsInfo.ProductInfoBuilder.GetHTML(MSSQLUtils.ConnectionString, inputData, options);

            webBrowser.NavigateToString(html);
        }

        public static int GetDatabaseVersion()
        {
            try
            {
                using (SqlCommand cmd = AppData.Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "select [dbo].[GetCatalogsVersion]()";
                    object i = cmd.ExecuteScalar();
                    // A null scalar maps to 0, and a DBNull or non-int result fails the cast,
                    // which the catch below turns into -1.
                    return i == null ? 0 : (int)i;
                }
            }
            catch { }
            return -1;
        }
    }
}
