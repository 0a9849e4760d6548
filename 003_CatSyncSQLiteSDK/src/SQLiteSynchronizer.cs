/*
 * Builds and applies catalogue updates for a SQLite image in two phases. BuildSynchronizationBatch
 * reads the image's catalogue versions, posts them as a preflight request, and then posts the
 * server's answer back to get a line-per-batch stream. Each streamed batch is turned into SQL
 * through SqlGenerator and appended to one script, and its user-visible history is collected per
 * catalogue. ExecuteSynchronizationBatch later runs that script on a connection string in one
 * transaction. Failures in either phase come back as a State or an ErrorMessage on the response
 * instead of an exception; the one exception is cancellation through the caller's token in the
 * build phase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Cat.Sync.SDK;
using Cat.Sync.SDK.Enums;
using Cat.Sync.SDK.Helpers;
using Cat.Sync.SDK.Models;
using Cat.Sync.SQLite.SDK.Helpers;
using Cat.Sync.SQLite.SDK.Models;
using Dapper;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BatchResponse = Cat.Sync.SDK.Models.BatchResponse;
using ResponseState = Cat.Sync.SDK.Models.PreflightBatchResponse.ResponseState;

namespace Cat.Sync.SQLite.SDK
{
    /// <summary>
    /// Brings a SQLite catalogue image up to date. Build: reads the image's catalogue versions (Settings_Catalogs,
    /// Settings_CatalogsHistory, Settings_CatalogsTables), asks the server whether newer versions exist (preflight),
    /// receives the batches (stream, one BatchResponse per line) and turns them into one merge script through
    /// SqlGenerator. Execute: runs that script on the image in one transaction.
    /// </summary>
    public class SQLiteSynchronizer : Synchronizer<SQLiteBatchRequest, SQLiteBatchResponse, SQLiteExecutionBatchRequest, SQLiteExecutionBatchResponse>, IDisposable
    {
        /// <summary>
        /// One row per catalogue table: the catalogue's row id (MaxRowId), its version (the highest version in its history)
        /// and the table's id and position.
        /// </summary>
        private const string CatalogsQuery = @"
select
    c.[ID] as CatalogIdStr,
    ifnull(c.[MaxRowId], 0) as CatalogRowId,
    ifnull((select max(h.[CNT]) from Settings_CatalogsHistory h where h.[CatalogsID] = c.[ID]), 0) as CatalogVersion,
    t.[ID] as TableIdStr,
    t.[Position] as TablePosition
from
    Settings_Catalogs c
join
    Settings_CatalogsTables t on t.[CatalogsID] = c.[ID]
order by
    c.[ID], t.[Position]";

        /// <summary>
        /// Has no trailing '/', and each route is appended to it exactly as given.
        /// </summary>
        private readonly string _serverBaseUri;
        /// <summary>
        /// One client serves every request of this instance and is released in Dispose.
        /// </summary>
        private readonly HttpClient _client = new HttpClient();

        public SQLiteSynchronizer(SQLiteSynchronizerOptions options) : base(options?.Infrastructure)
        {
            _serverBaseUri = options.ServerBaseUri.TrimEnd('/');
        }

        /// <summary>
        /// Makes two round trips. The preflight sends the image's versions; the stream request
        /// sends back the catalogue list the server returned. Outcomes: Available with a script,
        /// the preflight's own non-Available state, NoInternetAccess for HttpRequestException,
        /// Error for other failures. Cancellation requested through cancellationToken is rethrown.
        /// </summary>
        public override async Task<SQLiteBatchResponse> BuildSynchronizationBatch(SQLiteBatchRequest request, CancellationToken cancellationToken = default)
        {
            try
            {
                // ReadCatalogs runs synchronously and opens the SQLite image before anything is
                // posted.
                var preflight = await Post<PreflightBatchResponse>(SynchronizeRouter.PreflightBatch, ReadCatalogs(request.ConnectionString), cancellationToken);
                _messageLogger($"Справочники: ответ сервера {preflight.State}");
                // Every state other than Available is passed through with the server's message and
                // no script.
                if (preflight.State != ResponseState.Available)
                {
                    return new SQLiteBatchResponse { State = preflight.State, ErrorMessage = preflight.ErrorMessage };
                }

                // Only the catalogues listed in the preflight answer are requested, each with both
                // client and server row ids and versions.
                var batchRequest = new BatchRequest
                {
                    LastMaintainedScript = preflight.LastMaintainedScript,
                    Catalogs = preflight.Catalogs.Select(p => new BatchRequest.CatalogModel
                    {
                        Id = p.Id,
                        ClientRowId = p.ClientRowId,
                        ServerRowId = p.ServerRowId,
                        ClientVersion = p.ClientVersion,
                        ServerVersion = p.ServerVersion,
                        Tables = p.Tables.Select(t => new BatchRequest.TableModel { Id = t.Id, Position = t.Position }).ToList()
                    }).ToList()
                };

                // The state is set to Available up front. If the stream fails midway, a new error
                // response is returned from the catch and the partial script is dropped.
                var result = new SQLiteBatchResponse { State = ResponseState.Available };
                var script = new StringBuilder();
                // Send reads only headers before returning, so the body is consumed line by line
                // as it arrives.
                using (var response = await Send(SynchronizeRouter.StreamBatch, batchRequest, cancellationToken))
                using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync(), Encoding.UTF8))
                {
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        // Blank lines, such as a trailing newline, carry no batch.
                        if (line.Length == 0)
                        {
                            continue;
                        }

                        // Each non-blank line must hold one complete BatchResponse in JSON. A
                        // malformed line throws and ends in the Error branch.
                        var batch = System.Text.Json.JsonSerializer.Deserialize<BatchResponse>(line, JsonSerializerHelper.Options);
                        // Batches are scripted in arrival order. The same catalogue may arrive in
                        // several batches, and AddCatalog merges them.
                        GenerateBatch(script, batch);
                        AddCatalog(result, batch);
                    }
                }

                // An empty stream still yields Available, with an empty script and no catalogues.
                result.BatchDefinition = script.ToString();
                return result;
            }
            catch (HttpRequestException ex)
            {
                // Non-success HTTP statuses do not reach here: Send turns them into
                // InvalidOperationException, which lands in the Error branch.
                _exceptionLogger(ex);
                return new SQLiteBatchResponse { State = ResponseState.NoInternetAccess, ErrorMessage = ex.Message };
            }
            catch (Exception ex) when (!(ex is OperationCanceledException && cancellationToken.IsCancellationRequested))
            {
                // The filter lets an OperationCanceledException through only when this token asked
                // for it. Other cancellations, such as an HttpClient timeout, are reported as
                // Error.
                _exceptionLogger(ex);
                return new SQLiteBatchResponse { State = ResponseState.Error, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Runs the whole script as one command. Microsoft.Data.Sqlite executes each statement of
        /// the text in turn, so the first failing statement stops the run.
        /// </summary>
        public override Task<SQLiteExecutionBatchResponse> ExecuteSynchronizationBatch(SQLiteExecutionBatchRequest request, CancellationToken cancellationToken = default)
        {
            try
            {
                // The connection and transaction are disposed when the try block ends. A
                // transaction that was not committed is rolled back then, so a failed script
                // leaves the image unchanged.
                using var connection = new SqliteConnection(request.ConnectionString);
                connection.Open();
                using var transaction = connection.BeginTransaction();
                using (var command = connection.CreateCommand())
                {
                    // Microsoft.Data.Sqlite throws if a command on a connection with an open
                    // transaction is not given that transaction.
                    command.Transaction = transaction;
                    command.CommandText = request.BatchDefinition;
                    command.ExecuteNonQuery();
                }
                // Commit is reached only after every statement of the script has succeeded.
                transaction.Commit();
                return Task.FromResult(new SQLiteExecutionBatchResponse());
            }
            catch (Exception ex)
            {
                _exceptionLogger(ex);
                // Errors are returned, not thrown: callers must check ErrorMessage.
                return Task.FromResult(new SQLiteExecutionBatchResponse { ErrorMessage = ex.Message });
            }
        }

        /// <summary>
        /// The image's catalogues with their row ids, versions and tables; its last maintained script is the image's
        /// user_version.
        /// </summary>
        private static PreflightBatchRequest ReadCatalogs(string connectionString)
        {
            // The connection is opened here for reading only and closed when the method returns.
            using var connection = new SqliteConnection(connectionString);
            connection.Open();

            // One row per catalogue table. The inner join drops catalogues that have no tables,
            // and the ordering puts each catalogue's tables in Position order.
            var rows = connection.Query<CatalogInfo>(CatalogsQuery).ToList();
            return new PreflightBatchRequest
            {
                LastMaintainedScript = connection.ExecuteScalar<int>("pragma user_version"),
                Catalogs = rows.GroupBy(p => p.CatalogId).Select(g => new PreflightBatchRequest.CatalogModel
                {
                    Id = g.Key,
                    RowId = g.First().CatalogRowId,
                    Version = g.First().CatalogVersion,
                    Tables = g.Select(t => new PreflightBatchRequest.TableModel { Id = t.TableId, Position = t.TablePosition }).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// Merge script of one received batch: each table merged through a temp table, its deleted rows removed, then the
        /// catalogue's row id and history recorded.
        /// </summary>
        private static void GenerateBatch(StringBuilder script, BatchResponse batch)
        {
            // For each table, the temp table must exist and be filled before the updates and
            // inserts read from it, and it is dropped only after them.
            foreach (var table in batch.Tables)
            {
                // A table's Columns arrive as a JSON string of their own and are parsed per table.
                var columns = System.Text.Json.JsonSerializer.Deserialize<List<BatchResponse.TableColumn>>(table.Columns, JsonSerializerHelper.Options);
                // Rows from all of the table's batches are concatenated into one list, and that
                // list fills the temp table.
                var rows = table.Batches.SelectMany(p => ReadRows(p, columns)).ToList();

                SqlGenerator.GenerateCreateTempTable(script, table, columns);
                SqlGenerator.GenerateInsertsIntoTempTable(script, table, columns, rows);
                SqlGenerator.GenerateUpdatesFromTempTable(script, table, columns);
                SqlGenerator.GenerateInsertsFromTempTable(script, table, columns);
                // Each Deleted entry is a JSON object string, parsed before the deletions are
                // generated.
                SqlGenerator.GenerateDeletions(script, table, table.Deleted.Select(JObject.Parse).ToList());
                SqlGenerator.GenerateDropTempTable(script, table);
            }

            // The catalogue's row id is written even when the batch has no tables; history rows
            // are added only when there are any.
            SqlGenerator.GenerateUpdateCatalogInfo(script, batch.CatalogId, batch.CatalogRowId);
            if (batch.History.Count > 0)
            {
                SqlGenerator.GenerateInsertsIntoCatalogsHistory(script, batch.CatalogId, batch.History);
                SqlGenerator.GenerateInsertsIntoSynchronizationsHistory(script, batch.History);
            }
        }

        /// <summary>
        /// A batch's Data is a JSON array of rows (compressed by CompressHelper); a row holds the values of the columns
        /// that are not PrimaryKey-flagged, in column order, as SqlGenerator lines them up.
        /// </summary>
        private static IEnumerable<List<object>> ReadRows(BatchResponse.TableBatchModel batch, List<BatchResponse.TableColumn> columns)
        {
            // Row value i belongs to valueColumns[i]. With columns Id (PrimaryKey), Name and Rate,
            // the row ["EUR", 1.5] gives Name "EUR" and Rate 1.5. A row with more values than
            // valueColumns throws.
            var valueColumns = columns.Where(p => !p.Attributes.HasFlag(BatchResponse.TableColumn.AttributeFlag.PrimaryKey)).ToList();
            // Without DateParseHandling.None, Json.NET would turn date-like strings into dates.
            // With it, they stay strings and ToValue converts them by column type.
            var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            var rows = JsonConvert.DeserializeObject<JArray>(CompressHelper.TryDecompress(batch.Data), settings);

            // The rows are built lazily; the ToList in GenerateBatch enumerates them.
            return rows.Select(row => row.Select((value, i) => ToValue(valueColumns[i].ClrType, value)).ToList());
        }

        /// <summary>
        /// The value in the CLR type that SqlGenerator.GenerateColumnValue expects for the column type.
        /// </summary>
        private static object ToValue(ColumnClrType clrType, JToken value)
        {
            // A JSON null, or a missing value, becomes null whatever the column type.
            if (value == null || value.Type == JTokenType.Null)
            {
                return null;
            }

            switch (clrType)
            {
                case ColumnClrType.Boolean: return value.ToObject<bool>();
                case ColumnClrType.Char: return value.ToObject<char>();
                case ColumnClrType.DateTime: return value.ToObject<DateTime>();
                case ColumnClrType.TimeSpan: return value.ToObject<TimeSpan>();
                case ColumnClrType.Guid: return value.ToObject<Guid>();
                case ColumnClrType.Decimal: return value.ToObject<decimal>();
                case ColumnClrType.Double: return value.ToObject<double>();
                case ColumnClrType.Single: return value.ToObject<float>();
                // String and ByteArray columns both stay in their JSON string form.
                case ColumnClrType.String:
                case ColumnClrType.ByteArray: return value.ToObject<string>();
                // Every other column type is read as a long, so 42 becomes 42L.
                default: return value.ToObject<long>();
            }
        }

        /// <summary>
        /// Collects the catalogues of the batches with the history shown to the user (internal updates left out).
        /// </summary>
        private static void AddCatalog(SQLiteBatchResponse result, BatchResponse batch)
        {
            // The first batch of a catalogue creates its entry and fixes its Name. Later batches
            // with the same id only append history.
            var catalog = result.Catalogs.Find(p => p.Id == batch.CatalogId);
            if (catalog == null)
            {
                catalog = new SQLiteBatchResponse.CatalogModel { Id = batch.CatalogId, Name = batch.CatalogName };
                result.Catalogs.Add(catalog);
            }

            // Internal entries are left out here only; GenerateBatch still writes them to the
            // history tables.
            catalog.History.AddRange(batch.History.Where(p => !p.IsInternal)
                .Select(p => new SQLiteBatchResponse.CatalogHistoryModel { Date = p.Date, Description = p.Description, Version = p.Version }));
        }

        /// <summary>
        /// The whole body is read as a string before it is deserialized, and the response is
        /// disposed afterwards.
        /// </summary>
        private async Task<T> Post<T>(string route, object body, CancellationToken cancellationToken)
        {
            using var response = await Send(route, body, cancellationToken);
            return System.Text.Json.JsonSerializer.Deserialize<T>(await response.Content.ReadAsStringAsync(), JsonSerializerHelper.Options);
        }

        /// <summary>
        /// POSTs the body as JSON to the route of the server; the answer is read as it arrives.
        /// </summary>
        private async Task<HttpResponseMessage> Send(string route, object body, CancellationToken cancellationToken)
        {
            // The body is serialized as its runtime type.
            var content = new StringContent(System.Text.Json.JsonSerializer.Serialize(body, body.GetType(), JsonSerializerHelper.Options), Encoding.UTF8, "application/json");
            var message = new HttpRequestMessage(HttpMethod.Post, _serverBaseUri + route) { Content = content };
            // With ResponseHeadersRead the call returns once the headers arrive, so the body is
            // still open. The caller owns the response and must dispose it.
            var response = await _client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                // The server was reached but failed: an error, not a missing connection.
                response.Dispose();
                // The message looks like "<route>: 500 Internal Server Error". The status code and
                // reason can still be read after Dispose.
                throw new InvalidOperationException($"{route}: {(int)response.StatusCode} {response.ReasonPhrase}");
            }
            return response;
        }

        public void Dispose()
        {
            // Disposing ends the shared client, so no call may follow.
            _client.Dispose();
        }
    }
}
