/*
 * Reads a single rate: the newest row for the given base numeric code and foreign letter code
 * dated no later than the end of the given day. When the day itself has no rate, the latest
 * earlier rate is returned.
 */
using System;
using System.Data.SqlClient;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Курсы валют из каталога Catalogs.CurrencyRates (его ведёт 007_CurrencyLibrary).
    /// </summary>
    public partial class CurrencyRate
    {
        /// <summary>
        /// Последний курс валюты foreignCode (буквенный код) в валюте baseCode (цифровой код) на дату date; null - курса нет.
        /// </summary>
        public static CurrencyInfo GetCurrencyRate(string baseCode, string foreignCode, DateTime date)
        {
            const string sql = @"select top 1 r.EventDate, r.BaseQty, r.ForeignQty from Catalogs.CurrencyRates r
inner join Catalogs.Currencies b on b.ID = r.CurrencyBaseID
inner join Catalogs.Currencies f on f.ID = r.CurrencyForeignID
where b.Code = @BaseCode and f.Alpha3 = @ForeignCode and r.EventDate <= @Date
order by r.EventDate desc";
            using (SqlCommand command = new SqlCommand(sql, MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@BaseCode", baseCode);
                command.Parameters.AddWithValue("@ForeignCode", foreignCode);
                // Only the date part of date is used, and the bound is that day's last tick, so a
                // time of day passed in is ignored.
                command.Parameters.AddWithValue("@Date", date.Date.AddDays(1).AddTicks(-1));
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return null;
                    }
                    // BaseQty becomes Rate and ForeignQty becomes Quantity, so RateForEd is
                    // BaseQty / ForeignQty; for example, 45000 for 100 units gives 450 per unit.
                    return new CurrencyInfo
                    {
                        Date = reader.GetDateTime(0),
                        Rate = reader.GetDecimal(1),
                        Quantity = reader.GetInt32(2)
                    };
                }
            }
        }
    }
}
