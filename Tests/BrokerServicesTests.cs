/*
 * Runs the program's cloud services, taken from the Bootstrap container, against a local
 * CloudApiServer. It checks declaration saving and versions, sharing, and sync states, plus
 * reading related documents from a declaration file and a non-tariff lookup over a temporary
 * SQLite catalogue. Init starts before each test: it points both cloud URL variables at the server
 * and puts an in-memory header store in the container. Cleanup puts the SQL store back, clears the
 * variables and stops the server. LocalDeclaration builds a one-item declaration and a matching
 * header row, so the sync services see it as existing locally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BrokerDataClasses;
using BrokerDataClasses.DocCloud;
using BrokerDataClasses.DocCloud.Helpers;
using BrokerDataClasses.DocCloud.Models;
using BrokerDataClasses.DocCloud.Services;
using BrokerDataClasses.DocSync;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Services;
using Cloud.Dto.v1;
using CloudServer;
using Microsoft.Data.Sqlite;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json;
using Unity;

namespace Tests
{
    /// <summary>
    /// Службы облака программы (из контейнера Bootstrap) против замены сервера облака на 127.0.0.1; справочник мер над SQLite.
    /// </summary>
    [TestClass]
    public class BrokerServicesTests
    {
        /// <summary>
        /// A new server starts for each test on a free port, so no cloud state carries from one
        /// test to the next.
        /// </summary>
        private CloudApiServer server;
        /// <summary>
        /// The store registered in the container for the current test; tests seed and read its Rows
        /// directly.
        /// </summary>
        private MemoryHeaderStore store;

        /// <summary>
        /// Строки ДТ локальной базы: только признаки синхронизации.
        /// </summary>
        private class MemoryHeaderStore : IDeclarationSyncHeaderStore
        {
            /// <summary>
            /// Stands in for the declaration header table, keyed by declaration ID.
            /// </summary>
            public readonly Dictionary<Guid, DeclarationSyncHeader> Rows = new Dictionary<Guid, DeclarationSyncHeader>();

            public Task<DeclarationSyncHeader> Read(Guid id)
            {
                // An unknown id gives null; a known one gives a copy made by a JSON round trip, so
                // a caller's edits reach Rows only through Write.
                return Task.FromResult(Rows.TryGetValue(id, out DeclarationSyncHeader h) ? JsonConvert.DeserializeObject<DeclarationSyncHeader>(JsonConvert.SerializeObject(h)) : null);
            }

            public Task Write(Guid id, string column, object value)
            {
                if (Rows.TryGetValue(id, out DeclarationSyncHeader h))
                {
                    // Sets the property named by column on the stored row; an unknown id or column
                    // name changes nothing. A SyncStatus value goes through Enum.ToObject so that
                    // an integral value is stored as CloudSyncStatus.
                    typeof(DeclarationSyncHeader).GetProperty(column)?.SetValue(h, column == "SyncStatus" ? Enum.ToObject(typeof(CloudSyncStatus), value) : value);
                }
                return Task.CompletedTask;
            }
        }

        [TestInitialize]
        public void Init()
        {
            server = new CloudApiServer();
            server.Start(CloudApiServer.FreePort());
            // Both the API and the share URL variables are set to the one local server's address.
            Environment.SetEnvironmentVariable(CloudApiSettings.CloudUrlVariable, server.BaseUrl);
            Environment.SetEnvironmentVariable(CloudApiSettings.CloudShareUrlVariable, server.BaseUrl);
            store = new MemoryHeaderStore();
            // Registers this test's store instance, so services resolved afterwards write sync
            // flags here instead of to the SqlDeclarationSyncHeaderStore that Cleanup registers
            // back.
            Bootstrap.RegisterDependecies(c => c.RegisterInstance<IDeclarationSyncHeaderStore>(store));
        }

        [TestCleanup]
        public void Cleanup()
        {
            // Restores the SQL-backed store, so later resolutions from the shared container don't
            // get this test's in-memory instance.
            Bootstrap.RegisterDependecies(c => c.RegisterType<IDeclarationSyncHeaderStore, SqlDeclarationSyncHeaderStore>());
            Environment.SetEnvironmentVariable(CloudApiSettings.CloudUrlVariable, null);
            Environment.SetEnvironmentVariable(CloudApiSettings.CloudShareUrlVariable, null);
            server.Dispose();
        }

        private GTD LocalDeclaration()
        {
            var gtd = new GTD { ID = Guid.NewGuid(), NumID = "17" };
            // Clears whatever goods the new GTD holds, so the declaration has exactly the one item
            // added below.
            gtd.Goodys.Clear();
            gtd.gA.TO = "55201";
            gtd.gA.Num = "0012345";
            gtd.Regime.Direction = Direction.Export;
            gtd.Regime.RegimeCode = "10";
            var goody = new GTDGoody(gtd) { Key = 1, GoodyNum = 1, g33 = "0101210000", g35 = 10, g38 = 9 };
            goody.g34.Code = "CN";
            gtd.Goodys.Add(goody);
            // Seeds a header row marked as existing locally; the cloud and sync services update
            // this row by the declaration's ID.
            store.Rows[gtd.ID] = new DeclarationSyncHeader { Id = gtd.ID, ExistsLocally = true };
            return gtd;
        }

        private static T Resolve<T>()
        {
            return Bootstrap.Container.Resolve<T>();
        }

        [TestMethod]
        public async Task Cloud_SavedDeclarationComesBackWithBoxesAndSecondVersion()
        {
            var cloud = Resolve<ICloudService>();
            GTD gtd = LocalDeclaration();
            await cloud.SaveDeclaration(gtd, DeclarationSaveAction.Manual);
            gtd.Goodys[0].g35 = 12;
            // The second save, after g35 goes from 10 to 12, makes version 2, and both the GTD and
            // its header row record that number.
            await cloud.SaveDeclaration(gtd, DeclarationSaveAction.BeforeFLK);

            Assert.AreEqual(2, gtd.DocumentCloudVersion);
            Assert.AreEqual(2, store.Rows[gtd.ID].DocumentCloudVersion);
            // Loading each version by number returns the g35 saved in it, and the other boxes
            // survive the trip through the cloud.
            GTDInfo first = await cloud.LoadDeclaration(gtd.ID, 1);
            GTDInfo second = await cloud.LoadDeclaration(gtd.ID, 2);
            Assert.AreEqual(10m, first.GTD.Goodys[0].g35);
            Assert.AreEqual(12m, second.GTD.Goodys[0].g35);
            Assert.AreEqual("17", second.GTD.NumID);
            Assert.AreEqual("0012345", second.GTD.gA.Num);
            Assert.AreEqual(Direction.Export, second.GTD.Regime.Direction);
            Assert.AreEqual("0101210000", second.GTD.Goodys[0].g33);
            Assert.AreEqual("CN", second.GTD.Goodys[0].g34.Code);

            DeclarationVersionInfo[] versions = await cloud.GetVersions(gtd.ID);
            // Versions come back in save order with the action each was saved with; version 2
            // names version 1 as its parent.
            CollectionAssert.AreEqual(new[] { DeclarationSaveAction.Manual, DeclarationSaveAction.BeforeFLK }, versions.Select(v => v.Action).ToArray());
            Assert.AreEqual(1, versions[1].ParentVersion);

        }

        [TestMethod]
        public async Task ShareService_DeclarationFilesArriveAtCloudAndLoadBack()
        {
            // Файлы пакета, которые ShareService строит без WPF (xd3 и отчёт .cc), уходят в облако, как в ShareGTD.
            GTD gtd = LocalDeclaration();
            // Built with a null argument only to produce the xd3 and .cc streams; the upload
            // itself goes through the container's IShareService.
            var builder = new Broker.Services.ShareService(null);
            var share = Resolve<IShareService>();
            var files = new Dictionary<string, Stream> { ["DT_17.xd3"] = await builder.GetGTDXD3Stream(gtd), ["DT_17.cc"] = await builder.GetGTDFreeStoreStream(gtd) };
            var ids = new List<Guid>();
            foreach (KeyValuePair<string, Stream> file in files)
            {
                // Each file goes up in three steps: ask for an upload URL with the file's length
                // and hex SHA-256, put the bytes with the Base64 form of the same hash, then
                // accept the file by its id.
                byte[] hash = HashHelper.GetSha256(file.Value);
                TicketFileUploadUrl url = await share.CreateFileUploadUrl(new TicketFileUploadInfo
                    { FileName = file.Key, ContentType = "gtd/xd3", Length = file.Value.Length, SHA256 = HashHelper.Sha256ToHex(hash) });
                await share.UploadS3File(url.Url, file.Value, HashHelper.Sha256ToBase64(hash));
                await share.AcceptFile(url.Id);
                ids.Add(url.Id);
            }
            // The accepted file ids are attached to one ticket for this declaration.
            Guid ticketId = await share.CreateTicket(false, gtd.GetDescription(), ShareDocumentType.DT, gtd.GetNumID(), gtd.ID, false, 0, ids.ToArray());

            using (var http = new HttpClient())
            {
                // Reads the ticket back straight from the server's HTTP API, then fetches each
                // file by its id under /s3/, without going through the services under test.
                var ticket = JsonConvert.DeserializeObject<TicketResponse>(await http.GetStringAsync(server.BaseUrl + "/api/v1/ticket?id=" + ticketId)).Ticket;
                string xd3 = Path.GetTempFileName();
                File.WriteAllBytes(xd3, await http.GetByteArrayAsync(server.BaseUrl + "/s3/" + ticket.Files.Single(f => f.FileName == "DT_17.xd3").Id));
                var loaded = new GTD();
                // The downloaded xd3 loads as a declaration with the same gA number and goods
                // code; the .cc report is checked only for containing the goods code.
                loaded.LoadFromFile(xd3);
                File.Delete(xd3);
                Assert.AreEqual("0012345", loaded.gA.Num);
                Assert.AreEqual("0101210000", loaded.Goodys.Single().g33);
                string cc = await http.GetStringAsync(server.BaseUrl + "/s3/" + ticket.Files.Single(f => f.FileName == "DT_17.cc").Id);
                StringAssert.Contains(cc, "0101210000");
            }
        }

        [TestMethod]
        public void FileService_ReadsRelatedDocumentsOfDeclarationFile()
        {
            var kdt = new BrokerDataClasses.KDTKTS.KDTKTS { ID = Guid.NewGuid(), NumID = "5" };
            kdt.gA.Num = "0012345";
            var xml = new StringWriter();
            kdt.DoSerialize2(xml);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xd3");
            // Builds a declaration xd3 whose only related document is the KDT serialized above,
            // placed under RelationsDocuments/KDT.
            Core.FileUtils.WriteXD3(path, $"<Root DocumentType=\"{(int)DocumentType.Declaration}\" Date=\"13.12.2026\" Version=\"4\" FileType=\"1\">" +
                "<NumID>5</NumID><RelationsDocuments><KDT>" + xml + "</KDT></RelationsDocuments></Root>");
            try
            {
                var file = new Broker.Services.FileService();
                file.LoadFile(path);

                // Only the KDT flag is set. GetKDTKTS returns the NumID and gA number, but with an
                // empty ID rather than the one the KDT was created with.
                Assert.IsTrue(file.HasKDT);
                Assert.IsFalse(file.HasDTS || file.HasKTS || file.HasPGC);
                var loaded = file.GetKDTKTS(null);
                Assert.AreEqual("5", loaded.NumID);
                Assert.AreEqual("0012345", loaded.gA.Num);
                Assert.AreEqual(Guid.Empty, loaded.ID);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [TestMethod]
        public async Task Sync_ReportsConflictWhenBothSidesChanged()
        {
            var cloud = Resolve<ICloudService>();
            var headers = Resolve<IDeclarationHeaderSyncService>();
            GTD gtd = LocalDeclaration();
            await cloud.SaveDeclaration(gtd, DeclarationSaveAction.Manual);
            await headers.SyncHeader(gtd.ID);
            // After the first save and a sync, the header counts as up to date.
            Assert.AreEqual(DeclarationSyncState.UpToDate, (await headers.GetSyncHeader(gtd.ID)).ToDeclarationSyncState());

            // Другое рабочее место выгружает версию 2.
            var request = new DeclarationSaveRequest { Declaration = DeclarationCloudMapper.ToCloud(gtd), VersionFrom = 1, VersionTo = 2 };
            using (var http = new HttpClient())
            {
                var answer = await http.PostAsync(server.BaseUrl + "/api/v1/declaration", new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"));
                Assert.IsTrue(answer.IsSuccessStatusCode);
            }
            await headers.SyncHeader(gtd.ID);
            Assert.AreEqual(DeclarationSyncState.RemotelyChangedNoConflict, (await headers.GetSyncHeader(gtd.ID)).ToDeclarationSyncState());

            // Marking a local change on top of the remote one gives the both-changed state, with
            // SyncDocumentCloudVersion already at 2.
            await gtd.SetIsLocalChangedOnlyAsync(true);
            DeclarationSyncHeader header = await headers.GetSyncHeader(gtd.ID);
            Assert.AreEqual(2, header.SyncDocumentCloudVersion);
            Assert.AreEqual(DeclarationSyncState.BothChangedCanBeResolved, header.ToDeclarationSyncState());

            // Deleting in the cloud and syncing again turns the state into RemotelyDeleted.
            await cloud.DeleteDeclaration(gtd.ID);
            await headers.SyncHeader(gtd.ID);
            Assert.AreEqual(DeclarationSyncState.RemotelyDeleted, (await headers.GetSyncHeader(gtd.ID)).ToDeclarationSyncState());
        }

        /// <summary>
        /// The non-tariff measures of a code on a date come from the catalogue image (030's MNRService); another code has none.
        /// </summary>
        [TestMethod]
        public void Catalogs_NonTariffMeasuresOfCode()
        {
            SqliteTypesInitializer.Initialize();
            var obfuscation = new TnvedCodeObfuscationService();
            Guid act = Guid.NewGuid(), document = Guid.NewGuid();
            // A fresh catalogue file for each run, holding three tables with one act, one document
            // and one code row linking them.
            string path = Path.Combine(Path.GetTempPath(), "cat_" + Guid.NewGuid().ToString("N") + ".db");
            using (var connection = new SqliteConnection("Data Source=" + path))
            {
                connection.Open();
                SqliteCommand cmd = connection.CreateCommand();
                // The code row ties the act and the document to group 8703, passed through the
                // service created above, with a null end date so its range stays open.
                cmd.CommandText =
                    "create table MNRDocsTnvedCode(ID text, DocId text, DocumentId text, GroupCode text, IsException integer, Comment text, StartDate text, EndDate text, Regime integer, Regimes text, Dir integer);" +
                    "create table MNRNormAct(ID text, Name text, Nomer text, StartDate text, Description text, EndDate text, Dir integer, CountryId text);" +
                    "create table MNRDocument(id text, DocName text, comment text, ShortName text);" +
                    $"insert into MNRNormAct values ('{act}', 'Решение Коллегии', '30', '2015-04-21 00:00:00', null, null, 0, null);" +
                    $"insert into MNRDocument values ('{document}', 'Лицензия', null, 'Лиц');" +
                    $"insert into MNRDocsTnvedCode values ('{Guid.NewGuid()}', '{act}', '{document}', '{obfuscation.Obfuscate("8703")}', 0, null, '2020-01-01 00:00:00', null, null, null, 0);";
                cmd.ExecuteNonQuery();
            }
            // Points the catalogue reader at the temporary file; finally resets it, so other tests
            // don't read this file.
            AppData.CatalogsImageFullPath = path;
            try
            {
                // A ten-digit code under group 8703 finds the one measure with its document and
                // act names; a code outside that group finds none.
                var found = NonTarifRegulation.SelectNR(1, "", "8703231981", new DateTime(2024, 1, 1), true);
                Assert.AreEqual("Лицензия", found.Single().MeraName);
                Assert.AreEqual("Решение Коллегии", found.Single().ActName);
                Assert.AreEqual(0, NonTarifRegulation.SelectNR(1, "", "0101210000", new DateTime(2024, 1, 1), true).Count);
            }
            finally
            {
                AppData.CatalogsImageFullPath = null;
                // Releases pooled SQLite connections, which can keep the file open and make
                // File.Delete fail.
                SqliteConnection.ClearAllPools();
                File.Delete(path);
            }
        }

        /// <summary>
        /// Each direction of a declaration comes back from the cloud model as it went.
        /// </summary>
        [TestMethod]
        public void Cloud_MapperKeepsEveryDirection()
        {
            GTD gtd = LocalDeclaration();
            // Every listed direction, None included, must come back unchanged from ToCloud
            // followed by ToGTD.
            foreach (Direction direction in new[] { Direction.Import, Direction.Export, Direction.Back, Direction.ZeroDeclaration, Direction.None })
            {
                gtd.Regime.Direction = direction;
                Assert.AreEqual(direction, DeclarationCloudMapper.ToGTD(DeclarationCloudMapper.ToCloud(gtd)).Regime.Direction);
            }
        }
    }
}
