/*
 * Tests for the backup library: saving selected models into a zip and reading them back, refusing
 * backups from another program or an older file version, migrating the older JSON layout, the
 * record filters of two data managers, and loading an act row with a null user. FakeModel stands
 * in for a model provider by writing a set number of empty JSON files, and FakeEnv presents the
 * host as program 1 with file version 2. OldZip writes a zip whose comment carries backup info, so
 * that backups from other programs or versions can be built. Before each test, Clean empties a
 * temp directory unique to the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ExpImpMaster.Controls;
using Ionic.Zip;
using Isdoc_lib;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;
using sdoc_lib;
using sdoc_lib.Models;
using static Isdoc_lib.ExClasses;

namespace Tests
{
    [TestClass]
    public class SdoclibModelsTests
    {
        /// <summary>
        /// Static and built from a new Guid, so every test in a run shares one directory that no
        /// other run uses.
        /// </summary>
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "sdoclib-tests-" + Guid.NewGuid().ToString("N"));

        [TestInitialize]
        public void Clean()
        {
            if (Directory.Exists(Dir))
                Directory.Delete(Dir, true);
            Directory.CreateDirectory(Dir);
        }

        /// <summary>
        /// Replaces the manager's provider list with the fakes, so only they are queried and saved.
        /// </summary>
        private static LibraryManager Manager(params FakeModel[] models)
        {
            var manager = new LibraryManager();
            manager.InitializeEnvironmentInfo("", new FakeEnv());
            manager.LstModelsProvider = models.Cast<IModelProvider>().ToList();
            return manager;
        }

        [TestMethod]
        public void SaveAndZipIsReadBackByOpenAndUnzip()
        {
            // Model counts are 2, 1, 0 and 1, and the count is the number of JSON files each model
            // writes.
            var gtd = new FakeModel("GTD2", ModelInfoType.ModelWithInterval, 2);
            var banks = new FakeModel("BANKS", ModelInfoType.ModelWithoutInterval, 1);
            var svh = new FakeModel("SVH", ModelInfoType.ModelWithoutInterval, 0);
            var users = new FakeModel("USERS", ModelInfoType.Users, 1);
            var manager = Manager(gtd, banks, svh, users);
            List<IModelsInfo> infos = manager.GetData(new DateTime(2020, 1, 1), new DateTime(2020, 12, 31));
            // The interval model receives the date range as its parameters; the next assertion
            // shows a model without an interval receives none.
            CollectionAssert.AreEqual(new object[] { new DateTime(2020, 1, 1), new DateTime(2020, 12, 31) }, gtd.SqlParameters);
            Assert.AreEqual(0, banks.SqlParameters.Length);

            string file = Path.Combine(Dir, "backup.sdoc");
            manager.SaveAndZip(infos, file, "Копия", new IndexControl());
            // The users model is exported with the ids the interval models returned.
            Assert.AreEqual("GTD2", ((List<Tuple<List<Guid>, string>>)users.SqlParameters[0]).Single().Item2);
            // No GTD2 folder is left in Dir after zipping.
            Assert.IsFalse(Directory.Exists(Path.Combine(Dir, "GTD2")));

            var progress = new IndexControl();
            // A fresh manager reads the file, so nothing carries over from the save.
            var read = Manager(gtd, banks, svh, users).OpenAndUnzip(file, progress);
            Assert.AreEqual("Копия", read.Item1.XmlDescription);
            Assert.AreEqual(file, read.Item1.ThisBackupPath);
            // SVH wrote no files, so it is missing from what is read back; the other models keep
            // their save order and counts.
            CollectionAssert.AreEqual(new[] { "GTD2:2", "BANKS:1", "USERS:1" }, read.Item2.Select(m => m.ModelName + ":" + m.Count).ToArray());
            // Reading finishes with progress at 100.
            Assert.AreEqual(100, progress.CurrentProgressPercentage);
        }

        [TestMethod]
        public void OpenAndUnzipRefusesForeignAndOldFilesAndMigratesOldFormat()
        {
            // Program id 2 differs from the host's 1; the refusal's message is found in the inner
            // exception.
            string foreign = OldZip("foreign.sdoc", "2", 2, "1.9.70.0", "{ \"KDT\": [] }");
            var error = Assert.ThrowsException<Exception>(() => Manager().OpenAndUnzip(foreign, new IndexControl()));
            StringAssert.Contains(error.InnerException.Message, "принадлежит программе");
            string version1 = OldZip("v1.sdoc", "1", 1, "1.9.70.0", "{ \"KDT\": [] }");
            // File version 1 is older than the host's 2, which gives IncompatibleVersion.
            Assert.AreEqual(FileVersionException.ErrorType.IncompatibleVersion,
                Assert.ThrowsException<FileVersionException>(() => Manager().OpenAndUnzip(version1, new IndexControl())).ErrorCode);
            // A null path gives MigrationFailed.
            Assert.AreEqual(FileVersionException.ErrorType.MigrationFailed,
                Assert.ThrowsException<FileVersionException>(() => Manager().OpenAndUnzip(null, new IndexControl())).ErrorCode);

            string nl = Environment.NewLine;
            string old = OldZip("old.sdoc", "1", 2, "1.9.60.0",
                "{" + nl + "  \"KDT\": {" + nl + "    \"ID\": 1" + nl + "  }," + nl + "  \"PGC\": null" + nl + "}");
            var gtd = new FakeModel("GTD2", ModelInfoType.ModelWithInterval, 0);
            var manager = Manager(gtd);
            // The OldVersionFormat exception carries, under Data["Metadata"], the metadata string
            // that Migrate needs.
            var oldFormat = Assert.ThrowsException<FileVersionException>(() => manager.OpenAndUnzip(old, new IndexControl()));
            Assert.AreEqual(FileVersionException.ErrorType.OldVersionFormat, oldFormat.ErrorCode);

            // Migrate writes a new file and returns its path.
            string migrated = manager.Migrate(old, (string)oldFormat.Data["Metadata"]);
            using (var zip = ZipFile.Read(migrated))
            using (var reader = new StreamReader(zip["GTD2/_1.JSON"].OpenReader()))
            {
                var json = JObject.Parse(reader.ReadToEnd());
                // The single KDT object has become the first element of an array, and its ID of 1
                // is kept.
                Assert.AreEqual(1, (int)json["KDT"][0]["ID"]);
            }
            var read = Manager(gtd).OpenAndUnzip(migrated, new IndexControl());
            Assert.AreEqual("GTD2:1", read.Item2.Select(m => m.ModelName + ":" + m.Count).Single());
            // A migrated file reports no backup path, and it is deleted once it has been opened.
            Assert.IsNull(read.Item1.ThisBackupPath);
            Assert.IsFalse(File.Exists(migrated));
        }

        /// <summary>
        /// Writes one GTD2 JSON entry and stores the backup info as XML in the zip comment;
        /// ProgramName is "P" followed by the program id.
        /// </summary>
        private static string OldZip(string name, string progId, int fileVersion, string programVersion, string gtdJson)
        {
            string path = Path.Combine(Dir, name);
            using (var zip = new ZipFile(Encoding.UTF8))
            {
                zip.AddEntry("GTD2/_1.JSON", gtdJson, Encoding.UTF8);
                var info = new EnvironmentProvider.Base.BackupInfo { ProgId = progId, FileVersion = fileVersion, ProgramVersion = programVersion, ProgramName = "P" + progId };
                zip.Comment = info.GenerateXmlFromObj("старая", "D");
                zip.Save(path);
            }
            return path;
        }

        /// <summary>A model whose data is files instead of SQL rows.</summary>
        private class FakeModel : IModelProvider
        {
            /// <summary>
            /// count is the number of files to write; type is the ModelInfoType value this model
            /// reports.
            /// </summary>
            private readonly int count, type;
            public object[] SqlParameters;

            public FakeModel(string name, int type, int count)
            {
                ModelName = Name = name;
                this.type = type;
                this.count = count;
            }

            public IModelsInfo GetSqlData(params object[] parameters)
            {
                // Keeps the parameters so that tests can check what the manager passed.
                SqlParameters = parameters;
                return new ModelsInfo { ModelName = ModelName, HumanName = Name, ModelType = type, Count = count, IsSelected = true, ModelAccess = this };
            }

            public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath = "")
            {
                // Writes count empty files named _0.JSON, _1.JSON and so on, and returns one new
                // Guid with the model name.
                Directory.CreateDirectory(Path.Combine(jsonFolderPath, ModelName));
                for (int i = 0; i < count; i++)
                    File.WriteAllText(Path.Combine(jsonFolderPath, ModelName, "_" + i + ".JSON"), "{}");
                return Tuple.Create(new List<Guid> { Guid.NewGuid() }, ModelName);
            }

            public IModelsInfo GetJsonData(string jsonFolderPath) => null;
            public object[] Deserialize(params object[] parameters) => null;
            public int GetModelType() => type;
            public void GetExportReport(IModelsInfo modelsInfo) { }
            public string Name { get; }
            public string ModelName { get; }
            public Dictionary<string, int> DeserializeCount { get; } = new Dictionary<string, int>();
            public Dictionary<string, int> DeserializeInserted { get; } = new Dictionary<string, int>();
            public Dictionary<string, int> DeserializeUpdated { get; } = new Dictionary<string, int>();
            public Dictionary<string, int> DeserializeSkiped { get; } = new Dictionary<string, int>();
            public Filter Filter { get; set; }
            public void InitFilter(object[] parameters) { }
            public void SetFilter(List<object> list, bool ismart) { }
        }

        /// <summary>The host's environment: program 1, version 1.9.70.0.</summary>
        private class FakeEnv : IEnvProviderConnector
        {
            public List<IBackupInfo> LstBackupInfo { get; set; }
            public IBackupInfo BackupInfo { get; set; }
            public IBackupInfo InitializeBackupInfo() => new EnvironmentProvider.Base.BackupInfo();
            public List<IBackupInfo> GetClientMode() => new List<IBackupInfo> { new EnvironmentProvider.Base.BackupInfo { ProgId = "1", FileVersion = 2, ProgramVersion = "1.9.70.0", ProgramName = "P1" } };
            public IEnvProviderConnector GetEnvProviderCoreClass() => this;
        }

        /// <summary>
        /// The MDP and statement-before-release data managers choose their records as the GTD one:
        /// a record left out (SetFilter false) stays out until the filter is set up again without a
        /// date window, which chooses every listed record.
        /// </summary>
        [TestMethod]
        public void MdpAndStatementDTFiltersChooseListedRecords()
        {
            var mdp = new sdoc_lib.Models.MDP.DataManager("Server=127.0.0.1,1;Database=x;User Id=u;Password=p", 3);
            var rows = new List<sdoc_lib.Models.MDP.MDP> { new sdoc_lib.Models.MDP.MDP { ID = Guid.NewGuid() }, new sdoc_lib.Models.MDP.MDP { ID = Guid.NewGuid() } };
            // The filter is run over this in-memory list of two records.
            mdp.Filter.List = rows;
            mdp.InitFilter(null);
            // SetFilter with false deselects only the listed record.
            mdp.SetFilter(new List<object> { rows[0] }, false);
            Assert.IsFalse(rows[0].IsSelected);
            Assert.IsTrue(rows[1].IsSelected);
            // InitFilter with an empty array selects every listed record again.
            mdp.InitFilter(new object[0]);
            Assert.IsTrue(rows.All(r => r.IsSelected));

            var statements = new sdoc_lib.Models.StatementDT.DataManager("Server=127.0.0.1,1;Database=x;User Id=u;Password=p", 0);
            var statement = new sdoc_lib.Models.StatementDT.StatementDT { ID = Guid.NewGuid() };
            statements.Filter.List = new List<sdoc_lib.Models.StatementDT.StatementDT> { statement };
            // SetFilter with true selects the listed record.
            statements.SetFilter(new List<object> { statement }, true);
            Assert.IsTrue(statement.IsSelected);
            statements.SetFilter(new List<object> { statement }, false);
            // After the record has been deselected, InitFilter(null) selects it again.
            statements.InitFilter(null);
            Assert.IsTrue(statement.IsSelected);
        }

        /// <summary>
        /// An act row whose UserID is null (the column allows it) loads with no user.
        /// </summary>
        [TestMethod]
        public void ActDocWithoutUserLoads()
        {
            // The columns match the ActDoc members being loaded.
            var table = new System.Data.DataTable();
            table.Columns.Add("ID", typeof(Guid));
            table.Columns.Add("CreateDate", typeof(DateTime));
            table.Columns.Add("UserID", typeof(Guid));
            table.Columns.Add("IsInvoice", typeof(bool));
            table.Columns.Add("IsReport", typeof(bool));
            Guid id = Guid.NewGuid();
            // UserID is DBNull, which has to come back as a null UserID.
            table.Rows.Add(id, DateTime.Today, DBNull.Value, false, false);

            // DataContext is reached by reflection, as the tests don't reference System.Data.Linq.
            object context = Activator.CreateInstance(typeof(sdoc_lib.Models.CASH.DataModelDataContext), (System.Data.IDbConnection)new OpenConnection());
            using ((IDisposable)context)
            {
                // The Translate overload that takes a Type and a DbDataReader is picked explicitly
                // by its parameter types.
                var translate = context.GetType().GetMethod("Translate", new[] { typeof(Type), typeof(System.Data.Common.DbDataReader) });
                var acts = ((System.Collections.IEnumerable)translate.Invoke(context, new object[] { typeof(sdoc_lib.Models.CASH.ActDoc), table.CreateDataReader() }))
                    .Cast<sdoc_lib.Models.CASH.ActDoc>().ToList();
                Assert.AreEqual(id, acts.Single().ID);
                Assert.IsNull(acts.Single().UserID);
            }
        }

        /// <summary>An always open connection that names a SQL Server 2014, so no server is needed.</summary>
        private class OpenConnection : System.Data.Common.DbConnection
        {
            public override string ConnectionString { get; set; } = "";
            public override string Database => "x";
            public override string DataSource => "x";
            /// <summary>
            /// The reported server version is 12.00.2000.
            /// </summary>
            public override string ServerVersion => "12.00.2000";
            public override System.Data.ConnectionState State => System.Data.ConnectionState.Open;
            public override void ChangeDatabase(string databaseName) { }
            public override void Close() { }
            public override void Open() { }
            protected override System.Data.Common.DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel) => throw new NotSupportedException();
            /// <summary>
            /// Transactions are not supported; commands are created as plain SqlCommand objects.
            /// </summary>
            protected override System.Data.Common.DbCommand CreateDbCommand() => new System.Data.SqlClient.SqlCommand();
        }
    }
}
