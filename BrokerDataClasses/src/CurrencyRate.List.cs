/*
 * Backs a rates table for a chosen day and base currency. For every foreign currency that has
 * rates against that base, it keeps the latest rate dated on or before the chosen day. The
 * constructor and every real change of Date or CountryCode run the query again and replace List
 * with a new BindingList, so anything bound to the old list has to rebind to see the new rows.
 * Date raises PropertyChanged after reloading; CountryCode reloads without raising it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Таблица курсов для окна "Курсы валют": последние на дату Date курсы всех валют в национальной
    /// валюте выбранной страны (CountryCode - цифровой код этой валюты).
    /// </summary>
    public partial class CurrencyRate : INotifyPropertyChanged
    {
        private DateTime fDate = DateTime.Today;
        private string fCountryCode;

        public CurrencyRate()
        {
            // The default base currency is the first entry in CountryList, "398".
            fCountryCode = CountryList[0].Code;
            // The constructor queries the database at once, so MSSQLUtils.Connection must be open
            // and usable before a CurrencyRate is created.
            Reload();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Страны ЕАЭС и цифровые коды их национальных валют.</summary>
        public List<CodeInfo> CountryList { get; } = new List<CodeInfo>
        {
            new CodeInfo { Code = "398", Name = "Казахстан" },
            new CodeInfo { Code = "643", Name = "Россия" },
            new CodeInfo { Code = "933", Name = "Беларусь" },
            new CodeInfo { Code = "051", Name = "Армения" },
            new CodeInfo { Code = "417", Name = "Кыргызстан" }
        };

        public BindingList<CurrencyRateRow> List { get; private set; } = new BindingList<CurrencyRateRow>();

        public DateTime Date
        {
            get { return fDate; }
            set
            {
                // Setting the same date again does nothing and runs no query.
                if (fDate == value) return;
                fDate = value;
                Reload();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Date"));
            }
        }

        public string CountryCode
        {
            get { return fCountryCode; }
            set
            {
                if (fCountryCode == value) return;
                fCountryCode = value;
                Reload();
            }
        }

        private void Reload()
        {
            // For each base and foreign pair, the correlated subquery picks the greatest EventDate
            // up to @Date, so only that pair's latest row on or before the day is returned. Rows
            // are sorted by letter code.
            const string sql = @"select f.Alpha3, r.EventDate, r.ForeignQty, r.BaseQty from Catalogs.CurrencyRates r
inner join Catalogs.Currencies b on b.ID = r.CurrencyBaseID
inner join Catalogs.Currencies f on f.ID = r.CurrencyForeignID
where b.Code = @BaseCode and r.EventDate = (select max(r2.EventDate) from Catalogs.CurrencyRates r2
  where r2.CurrencyBaseID = r.CurrencyBaseID and r2.CurrencyForeignID = r.CurrencyForeignID and r2.EventDate <= @Date)
order by f.Alpha3";
            BindingList<CurrencyRateRow> list = new BindingList<CurrencyRateRow>();
            using (SqlCommand command = new SqlCommand(sql, MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@BaseCode", fCountryCode);
                // The bound is the last tick of the chosen day, so rates stamped at any time on
                // that day are still included.
                command.Parameters.AddWithValue("@Date", fDate.Date.AddDays(1).AddTicks(-1));
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Column 2, ForeignQty, becomes Quantity and column 3, BaseQty, becomes
                        // Rate, the same mapping used by GetCurrencyRate. A NULL Alpha3 gives a
                        // null Currency.
                        list.Add(new CurrencyRateRow
                        {
                            Currency = reader.IsDBNull(0) ? null : reader.GetString(0),
                            Date = reader.GetDateTime(1),
                            Quantity = reader.GetInt32(2),
                            Rate = reader.GetDecimal(3)
                        });
                    }
                }
            }
            // The list is swapped for a new one, not changed in place.
            List = list;
        }
    }
}
