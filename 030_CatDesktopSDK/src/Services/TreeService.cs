/*
 * Reads the Tnved tree and its additional codes from a SQLite file, opening a new read-only
 * connection for each call and closing it when the call ends. Queries run through Dapper with
 * parameters and map columns to properties by name, which is why [ID] and [EdIzm] are aliased to
 * Key and UnitId. Rows from TnvedTree go through the Decrypt helper with the injected encryption
 * service before they are returned, while additional codes are returned as read. Date filters
 * treat a row as valid from StartDate through EndDate inclusive, and a null EndDate means the row
 * has no end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Dapper;

using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Services.Interfaces;

using Microsoft.Data.Sqlite;

namespace Cat.Desktop.SDK.Services
{
    public class TreeService : BaseService, ITreeService
    {
        /// <summary>
        /// Used only to decrypt TnvedTree rows; _dataSource is turned into a read-only connection
        /// string on every call.
        /// </summary>
        private readonly IEncryptionService _encryptionService;
        private readonly string _dataSource;

        public TreeService(string dataSource, IEncryptionService encryptionService)
        {
            _encryptionService = encryptionService;
            _dataSource = dataSource;
        }

        /// <summary>
        /// Returns the decrypted tree name, name and data of rows whose code matches tnved and that
        /// are valid on date. Because tnved is applied through LIKE, % and _ inside it act as
        /// wildcards, and several rows can match; without them it matches one code exactly.
        /// </summary>
        public List<TnvedDescriptionDto> GetDescription(DateTime date, string tnved)
        {
            using (SqliteConnection connection = new(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();
                try
                {
                    const string sql =
    @"
                        SELECT
                            [TreeName],
                            [Name],
                            [CData]
                        FROM
                            [TnvedTree]
                        where
                            code like @tnved
                            and @date >= StartDate
                            and (
                                @date <= EndDate
                                or EndDate is null
                            )";

                    return
                        connection.Query<TnvedDescriptionDto>(sql, new { date, tnved })
                        .Select(p => СatalogDencryptionHelper.Decrypt(p, _encryptionService))
                        .ToList();
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Counts rows with is10 = 1 whose EndDate falls on or before date. Rows with a null
        /// EndDate never count, because a comparison with NULL is never true.
        /// </summary>
        public int GetExpiredCount(DateTime date)
        {
            using (SqliteConnection connection = new(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();
                try
                {
                    const string sql = "select count([ID]) from [TnvedTree] where is10 = 1 and @date >= EndDate";

                    return
                        connection.ExecuteScalar<int>(sql, new { date });
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Uses the same filter as GetExpiredCount but returns the full rows, ordered by Code.
        /// </summary>
        public List<ITnved> GetExpired(DateTime date)
        {
            using (SqliteConnection connection = new(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();
                try
                {
                    const string sql =
    @"
                        select
                            [ID] as Key,
                            [Code],
                            [TreeName],
                            [Name],
                            [EdIzm] as UnitId,
                            [StartDate],
                            [EndDate],
                            [LangID],
                            [Is10],
                            [Parent],
                            [ViewOrder],
                            [CData]
                        from
                            [TnvedTree]
                        where
                            is10 = 1
                            and @date >= EndDate
                        order by
                            Code";

                    // Dapper's default buffered Query loads all rows first. Decryption then runs
                    // on up to ProcessorCount - 1 threads, with at least one: 8 cores give 7 and a
                    // single core gives 1. AsOrdered keeps the Code order that the query produced.
                    return
                        connection.Query<TnvedDto>(sql, new { date })
                        .AsParallel()
                        .AsOrdered()
                        .WithDegreeOfParallelism(Math.Max(1, Environment.ProcessorCount - 1))
                        .Select(p => СatalogDencryptionHelper.Decrypt
                        (
                            p,
                            _encryptionService
                        ))
                        .ToList<ITnved>();
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the largest ID among rows valid on date rather than a row count; the two agree
        /// only when those rows hold IDs 1 through n.
        /// </summary>
        public int GetCount(DateTime date)
        {
            using (SqliteConnection connection = new(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();
                try
                {
                    const string sql = "select max([ID]) from [TnvedTree] where @date >= StartDate and (@date <= EndDate or EndDate is null)";

                    return
                        connection.ExecuteScalar<int>(sql, new { date });
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns every row valid on date, inclusive at both ends, ordered by Code, with
        /// decryption spread across threads as in GetExpired.
        /// </summary>
        public List<ITnved> GetActual(DateTime date)
        {
            using (SqliteConnection connection = new(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();
                try
                {
                    const string sql =
    @"
                        select
                            [ID] as Key,
                            [Code],
                            [TreeName],
                            [Name],
                            [EdIzm] as UnitId,
                            [StartDate],
                            [EndDate],
                            [LangID],
                            [Is10],
                            [Parent],
                            [ViewOrder],
                            [CData]
                        from
                            [TnvedTree]
                        where
                            @date >= StartDate and (@date <= EndDate or EndDate is null)
                        order by
                            Code";

                    return
                        connection.Query<TnvedDto>(sql, new { date })
                        .AsParallel()
                        .AsOrdered()
                        .WithDegreeOfParallelism(Math.Max(1, Environment.ProcessorCount - 1))
                        .Select(p => СatalogDencryptionHelper.Decrypt
                        (
                            p,
                            _encryptionService
                        ))
                        .ToList<ITnved>();
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Selects rows whose validity overlaps from..to at any point. A row valid from day 5 to
        /// day 10 matches a range of day 8 to day 20 because 5 &lt;= 20 and 10 &gt;= 8, while a row
        /// ending on day 7 does not. A row with no EndDate matches whenever it starts on or before
        /// to.
        /// </summary>
        public List<ITnved> GetRange(DateTime from, DateTime to)
        {
            using (SqliteConnection connection = new(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();

                const string sql =
    @"
                    select
                        [ID] as Key,
                        [Code],
                        [TreeName],
                        [Name],
                        [EdIzm] as UnitId,
                        [StartDate],
                        [EndDate],
                        [LangID],
                        [Is10],
                        [Parent],
                        [ViewOrder],
                        [CData]
                    from
                        [TnvedTree]
                    where
                        StartDate <= @to and (EndDate is null or EndDate >= @from)
                    order by
                        Code";

                return
                    connection.Query<TnvedDto>(sql, new { from, to })
                    .AsParallel()
                    .AsOrdered()
                    .WithDegreeOfParallelism(Math.Max(1, Environment.ProcessorCount - 1))
                    .Select(p => СatalogDencryptionHelper.Decrypt
                    (
                        p,
                        _encryptionService
                    ))
                    .ToList<ITnved>();
            }
        }

        /// <summary>
        /// The date() call strips the time of day from StartDate, so a code that
        /// starts partway through a day counts for that whole day.
        /// </summary>
        public int GetAdditionalCount(DateTime date)
        {
            using (SqliteConnection connection = new(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();
                try
                {
                    // Only StartDate is cut to a day; EndDate is compared as stored.
                    const string sql =
@"
select
    count([ID])
from
    [TnvedDopCodes]
where
    @date >= date([StartDate])
    and (
        EndDate is null
        or @date <= EndDate)";

                    return
                        connection.ExecuteScalar<int>(sql, new { date });
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Applies the same validity filter as GetAdditionalCount. Ordering by Tnved and then ID
        /// keeps each code's additional codes together and in ID order, and the rows are returned
        /// without decryption.
        /// </summary>
        public List<TnvedAdditionalCodes> GetAdditional(DateTime date)
        {
            using (SqliteConnection connection = new(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();
                try
                {
                    const string sql =
@"
select
    [Tnved],
    [ID],
    [ParentID],
    [Code],
    [Name],
    [StartDate],
    [EndDate]
from
    [TnvedDopCodes]
where
    @date >= date([StartDate])
    and (EndDate is null or @date <= EndDate)
order by
    [Tnved],
    [ID] ";
                    return
                        connection.Query<TnvedAdditionalCodes>(sql, new { date }).ToList();
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Loads the whole TnvedTree with no date filter and no ORDER BY, so row order is whatever
        /// SQLite returns. Decryption runs sequentially once the asynchronous query has finished.
        /// </summary>
        public async Task<List<ITnved>> GetFlatTree()
        {
            using (SqliteConnection connection = new(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();

                const string sql =
@"
                        select
                            [ID] as Key,
                            [Code],
                            [TreeName],
                            [Name],
                            [EdIzm] AS UnitId,
                            [StartDate],
                            [EndDate],
                            [LangID],
                            [Is10],
                            [Parent],
                            [ViewOrder],
                            [CData]
                        from
                            [TnvedTree]";

                var source =
                    await connection.QueryAsync<TnvedDto>(sql);

                return
                    source
                    .Select(p => СatalogDencryptionHelper.Decrypt(p, _encryptionService))
                    .ToList<ITnved>();
            }
        }
    }
}
