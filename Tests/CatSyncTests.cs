/*
 * These tests run the catalogue job's service against a local stub catalogue server in a fresh
 * temporary folder for each test. Start picks a free loopback port, starts the stub on it and
 * points Urls at it, and Stop undoes all three. NewImage and ServeBatch put the files the stub
 * hands out into the server folder: a SQLite image whose file name carries its struct version and
 * SHA-256 hash, and JSON batches that add one exception row each. Exceptions reads the resulting
 * image back through MNRService, so each test can check which group codes a download or
 * synchronisation left in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Services;
using Cat.Sync.Http;
using Cat.Sync.SDK;
using Cat.Sync.SDK.Enums;
using Cat.Sync.SDK.Helpers;
using Cat.Sync.SDK.Models;
using Cat.Sync.SQLite.SDK;
using Microsoft.Data.Sqlite;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using STS.Info;

namespace Tests
{
    /// <summary>
    /// The catalogue job (CommonLib's CatSyncService.Maintain and its timer) through Cat.Sync.Http, against the
    /// catalogue-server replacement (stubs/CatalogServer) on 127.0.0.1.
    /// </summary>
    [TestClass]
    public class CatSyncTests
    {
        /// <summary>
        /// One catalogue id for the whole class, written into every image's Settings_Catalogs row
        /// and into every batch's CatalogId and file name, so the batches always belong to the
        /// catalogue in the images.
        /// </summary>
        static readonly Guid Catalog = Guid.NewGuid();
        /// <summary>
        /// DocumentId of every row ServeBatch serves.
        /// </summary>
        const string ExceptionsDoc = "D1993F96-BF4C-4C62-A065-FC464BF0F42D";
        /// <summary>
        /// Every path lies under _root: _server holds what the stub serves, _catalogs is the
        /// service's own image folder (not created here), _program stands for the program's folder
        /// that HandleCatalogsFromInstance scans.
        /// </summary>
        string _root, _server, _catalogs, _program;
        CatalogServer.CatalogServer _host;
        /// <summary>
        /// Struct version the service reads and stores through the callbacks given in Service(); it
        /// stays null until a download stores one or a test sets it.
        /// </summary>
        int? _structVersion;

        [TestInitialize]
        public void Start()
        {
            // A new folder for each test keeps images from earlier tests out of the service's
            // folders; Stop deletes it with everything in it.
            _root = Path.Combine(Path.GetTempPath(), "catsync_" + Guid.NewGuid().ToString("N"));
            _server = Directory.CreateDirectory(Path.Combine(_root, "server")).FullName;
            _catalogs = Path.Combine(_root, "catalogs");
            _program = Directory.CreateDirectory(Path.Combine(_root, "program")).FullName;
            // Binding to port 0 lets the system choose a free port; the probe is stopped at once
            // so the stub can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _host = new CatalogServer.CatalogServer(_server, $"http://127.0.0.1:{port}/");
            _host.Start();
            // Service() reads Urls.CatApiUrl, so the override has to be set before any service is
            // built.
            Urls.CatApiUrlOverride = $"http://127.0.0.1:{port}";
        }

        [TestCleanup]
        public void Stop()
        {
            // The override is static, so it is cleared here to keep it from carrying over into
            // other tests.
            Urls.CatApiUrlOverride = null;
            _host.Dispose();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// The service as Maintain builds it: options on the static property, the struct version through callbacks.
        /// </summary>
        CatalogsService Service()
        {
            // The options go on a static property, so they must be set before the constructor
            // runs; the loggers discard everything.
            var options = new SQLiteSynchronizerOptions { ServerBaseUri = Urls.CatApiUrl };
            options.Infrastructure = new SynchronizerOptions.InfrastructureOptions { ExceptionLogger = ex => { }, MessageLogger = msg => { } };
            CatalogsService.SqliteSyncOptions = options;
            // "prod" is the prefix of the image names the service keeps, as the prod_ files in the
            // retention test show; the two lambdas let the service read and write _structVersion.
            return new CatalogsService(_catalogs, "prod", () => _structVersion, v => _structVersion = v, ex => { }, msg => { });
        }

        /// <summary>
        /// An image as the server gives it: the settings tables with one catalogue of one table, and its empty table.
        /// </summary>
        static string NewImage(string folder, int structVersion, bool rightHash = true)
        {
            // The database is first built under a temporary name, because its final name needs the
            // hash of the finished file.
            string path = Path.Combine(folder, "image.tmp");
            // With pooling off, closing the connection releases the file, so it can be read for
            // hashing and then moved.
            using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString()))
            {
                connection.Open();
                using var cmd = connection.CreateCommand();
                // MaxRowId starts at 0, and the MNRDocsTnvedCode table starts empty, so a fresh
                // image holds no exceptions until a batch is applied.
                cmd.CommandText =
                    "create table Settings_Catalogs(ID text, Name text, MaxRowId integer);" +
                    $"insert into Settings_Catalogs values ('{Catalog}', 'Нетарифное регулирование', 0);" +
                    "create table Settings_CatalogsTables(ID text, CatalogsID text, Position integer);" +
                    $"insert into Settings_CatalogsTables values ('{Guid.NewGuid()}', '{Catalog}', 0);" +
                    "create table Settings_CatalogsHistory(ID text, HistoryDate text, Description text, CatalogsID text, CNT integer, IsInternal integer);" +
                    "create table Settings_SynchronizationsHistory(EventDate text, HistoryId text);" +
                    "create table MNRDocsTnvedCode(ID text, DocumentId text, GroupCode text, IsException integer, StartDate text, EndDate text);";
                cmd.ExecuteNonQuery();
            }
            using var sha = SHA256.Create();
            // Lowercase hex of the SHA-256 of the file bytes, 64 characters.
            string hash = string.Concat(sha.ComputeHash(File.ReadAllBytes(path)).Select(p => p.ToString("x2")));
            if (!rightHash)
                hash = new string('0', 64);
            // For struct version 3 this gives catalogs_3_ followed by the 64-character hash and
            // .db.
            string name = Path.Combine(folder, $"catalogs_{structVersion}_{hash}.db");
            File.Move(path, name);
            return name;
        }

        /// <summary>
        /// A batch of the catalogue bringing it to the version: one row of MNRDocsTnvedCode.
        /// </summary>
        void ServeBatch(int version, string groupCode)
        {
            // Schema of the served table, sent as a JSON string in TableModel.Columns; ID is the
            // key, and the two dates may be null.
            var columns = new List<BatchResponse.TableColumn>
            {
                new BatchResponse.TableColumn { Name = "ID", ClrType = ColumnClrType.Guid, IsKey = true },
                new BatchResponse.TableColumn { Name = "DocumentId", ClrType = ColumnClrType.String },
                new BatchResponse.TableColumn { Name = "GroupCode", ClrType = ColumnClrType.String },
                new BatchResponse.TableColumn { Name = "IsException", ClrType = ColumnClrType.Boolean },
                new BatchResponse.TableColumn { Name = "StartDate", ClrType = ColumnClrType.DateTime, IsNullable = true },
                new BatchResponse.TableColumn { Name = "EndDate", ClrType = ColumnClrType.DateTime, IsNullable = true }
            };
            var rows = new[] { new object[] { Guid.NewGuid(), ExceptionsDoc, new TnvedCodeObfuscationService().Obfuscate(groupCode), true, "2020-01-01T00:00:00", null } };
            var table = new BatchResponse.TableModel { Schema = "dbo", Name = "MNRDocsTnvedCode", Columns = JsonSerializer.Serialize(columns, JsonSerializerHelper.Options) };
            // The row array is serialised and compressed into a single batch with Length 1, one
            // per row.
            table.Batches.Add(new BatchResponse.TableBatchModel { Data = CompressHelper.Compress(JsonSerializer.Serialize(rows)), Length = 1 });
            // CatalogRowId is version times ten, so version 1 gives 10 and version 2 gives 20.
            var batch = new BatchResponse { CatalogId = Catalog, CatalogRowId = version * 10, CatalogName = "Нетарифное регулирование", Tables = { table } };
            // The history date takes version as its day of month, so version must stay between 1
            // and 31.
            batch.History.Add(new BatchResponse.CatalogHistoryModel { Id = Guid.NewGuid(), Date = new DateTime(2026, 12, version), Description = "Изъятия " + groupCode, Version = version });
            Directory.CreateDirectory(Path.Combine(_server, "batches"));
            // The file name carries both the catalogue id and the version, one file per version,
            // so serving version 2 leaves version 1's file in place.
            File.WriteAllText(Path.Combine(_server, "batches", $"{Catalog}.{version}.json"), JsonSerializer.Serialize(batch, JsonSerializerHelper.Options));
        }

        static List<string> Exceptions(string image)
        {
            // Registers the SQLite type handling before MNRService opens the image.
            SqliteTypesInitializer.Initialize();
            // Reads the exceptions valid on a fixed day after the rows' start date; the tests
            // compare the result with the plain codes given to ServeBatch.
            return new MNRService(image, new TnvedCodeObfuscationService()).GetCodeExceptions(new DateTime(2026, 12, 13)).ConvertAll(p => p.GroupCode);
        }

        [TestMethod]
        public async Task WithoutLocalImageOneIsDownloadedAndSynchronised()
        {
            // The server offers an image of struct version 3 and a batch that brings the catalogue
            // to version 1.
            NewImage(Directory.CreateDirectory(Path.Combine(_server, "images")).FullName, 3);
            ServeBatch(1, "8703");
            using var service = Service();

            // Maintain's steps: the program's folder holds no image, none is kept, so one is downloaded.
            Assert.AreEqual(HandleCatalogsFromInstanceResult.ResultState.Complete, (await service.HandleCatalogsFromInstance(_program)).State);
            // With no image in _catalogs, retention has nothing to remove, and GetImageToUse finds
            // nothing.
            service.ExecuteRetentionPolicy();
            Assert.IsNull(service.GetImageToUse());
            var download = await service.DownloadImage();
            Assert.AreEqual(CatalogsDownloadImageResult.ResultState.Complete, download.State);
            Assert.AreEqual(3, download.Image.StructVersion);
            // The download stored the image's struct version through the setter callback given in
            // Service().
            Assert.AreEqual(3, _structVersion);
            // A downloaded image is still empty; its rows only arrive through synchronisation.
            CollectionAssert.AreEqual(new string[0], Exceptions(download.Image.FullName));

            var sync = await service.SynchronizeImage(download.Image);
            Assert.AreEqual(CatalogsSynchronizationImageResult.ResultState.Complete, sync.State);
            // Synchronisation applied batch 1, so the image now holds its one exception, and its
            // history entry is reported.
            CollectionAssert.AreEqual(new[] { "8703" }, Exceptions(sync.Image.FullName));
            Assert.AreEqual("Изъятия 8703", sync.Catalogs.Single().History.Single().Description);
            // After synchronisation, GetImageToUse returns the synchronised image.
            Assert.AreEqual(sync.Image.FullName, service.GetImageToUse().FullName);

            // The server answers by the image's versions: nothing new, then the next version only.
            Assert.IsFalse((await CatalogsContainer.SynchronizeImage(sync.Image.FullName, _catalogs, "prod", ex => { }, msg => { })).HasUpdated);
            // After batch 2 is added, the static SynchronizeImage applies only version 2: the
            // single history entry reported is the new one.
            ServeBatch(2, "0101");
            var next = await CatalogsContainer.SynchronizeImage(sync.Image.FullName, _catalogs, "prod", ex => { }, msg => { });
            Assert.IsTrue(next.HasUpdated);
            Assert.AreEqual("Изъятия 0101", next.CatalogsInfo.Single().History.Single().Description);
            // The image GetImageToUse returns now holds the rows of both batches.
            CollectionAssert.AreEquivalent(new[] { "8703", "0101" }, Exceptions(service.GetImageToUse().FullName));

            // Server out of reach: the download fails, the synchronisation reports no internet.
            _host.Dispose();
            // With the stub disposed, the two calls fail in different ways: the download reports
            // SomeError, while synchronisation reports NoInternet.
            Assert.AreEqual(CatalogsDownloadImageResult.ResultState.SomeError, (await service.DownloadImage()).State);
            Assert.AreEqual(CatalogsSynchronizationImageResult.ResultState.NoInternet, (await service.SynchronizeImage(sync.Image)).State);
        }

        [TestMethod]
        public async Task ImageWhoseHashDoesNotMatchIsRefused()
        {
            // The image's name carries a zeroed hash that does not match its contents.
            NewImage(Directory.CreateDirectory(Path.Combine(_server, "images")).FullName, 3, rightHash: false);
            using var service = Service();
            Assert.AreEqual(CatalogsDownloadImageResult.ResultState.WrongHash, (await service.DownloadImage()).State);

            // The same kind of image placed in the program folder is also refused by
            // HandleCatalogsFromInstance.
            NewImage(_program, 3, rightHash: false);
            Assert.AreEqual(HandleCatalogsFromInstanceResult.ResultState.SomeError, (await service.HandleCatalogsFromInstance(_program)).State);
            Assert.IsNull(service.GetImageToUse());
            // The refused image is not copied into the service's folder.
            Assert.AreEqual(0, Directory.GetFiles(_catalogs).Length);
        }

        [TestMethod]
        public void RetentionPolicyKeepsTheNewestImagesOfEachStructVersion()
        {
            Directory.CreateDirectory(_catalogs);
            // Creates an empty image file; its name carries the struct version and a time stamp
            // whose day part is day padded to two digits, so later days give later names.
            string Kept(int structVersion, int day)
            {
                string path = Path.Combine(_catalogs, $"prod_{structVersion}_202612{day:00}000000000.db");
                File.WriteAllText(path, "");
                return path;
            }
            string[] old = { Kept(3, 1), Kept(3, 2) };
            // Here the two newest images of struct version 3 and the only one of version 2 remain,
            // and the two oldest of version 3 are deleted.
            string[] kept = { Kept(3, 3), Kept(3, 4), Kept(2, 1) };
            using var service = Service();
            service.ExecuteRetentionPolicy();
            CollectionAssert.AreEquivalent(kept, Directory.GetFiles(_catalogs));
            _structVersion = 3;
            // With struct version 3 stored, GetImageToUse picks the newest kept image of that
            // version, day 4, and ignores the version 2 image.
            Assert.AreEqual(kept[1], service.GetImageToUse().FullName);
        }
    }
}
