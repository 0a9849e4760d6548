/*
 * Reads non-tariff measure records from a SQLite file opened read-only. Request codes pass through
 * the injected code service before they are matched against stored GroupCode values, and each
 * returned GroupCode is mapped back. GetNotTariffView and GetMNRProducts join code rows to their
 * normative act and document and filter them by date, direction, country and regime. The batch
 * method first loads the request codes into a temporary in-memory table and joins it to the main
 * file. The remaining methods read fixed document sets or the document type list.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Models;
using Dapper;
using Microsoft.Data.Sqlite;

namespace Cat.Desktop.SDK.Services
{
    public class MNRService : BaseService, IMNRService
    {
        /// <summary>
        /// Maps codes into the stored GroupCode form and back; every code sent to or read from a
        /// query goes through it.
        /// </summary>
        private readonly ITnvedCodeObfuscationService _obfuscationService;
        private readonly string _dataSource;

        public MNRService(string dataSource, ITnvedCodeObfuscationService obfuscationService)
        {
            _obfuscationService = obfuscationService;
            _dataSource = dataSource;
        }

        public List<MnrNotTariffViewDto> GetNotTariffView(DateTime date, string tnved, int direction, string regime, bool allRegimes)
        {
            // A blank code returns an empty list without touching the database.
            if (string.IsNullOrWhiteSpace(tnved))
            {
                return new List<MnrNotTariffViewDto>();
            }
            // GroupCode is compared in its stored form, so the input is mapped before querying.
            tnved = _obfuscationService.Obfuscate(tnved);

            ImageIndexes.Ensure(_dataSource);

            using var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly));
            connection.Open();

            try
            {
                // Date bounds are inclusive and a null bound is open. The country filter admits
                // rows with no CountryId or with the one fixed id. When @allRegimes is false, a
                // row passes if Regime is null or not 1, or if Regimes contains @regime as a
                // substring; for example, @regime "40" matches Regimes "10,40".
                var query = @"
SELECT
    Codes.ID AS CodesID,
    Codes.DocId,
    Codes.GroupCode,
    Codes.IsException,
    Codes.Comment AS CodeComment,
    [Document].DocName AS [Document],
    [Document].comment AS DocComment,
    Codes.StartDate,
    Codes.EndDate,
    Codes.Regime,
    Codes.Regimes,
    Doc.ID,
    Doc.Name AS NormAct,
    Doc.Nomer AS ActNomer,
    Doc.StartDate AS ActDate,
    Doc.Description AS ActDescr,
    Doc.EndDate AS ActEndDate,
    Codes.Dir,
    Doc.CountryId
FROM
    MNRDocsTnvedCode AS Codes
INNER JOIN
    MNRNormAct AS Doc ON Codes.DocId = Doc.ID AND Codes.Dir = Doc.Dir
INNER JOIN
    MNRDocument AS [Document] ON Codes.DocumentId = [Document].id
WHERE
    Codes.GroupCode IN @tnvedPrefixes
    and (Codes.StartDate is null or Codes.StartDate <= @date)
    and (Codes.EndDate is null or Codes.EndDate >= @date)
    and (Doc.EndDate is null or Doc.EndDate >= @date)
    and Codes.Dir = @dir
    and (Doc.CountryId is null or Doc.CountryId = 'CB260BDC-9CC0-46CC-87B6-756EC8FC43F9')
     AND (
        @allRegimes = 1
        OR (
            Codes.Regime IS NULL
            OR Codes.Regime <> 1
            OR (Codes.Regimes IS NOT NULL AND Codes.Regimes LIKE '%' || @regime || '%')
        )
    )
ORDER BY
    Doc.StartDate,
    Doc.ID desc";

                // Direction 1 is sent as Dir 0 and any other value as Dir 1, so 2 becomes 1.
                // Dapper expands the prefix list into the IN clause.
                var nonTariffs = connection.Query<MnrNotTariffViewDto>(query, new { date = date, tnvedPrefixes = TnvedPrefixHelper.BuildPrefixes(tnved), dir = (direction == 1) ? 0 : 1, regime = regime, allRegimes = allRegimes }).ToList();
                // Mapped back so that callers see codes in the form they passed in.
                nonTariffs.ForEach(p => p.GroupCode = _obfuscationService.Deobfuscate(p.GroupCode));
                return nonTariffs;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the GroupCode and IsException rows of one fixed document that are in force on
        /// the given date, using the same inclusive, null-open date bounds.
        /// </summary>
        public List<MnrCodeExceptionsDto> GetCodeExceptions(DateTime date)
        {
            using var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly));
            connection.Open();

            try
            {
                var query = @"
select
    GroupCode,
    IsException
from
    [MNRDocsTnvedCode]
where
    DocumentId = 'D1993F96-BF4C-4C62-A065-FC464BF0F42D'
    and (StartDate is null or StartDate <= @date)
    and (EndDate is null or EndDate >= @date)";
                var results = connection.Query<MnrCodeExceptionsDto>(query, new { date = date }).ToList();
                results.ForEach(p => p.GroupCode = _obfuscationService.Deobfuscate(p.GroupCode));
                return results;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns every GroupCode and its EndDate from two fixed documents with no date filter,
        /// leaving any date check to the caller.
        /// </summary>
        public List<MnrGoodsRopDto> GetGoodsRop()
        {
            using var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly));
            connection.Open();

            try
            {
                var query = @"
select
    GroupCode,
    EndDate
from
    MNRDocsTnvedCode
where
    ([DocumentId] = '04083C06-8313-43EF-B1FB-200954795069' or [DocumentId] = '93BB8373-131F-4AC0-AB28-B1B763E32A20')";
                var results = connection.Query<MnrGoodsRopDto>(query).ToList();
                results.ForEach(p => p.GroupCode = _obfuscationService.Deobfuscate(p.GroupCode));
                return results;
            }
            catch
            {
                throw;
            }
        }

        public List<(string Tnved, IMNRDocsTnvedCode DocsTnvedCode, IMNRNormAct NormAct, IMNRDocument Document)> GetMNRProducts(MNRRequest request)
        {
            // A null request, a null list or an empty list returns an empty result without opening
            // the database.
            if (request?.TnvedCodes == null || request.TnvedCodes.Count == 0)
            {
                return new List<(string, IMNRDocsTnvedCode, IMNRNormAct, IMNRDocument)>();
            }

            ImageIndexes.Ensure(_dataSource);

            using var memoryDatabase = new InMemoryDbWrapper(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly));
            // The transaction covers the temporary table's creation, its fill and the join, and it
            // is rolled back if any step throws.
            memoryDatabase.BeginTransaction();

            try
            {
                memoryDatabase.ExecuteInMemory(
                    @"
                        CREATE TABLE IF NOT EXISTS MNRRequestKeys (
                            Tnved TEXT NOT NULL,
                            TnvedPrefix TEXT NOT NULL
                        );",
                    null);

                // Each requested code is mapped and then paired with each of its prefixes. The
                // full mapped code is kept on every row so that a match can be traced back to the
                // requested code; two codes with three prefixes each give six rows.
                var requestKeys = request.TnvedCodes
                    .Select(x => _obfuscationService.Obfuscate(x))
                    .SelectMany(tnved =>
                        TnvedPrefixHelper
                            .BuildPrefixes(tnved)
                            .Select(prefix => new { Tnved = tnved, TnvedPrefix = prefix }))
                    .ToList();

                // Given a list, Dapper runs the insert once per element.
                memoryDatabase.ExecuteInMemory(
                    "INSERT INTO MNRRequestKeys (Tnved, TnvedPrefix) VALUES (@Tnved, @TnvedPrefix)",
                    requestKeys);

                // ANALYZE gathers statistics on the new table so that SQLite's planner can pick a
                // join order for it.
                memoryDatabase.ExecuteInMemory("ANALYZE MNRRequestKeys;", null);

                // Dapper splits each row at SplitCodesID, SplitNormActID and SplitDocumentId. The
                // columns before the first split go to the string, and each later group goes to
                // MNRDocsTnvedCode, MNRNormAct and MNRDocument, so each Split alias must stay
                // first in its group. Direction is passed unchanged here, and there is no
                // all-regimes switch. A row with Regime null or 0 passes, and a row with Regime 1
                // passes when Regimes is null or contains @Regime.
                var results = memoryDatabase.QueryMainDb<string, MNRDocsTnvedCode, MNRNormAct, MNRDocument, (string, IMNRDocsTnvedCode, IMNRNormAct, IMNRDocument)>(
                        @"
                        SELECT
                            it.Tnved AS TnvedIt,

                            Codes.ID AS SplitCodesID,
                            Codes.DocId,
                            Codes.GroupCode,
                            Codes.IsException,
                            Codes.Comment,
                            Codes.StartDate,
                            Codes.EndDate,
                            Codes.Regime,
                            Codes.Regimes,
                            Codes.Dir,
                            Codes.DocumentId,

                            Doc.ID AS SplitNormActID,
                            Doc.Name,
                            Doc.Nomer,
                            Doc.StartDate,

                            [Document].id AS SplitDocumentId,
                            [Document].ShortName,
                            [Document].DocName
                        FROM
                            MNRRequestKeys AS it
                        INNER JOIN
                            {mainDbAlias}.MNRDocsTnvedCode AS Codes ON Codes.GroupCode = it.TnvedPrefix
                        INNER JOIN
                            {mainDbAlias}.MNRNormAct AS Doc ON Codes.DocId = Doc.ID AND Codes.Dir = Doc.Dir
                        INNER JOIN
                            {mainDbAlias}.MNRDocument AS [Document] ON Codes.DocumentId = [Document].id
                        WHERE
                            it.Tnved IS NOT NULL
                            AND Codes.GroupCode IS NOT NULL
                            AND (Codes.StartDate IS NULL OR Codes.StartDate <= @Date)
                            AND (Codes.EndDate IS NULL OR Codes.EndDate >= @Date)
                            AND (Doc.EndDate IS NULL OR Doc.EndDate >= @Date)
                            AND (Doc.CountryId IS NULL OR Doc.CountryId = @CountryId)
                            AND Codes.Dir = @Direction
                            AND ((Codes.Regime IS NULL OR NOT Codes.Regime) OR (Codes.Regime = 1 AND (Codes.Regimes IS NULL OR Codes.Regimes LIKE '%' || @Regime || '%')))
                        ORDER BY
                            Doc.StartDate,
                            Doc.ID DESC",
                        (tnved, t, a, d) =>
                        {
                            // Null or empty values are left as they are rather than mapped back.
                            // The first tuple item is the requested code, not the matched prefix.
                            if(!string.IsNullOrEmpty(tnved))
                            {
                                tnved = _obfuscationService.Deobfuscate(tnved);
                            }
                            if(!string.IsNullOrEmpty(t?.GroupCode))
                            {
                                t.GroupCode = _obfuscationService.Deobfuscate(t.GroupCode);
                            }
                            return (tnved, (IMNRDocsTnvedCode)t, (IMNRNormAct)a, (IMNRDocument)d);
                        },
                        new { Date = request.Date, CountryId = request.CountryId, Regime = request.Regime, Direction = request.Direction },
                        "SplitCodesID,SplitNormActID,SplitDocumentId");

                memoryDatabase.CommitTransaction();
                return results.ToList();
            }
            catch
            {
                memoryDatabase.RollbackTransaction();
                throw;
            }
        }

        public List<(int, string)> GetExistingDocumentTypes()
        {
            using var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly));
            // Dapper opens the closed connection for the query and closes it again. Each row maps
            // by column position to the (id, name) tuple, in id order.
            var result = connection.Query<(int, string)>("select [id], [name] from [MNRDocumentType] order by [id]").ToList();
            return result;
        }
    }
}
