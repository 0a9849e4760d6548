/*
 * Opens a private in-memory SQLite connection and attaches a main database file to it under a
 * random alias, so that one connection can hold scratch tables in memory and also read the file.
 * SQL meant for the file names it through the placeholder {mainDbAlias}, which the QueryMainDb
 * overloads replace with the real alias; the InMemory methods pass SQL unchanged. The transaction
 * opened by BeginTransaction goes with every call until it is committed or rolled back. Dispose
 * detaches the file and closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;

namespace Cat.Desktop.SDK.Helpers
{
    public sealed class InMemoryDbWrapper : IDisposable
    {
        /// <summary>
        /// The in-memory database exists only while this connection is open; disposing it discards
        /// all scratch tables.
        /// </summary>
        private readonly SqliteConnection _inMemoryConnection;
        /// <summary>
        /// Unique per instance and spliced into SQL text, because a schema name cannot be passed as
        /// a parameter.
        /// </summary>
        private readonly string _mainDbAlias;
        /// <summary>
        /// At most one transaction at a time; BeginTransaction must be paired with Commit or
        /// Rollback before another is started.
        /// </summary>
        private DbTransaction _transaction;

        public InMemoryDbWrapper(string mainDbConnectionString)
        {
            // The N format drops hyphens, leaving mainDb_ followed by 32 hex digits, which is a
            // plain SQL identifier.
            _mainDbAlias = $"mainDb_{Guid.NewGuid():N}";
            _inMemoryConnection = new SqliteConnection("Data Source=:memory:");
            _inMemoryConnection.Open();
            AttachMainDatabase(mainDbConnectionString);
        }

        /// <summary>
        /// Only the DataSource path is taken from the connection string; its other keywords have no
        /// effect on the attach. The path is bound as a parameter, while the alias is interpolated.
        /// </summary>
        private void AttachMainDatabase(string mainDbConnectionString)
        {
            // Extract the database file path from the main DB connection string
            var dataSource = new SqliteConnectionStringBuilder(mainDbConnectionString).DataSource;
            // Attach the main database with a unique alias to the in-memory connection
            _inMemoryConnection.Execute($"ATTACH DATABASE @dataSource AS {_mainDbAlias};", new { dataSource });
        }

        public void BeginTransaction()
        {
            _transaction = _inMemoryConnection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            // Does nothing when no transaction is open; clearing the field lets later calls run
            // without one.
            _transaction?.Commit();
            _transaction = null;
        }
        public void RollbackTransaction()
        {
            // Does nothing when no transaction is open; the field is cleared so later calls run
            // without one.
            _transaction?.Rollback();
            _transaction = null;
        }
        public void ExecuteInMemory(string sql, object param = null)
        {
            _inMemoryConnection.Execute(sql, param, _transaction);
        }
        public async Task<int> ExecuteInMemoryAsync(string sql, object param = null)
        {
            return await _inMemoryConnection.ExecuteAsync(sql, param, _transaction);
        }

        public IEnumerable<T> QueryInMemory<T>(string sql, object param = null)
        {
            // Dapper's buffered Query reads all rows before returning, so the result stays usable
            // after a later commit.
            return _inMemoryConnection.Query<T>(sql, param, _transaction);
        }
        public IEnumerable<T> QueryMainDb<T>(string sql, object param = null)
        {
            // Every occurrence is replaced, e.g. SELECT * FROM {mainDbAlias}.Rates becomes SELECT
            // * FROM mainDb_<32 hex>.Rates; an unqualified table name resolves to the in-memory
            // schema first, since that is main.
            return _inMemoryConnection.Query<T>(sql.Replace("{mainDbAlias}", _mainDbAlias), param, _transaction);
        }
        public IEnumerable<TReturn> QueryMainDb<TFirst, TSecond, TReturn>(string sql, Func<TFirst, TSecond, TReturn> map, object parameters = null, string splitOn = "Id")
        {
            // splitOn names the column at which the second mapped object begins, Id by default;
            // results are buffered.
            return _inMemoryConnection.Query(sql.Replace("{mainDbAlias}", _mainDbAlias), map, parameters, _transaction, true, splitOn, null, null);
        }
        public IEnumerable<TReturn> QueryMainDb<TFirst, TSecond, TThird, TFourth, TReturn>(string sql, Func<TFirst, TSecond, TThird, TFourth, TReturn> map, object parameters = null, string splitOn = "Id")
        {
            // With four mapped types, splitOn lists the three columns where the second, third and
            // fourth objects begin.
            return _inMemoryConnection.Query(sql.Replace("{mainDbAlias}", _mainDbAlias), map, parameters, _transaction, true, splitOn, null, null);
        }
        public void Dispose()
        {
            // Disposing an open transaction rolls back its uncommitted work, so DETACH runs
            // outside any transaction.
            _transaction?.Dispose();
            _inMemoryConnection.Execute($"DETACH DATABASE {_mainDbAlias};");
            _inMemoryConnection.Dispose();
        }
    }
}
