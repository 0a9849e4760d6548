/*
 * Looks up non-tariff measures for a goods code on a date in a read-only SQLite catalogue. A
 * single query joins the code-to-measure table with measure descriptions and categories and keeps
 * only rows that all three tables mark as valid on that date. Each resulting row is mapped by
 * column position into three DTOs, and the work runs on the thread pool, with a new connection for
 * every call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Services;
using Microsoft.Data.Sqlite;

namespace BrokerDataClasses
{
    /// <summary>
    /// Меры нетарифного регулирования из синхронизированного образа справочников (SQLite): таблица мер по кодам
    /// KEDEN_NTMTAR (код ТН ВЭД или его начало TAR_COD, мера, процедуры графы 37, категория, срок действия),
    /// описания мер KEDEN_NTMTAB и категории KEDEN_NTMCAT, каждая со сроком действия VALID_FROM..VALID_TO.
    /// </summary>
    public class KzntmService : IKzntmService
    {
        /// <summary>
        /// A row matches when the given code starts with TAR_COD: TAR_COD 8703 matches 8703231981.
        /// The inner joins drop a measure that has no description or category valid on the date,
        /// and several valid description or category rows give one row per combination. date()
        /// compares by day only.
        /// </summary>
        private const string Query = @"select tar.NTM_COD, tar.B37, tar.NTM_CAT,
tab.NTM_COD, tab.VALID_FROM, tab.VALID_TO, tab.NTM_CAT, tab.NTM_NAM, tab.NTM_NAM1, tab.NTM_NAM2, tab.NTM_FNAM1, tab.NTM_FNAM2, tab.NTM_FNAM3, tab.NTM_MUL, tab.FNAME_PR,
cat.NTM_CAT, cat.VALID_FROM, cat.VALID_TO, cat.CAT_NAM, cat.CAT_NAM1, cat.CAT_NAM2, cat.CAT_FNAM1, cat.CAT_FNAM2, cat.CAT_FNAM3
from KEDEN_NTMTAR tar
join KEDEN_NTMTAB tab on tab.NTM_COD = tar.NTM_COD
    and date(tab.VALID_FROM) <= date(@date) and (tab.VALID_TO is null or date(tab.VALID_TO) >= date(@date))
join KEDEN_NTMCAT cat on cat.NTM_CAT = tar.NTM_CAT
    and date(cat.VALID_FROM) <= date(@date) and (cat.VALID_TO is null or date(cat.VALID_TO) >= date(@date))
where @tnved like tar.TAR_COD || '%'
    and date(tar.VALID_FROM) <= date(@date) and (tar.VALID_TO is null or date(tar.VALID_TO) >= date(@date))
order by tar.NTM_COD";

        /// <summary>
        /// Path handed to BaseService.GetConnectionString for each query.
        /// </summary>
        private readonly string dataSource;

        public KzntmService(string dataSource)
        {
            this.dataSource = dataSource;
        }

        public Task<IEnumerable<(KEDEN_NTMTARDto tar, KEDEN_NTMTABDto tab, KEDEN_NTMCATDto cat)>> GetFilteredData(string tnved, DateTime date)
        {
            // Task.Run keeps the synchronous SQLite reading off the caller's thread.
            return Task.Run(() =>
            {
                var list = new List<(KEDEN_NTMTARDto tar, KEDEN_NTMTABDto tab, KEDEN_NTMCATDto cat)>();
                // A blank code returns an empty list without opening the database.
                if (string.IsNullOrWhiteSpace(tnved))
                {
                    return (IEnumerable<(KEDEN_NTMTARDto, KEDEN_NTMTABDto, KEDEN_NTMCATDto)>)list;
                }
                using (var connection = new SqliteConnection(BaseService.GetConnectionString(dataSource, SqliteOpenMode.ReadOnly)))
                {
                    connection.Open();
                    using (SqliteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = Query;
                        command.Parameters.AddWithValue("@tnved", tnved.Trim());
                        // The yyyy-MM-dd format is what SQLite date() parses; the time of day is
                        // dropped.
                        command.Parameters.AddWithValue("@date", date.ToString("yyyy-MM-dd"));
                        using (SqliteDataReader r = command.ExecuteReader())
                        {
                            while (r.Read())
                            {
                                // The indices follow the order of the select list, so any change
                                // to that list must shift them here.
                                var tar = new KEDEN_NTMTARDto { NTM_COD = Text(r, 0), B37 = Text(r, 1), NTM_CAT = Text(r, 2) };
                                var tab = new KEDEN_NTMTABDto
                                {
                                    NTM_COD = Text(r, 3), VALID_FROM = Date(r, 4) ?? DateTime.MinValue, VALID_TO = Date(r, 5), NTM_CAT = Text(r, 6),
                                    NTM_NAM = Text(r, 7), NTM_NAM1 = Text(r, 8), NTM_NAM2 = Text(r, 9),
                                    NTM_FNAM1 = Text(r, 10), NTM_FNAM2 = Text(r, 11), NTM_FNAM3 = Text(r, 12),
                                    NTM_MUL = r.IsDBNull(13) ? 0 : r.GetInt32(13), FNAME_PR = Text(r, 14)
                                };
                                var cat = new KEDEN_NTMCATDto
                                {
                                    NTM_CAT = Text(r, 15), VALID_FROM = Date(r, 16) ?? DateTime.MinValue, VALID_TO = Date(r, 17),
                                    CAT_NAM = Text(r, 18), CAT_NAM1 = Text(r, 19), CAT_NAM2 = Text(r, 20),
                                    CAT_FNAM1 = Text(r, 21), CAT_FNAM2 = Text(r, 22), CAT_FNAM3 = Text(r, 23)
                                };
                                list.Add((tar, tab, cat));
                            }
                        }
                    }
                }
                return list;
            });
        }

        private static string Text(SqliteDataReader r, int i)
        {
            // DB NULL maps to null rather than an empty string.
            return r.IsDBNull(i) ? null : r.GetString(i);
        }

        private static DateTime? Date(SqliteDataReader r, int i)
        {
            // GetDateTime parses the stored value; DB NULL gives null.
            return r.IsDBNull(i) ? (DateTime?)null : r.GetDateTime(i);
        }
    }
}
