/*
 * Loads price information for one TNVED code and country from the SQL database over the shared
 * AppData.Connection. Three queries run in turn and fill the conditional prices, the price rows,
 * and the groups those rows refer to. All three collections are emptied first, so results from an
 * earlier pick never mix in. HasDataChanged is raised on the early exit and on the normal exit, so
 * the pages refresh either way.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class PriceInformaion
    {
        /// <summary>
        /// Ценовая информация товара с кодом ТН ВЭД tnvedCode из страны countryCode: условные цены
        /// последнего периода (Usl_Price), строки цен (PricingInformation) и их группы (PricingGroups).
        /// Без кода или без соединения с базой списки пусты. По окончании - событие HasDataChanged.
        /// </summary>
        public void Select(string countryCode, string tnvedCode)
        {
            UslPriceList.Clear();
            Groups.Clear();
            PriceList.Rows.Clear();
            SqlConnection connection = AppData.Connection;
            // If the code is empty or the connection is missing or not open, the call ends with
            // empty lists; this method never opens the connection itself.
            if (string.IsNullOrEmpty(tnvedCode) || connection == null || connection.State != ConnectionState.Open)
            {
                OnHasDataChanged();
                return;
            }

            // Only the newest period counts (the largest periodid in Usl_Period). Rows with no
            // country match any country, so a pick for country X returns rows for X together with
            // rows that have no country.
            using (SqlCommand command = new SqlCommand("select up.tnvedcode, up.name, up.edizm, up.price, up.countrycode from Usl_Price up " +
                "where up.periodid = (select max(periodid) from Usl_Period) and up.tnvedcode = @Code and (up.countrycode = @Country or isnull(up.countrycode, '') = '')", connection))
            {
                command.Parameters.AddWithValue("@Code", tnvedCode);
                // A null country becomes an empty string. In this query it then matches only rows
                // whose country is null or empty; in the next two queries it matches only rows
                // whose Country is empty.
                command.Parameters.AddWithValue("@Country", countryCode ?? "");
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        UslPriceList.Add(new UslPrice
                        {
                            TnvedCode = reader["tnvedcode"] as string,
                            Name = reader["name"] as string,
                            UnitCode = reader["edizm"] as string,
                            Price = reader["price"] == DBNull.Value ? 0 : Convert.ToDouble(reader["price"]),
                            CountryCode = reader["countrycode"] as string
                        });
            }

            using (SqlCommand command = new SqlCommand("select * from PricingInformation where [Code] = @Code and [Country] = @Country order by [Group]", connection))
            {
                command.Parameters.AddWithValue("@Code", tnvedCode);
                command.Parameters.AddWithValue("@Country", countryCode ?? "");
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        DataRow row = PriceList.NewRow();
                        // Fields are copied by column name, so every PriceList column that gets
                        // read must exist in PricingInformation, or the reader throws. Izgotovitel
                        // and TovarZnak are read only when AppData.CurrentPriceVersion is above 2;
                        // otherwise they stay DBNull.
                        foreach (DataColumn column in PriceList.Columns)
                            if (AppData.CurrentPriceVersion > 2 || (column.ColumnName != "Izgotovitel" && column.ColumnName != "TovarZnak"))
                                row[column] = reader[column.ColumnName];
                        PriceList.Rows.Add(row);
                    }
            }

            // The subquery applies the same code and country filter, so only groups that have at
            // least one price row are listed. Groups are sorted by name, while PriceList is sorted
            // by group.
            using (SqlCommand command = new SqlCommand("select ID, Name from PricingGroups where ID in (select [Group] from PricingInformation where [Code] = @Code and [Country] = @Country) order by Name", connection))
            {
                command.Parameters.AddWithValue("@Code", tnvedCode);
                command.Parameters.AddWithValue("@Country", countryCode ?? "");
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        Groups.Add(new sprPricingGroupsRec { ID = Convert.ToInt32(reader["ID"]), Name = reader["Name"] as string });
            }
            OnHasDataChanged();
        }
    }
}
