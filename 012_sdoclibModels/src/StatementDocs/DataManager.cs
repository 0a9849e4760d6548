/*
 * Copies statement-document rows between a SQL Server table and a folder holding one JSON file per
 * row, acting as one model provider for a single document type. GetSqlData stores a creation-date
 * range and counts the matching rows, and SerializeToJson relies on that stored range and count to
 * page through the same query and write the files. GetJsonData counts the files in the model's
 * folder. Deserialize reads the files back in batches of 100, moves each record to a new owner ID,
 * inserts or replaces rows, and adds missing user rows. The export and import methods each open a
 * fresh LINQ to SQL context from the stored connection string and dispose it before returning. The
 * mapped context and entity classes for dbo.StatementDocs come last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Linq.Mapping;
using System.IO;
using System.Linq;
using System.Text;
using Isdoc_lib;
using static Isdoc_lib.ExClasses;
using Ionic.Zip;
using sdoc_lib.Models.USERS;
using System.Data.Linq;

namespace sdoc_lib.Models.StatementDocs
{
    /// <summary>
    /// Provider for one statement-document type. The documentType given to the constructor picks
    /// the folder name, the display name and the DocType value that every query filters on.
    /// </summary>
    public class DataManager : IModelProvider
    {
        /// <summary>
        /// Each export or import method replaces this with a new context and disposes it before
        /// returning, so it is not usable between calls.
        /// </summary>
        public DataModelDataContext Context;
        /// <summary>
        /// Reported as the model type by GetSqlData, GetJsonData and GetModelType.
        /// </summary>
        private const int ModelType = 1;
        /// <summary>
        /// Used both as the subfolder name under the JSON root and as the model name returned by
        /// SerializeToJson. DocType 0 gives "StatementDocs", 1 gives "StatementDocs1", and any
        /// other value gives an empty string.
        /// </summary>
        public string ModelName
        {
            get
            {
                switch (DocType)
                {
                    case 0:
                        return "StatementDocs";
                    case 1:
                        return "StatementDocs1";
                    default:
                        return "";
                }
            }
        }

        public string Name => HumanName;

        /// <summary>
        /// These four expose the live per-user counter dictionaries, keyed by SqlUserName.
        /// Deserialize clears and refills them, so a caller holding a reference sees the counts of
        /// the latest import.
        /// </summary>
        public Dictionary<string, int> DeserializeCount => deserializeCount;
        public Dictionary<string, int> DeserializeInserted => deserializeInserted;
        public Dictionary<string, int> DeserializeUpdated => deserializeUpdated;
        public Dictionary<string, int> DeserializeSkiped => deserializeSkiped;
        
        /// <summary>
        /// Row count found by GetSqlData. SerializeToJson stops paging once its offset reaches this
        /// value, so GetSqlData must succeed first.
        /// </summary>
        private int _docCount;
        /// <summary>
        /// Holds the current export page. It is cleared before each query, so a failed query leaves
        /// it empty and no files are written for that page.
        /// </summary>
        private List<Models.StatementDocs.StatementDocs> _lstSqlStatementDocs = new List<Models.StatementDocs.StatementDocs>();
        /// <summary>
        /// Buffer for one import batch of at most 100 records. Records are removed as they are
        /// written and the buffer is cleared after each batch.
        /// </summary>
        private List<Models.StatementDocs.StatementDocs> _lstJsonStatementDocs = new List<Models.StatementDocs.StatementDocs>();
        /// <summary>
        /// SerializeToJson appends two text entries for each page it gives up on. GetExportReport
        /// hands this list out, and nothing here clears it.
        /// </summary>
        private List<string> _lstFailedStatementDocsDescr = new List<string>();
        /// <summary>
        /// Creation-date range for export. It starts as the widest DateTime range and is replaced
        /// and clamped by GetSqlData.
        /// </summary>
        private DateTime _bd = System.DateTime.MinValue;
        private DateTime _ed = DateTime.MaxValue;
        /// <summary>
        /// Export page size. It starts at 100 and is set to 1 after any failed query, and it stays
        /// at 1 for the rest of this instance's life.
        /// </summary>
        private int Part = 100;
        /// <summary>
        /// Matched against StatementDocs.DocType in the count and export queries.
        /// </summary>
        public int DocType;

        /// <summary>
        /// Display name. The constructor overwrites it for document types 0 and 1, and any other
        /// type keeps this default.
        /// </summary>
        public string HumanName = "Заявление (решение КТС №263)";
        public string ThisConnectionString = "";
        /// <summary>
        /// Number of pages skipped in the last SerializeToJson run. GetExportReport subtracts it
        /// from the total to get the success count.
        /// </summary>
        public int CrashRecords = 0;

        private Dictionary<string, int> deserializeCount = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();

        /// <summary>
        /// Keeps only the connection string and the type-derived names. The context made here is
        /// disposed at once, and each later operation builds its own.
        /// </summary>
        public DataManager(string connectionString, int documentType)
        {
            ThisConnectionString = connectionString;
            Context = new DataModelDataContext(connectionString);            
            Context.CommandTimeout = 300;
            InitializeDocumentNames(documentType);
            Context.Dispose();
        }

        /// <summary>
        /// Sets the display name for types 0 and 1, then stores the type that ModelName and the
        /// queries read.
        /// </summary>
        private void InitializeDocumentNames(int documentType)
        {
            switch (documentType)
            {
                case 0:
                    HumanName = "Заявления (решение КТС №263)";
                    break;
                case 1:
                    HumanName = "Заявления (решение КТС №263 шаблоны)";
                    break;
            }

            DocType = documentType;
        }

        /// <summary>
        /// Expects exactly two DateTime parameters, the begin and end of the range. With any other
        /// parameter set it returns null and leaves the stored range unchanged. On success it
        /// returns a selected ModelsInfo that points back to this provider and carries the row
        /// count.
        /// </summary>
        public IModelsInfo GetSqlData(object[] parameters)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            if (parameters.Count() == 2 && parameters[0] is DateTime && parameters[1] is DateTime)
            {
                _bd = (DateTime) parameters[0];
                _ed = (DateTime) parameters[1];                
                var slModelInfo = new ModelsInfo { ModelType = ModelType, ModelName = ModelName, HumanName = HumanName, IsSelected = true, ModelAccess = this };
                // A begin date outside 1800-01-01..2079-06-06 on either side is reset to
                // 1800-01-01. For example, DateTime.MinValue becomes 1800-01-01, and so does a
                // begin date in the year 2100.
                if (this._bd < Convert.ToDateTime("1800-01-01", System.Globalization.CultureInfo.InvariantCulture) || this._bd > Convert.ToDateTime("2079-06-06", System.Globalization.CultureInfo.InvariantCulture))
                {
                    _bd = Convert.ToDateTime("1800-01-01", System.Globalization.CultureInfo.InvariantCulture);
                }

                // An end date outside the same bounds is always reset to 2079-06-06. For example,
                // DateTime.MaxValue, and equally a date in the year 1700, both become 2079-06-06.
                if (this._ed < Convert.ToDateTime("1800-01-01", System.Globalization.CultureInfo.InvariantCulture) || this._ed > Convert.ToDateTime("2079-06-06", System.Globalization.CultureInfo.InvariantCulture))
                {
                    _ed = Convert.ToDateTime("2079-06-06", System.Globalization.CultureInfo.InvariantCulture);
                }

                // The range is inclusive and compares only the date part of CreateDate with the
                // stored bounds. With _ed = 2020-05-10 15:00, a row created at 2020-05-10 09:00
                // has a date of 2020-05-10 00:00 and is counted. The result is kept in _docCount
                // for SerializeToJson.
                _docCount = slModelInfo.Count = Context.StatementDocs.Count(s =>s.DocType == DocType && this._bd <= s.CreateDate.Date && s.CreateDate.Date <= this._ed);
                Context.Dispose();
                return slModelInfo;
            }
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Returns the owner IDs of the exported rows, one entry per row with repeats kept,
        /// together with ModelName. A null jsonFolderPath returns an empty list without touching
        /// the disk.
        /// </summary>
        public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
        {
            Context = new DataModelDataContext(ThisConnectionString);            
            Context.CommandTimeout = 300;
            // The counter is reset here, so GetExportReport reflects only this run. The flag lets
            // the first failure pass as a retry signal only.
            CrashRecords = 0;
            var _takeRecord = true;
            /// <summary>
            /// Действие:Возвращение списка идентификаторов экспортируемых пользователей и имени модели.
            /// </summary>
            List<Guid> userIdList = new List<Guid> { };

            /// <summary>
            /// Действие: Поэтапная выборка _docCount записей и сериализация их в JSON
            /// </summary>
            int skipCount = 0;
            if (jsonFolderPath == null)
            {
                Context.Dispose();
                return new Tuple<List<Guid>, string>(userIdList, ModelName);
            }
            // The model's subfolder is deleted and recreated, so files from a previous export are
            // removed. This also lets FileMode.CreateNew below succeed.
            jsonFolderPath += @"\" + ModelName;
            if (Directory.Exists(jsonFolderPath))
                Directory.Delete(jsonFolderPath, true);
            Directory.CreateDirectory(jsonFolderPath);

            // Pages follow the stored count. With _docCount = 250 and Part = 100, skipCount goes
            // 0, 100, 200, 300, giving three queries and progress steps of 100, 100 and 50.
            while (skipCount < this._docCount)
            {
                _lstSqlStatementDocs.Clear();
                try
                {
                    // Re-runs the same filter that GetSqlData counted with, taking Part rows from
                    // the current offset.
                    _lstSqlStatementDocs = Context.StatementDocs.Where(s =>s.DocType == DocType && this._bd <= s.CreateDate.Date && s.CreateDate.Date <= this._ed).Skip(skipCount).Take(Part).ToList();
                    // Advances progress by the number of rows this page should hold: Part, or
                    // whatever is left if that is smaller.
                    ProgressManager.Instance().UpdatePercentage(this._docCount - skipCount >= Part ? Part : this._docCount - skipCount);
                    skipCount += Part;
                }
                catch (Exception ex)
                {
                    // The first failure only sets the flag and Part = 1 while skipCount stays put,
                    // so the same position is retried one row at a time. Each later failure
                    // records the query and the error text, counts a crash, advances progress, and
                    // moves skipCount past that single row.
                    if (!_takeRecord)
                    {
                        _lstFailedStatementDocsDescr.Add("Нарушена интегральность при выполнении выражения '_lstSqlStatementDocs = Context.StatementDocs.Where(s.DocType == DocType && s =>_bd <= s.CreateDate.Date &&s.CreateDate.Date <= _ed).Skip(skipCount).Take(Part).ToList()'." + "\r\nГде DocTypeID: " + this.DocType + ", _bd: " + this._bd.ToShortDateString() + ", _ed: " + this._ed.ToShortDateString() + ", skipCount: '" + skipCount + "', Part: '" + Part + "'.");
                        _lstFailedStatementDocsDescr.Add("Описание ошибки:\r\n" + ex.Message + "\r\n" + (ex?.InnerException?.Message ?? string.Empty));
						CrashRecords++;
                        ProgressManager.Instance().UpdatePercentage(this._docCount - skipCount >= Part ? Part : this._docCount - skipCount);
                        skipCount += Part;
                    }
                    else
                        _takeRecord = false;
                    Part = 1;
                }

                // For each fetched row, its owner is recorded and a file named "_" plus the row ID
                // plus ".JSON" is created in the model folder. CreateNew throws if that file
                // already exists.
                foreach (var statementDTSql in _lstSqlStatementDocs)
                {
                    userIdList.Add(statementDTSql.UserID);
                    using (var fs = File.Open(jsonFolderPath + @"\_" + statementDTSql.ID.ToString() + ".JSON", FileMode.CreateNew))
                    using (var sw = new StreamWriter(fs))
                    using (
                        var jsonWriter = new Newtonsoft.Json.JsonTextWriter(sw)
                        {
                            Formatting = Newtonsoft.Json.Formatting.Indented
                        }
                    )
                    {
                        var ser = new Newtonsoft.Json.JsonSerializer();
                        // Writes the entity's public properties as indented JSON. Deserialize
                        // later reads this back into the same type.
                        ser.Serialize(jsonWriter, statementDTSql);
                    }
                }
            }
            Context.Dispose();
            return new Tuple<List<Guid>, string>(userIdList, ModelName);
        }



        /// <summary>
        /// Counts every file in the model's subfolder, whatever its extension. Deserialize uses
        /// that count as its batch limit. With a null path, Count keeps its default.
        /// </summary>
        public IModelsInfo GetJsonData(string jsonFolderPath)
        {
            var modelInfo = new ModelsInfo();

            if (jsonFolderPath != null)
            {
                modelInfo.Count = Directory.GetFiles(jsonFolderPath + "\\" + ModelName + "\\").Count();
            }

            modelInfo.ModelType = ModelType;
            modelInfo.HumanName = HumanName;
            modelInfo.ModelName = ModelName;
            modelInfo.IsSelected = true;
            modelInfo.ModelAccess = this;

            return modelInfo;
        }

        /// <summary>
        /// Moves a record to another owner. The old UserID must still be in place while the search
        /// strings are built, so it is assigned last. Each "&lt;UserID&gt;old&lt;/UserID&gt;" in
        /// the XML is replaced in both the lowercase form and the uppercase form, since
        /// Guid.ToString yields lowercase. XmlCRC is then recomputed over the rewritten XML so the
        /// checksum matches it.
        /// </summary>
        private void ChangeUser(Models.StatementDocs.StatementDocs statementDT, Guid newId)
        {
            var xmlProp = new StringBuilder(statementDT.XmlProperties);
            var oldIdLower = String.Format("<UserID>{0}</UserID>", statementDT.UserID.ToString());
            var oldIdUpper = String.Format("<UserID>{0}</UserID>", statementDT.UserID.ToString().ToUpper());
            var newIdString = String.Format("<UserID>{0}</UserID>", newId.ToString());
            statementDT.XmlProperties = xmlProp.Replace(oldIdLower, newIdString).Replace(oldIdUpper, newIdString).ToString();
            statementDT.XmlCRC = CRC32.CRC(statementDT.XmlProperties);
            statementDT.UserID = newId;
        }

        /// <summary>
        /// Expects five parameters: folder root, extended users, users, model info and a wipe flag.
        /// With any other parameter set nothing is imported. The method returns null in every case,
        /// and its results are reported through the counter dictionaries.
        /// </summary>
        public object[] Deserialize(object[] parameters)
        {
            // The counters are reset before the parameters are checked, so even a rejected call
            // leaves them empty.
            deserializeCount.Clear();
            deserializeInserted.Clear();
            deserializeUpdated.Clear();
            deserializeSkiped.Clear();
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            if (parameters.Count() == 5 && parameters[0] is string && parameters[1] is List<IUsersExtendedModel> && parameters[2] is List<IUsers> && parameters[3] is IModelsInfo && parameters[4] is bool)
            {
                var jsonFolderPath = (string)parameters[0];
                var lstExUsers = (List<IUsersExtendedModel>)parameters[1];
                var users = (List<IUsers>)parameters[2];
                var modelsInfo = (IModelsInfo)parameters[3];
                var wipeUserHistory = (bool)parameters[4];
                // Batches are taken by position in this array, so the file order returned by
                // Directory.GetFiles decides which records fall into each batch.
                var files = Directory.GetFiles(jsonFolderPath + "\\" + ModelName + "\\");
                // Offset of the next batch into the file array. It advances by 100 per batch.
                var i = 0; // счетчик пропуска записей
                var usersMgr = new sdoc_lib.Models.USERS.DataManager(ThisConnectionString);
                // The list returned from AddAndNewSqlUsers replaces the caller's list. Only that
                // returned list is used below to match names and to build new user rows.
                users = usersMgr.AddAndNewSqlUsers(users);
                
                // Gives each extended user the Id of the user whose Name equals its SqlUserName.
                // If several users match, the last one wins. If none matches, NewId keeps whatever
                // value it already had.
                foreach (var eu in lstExUsers)
                {
                    foreach (var u in users)
                    {
                        if (eu.SqlUserName == u.Name)
                        {
                            eu.NewId = u.Id;
                        }
                    }                    
                }
                
                // Creates zeroed counters once per distinct SqlUserName, so extended users that
                // share a name add into the same counters.
                foreach (var eu in lstExUsers)
                {
                    if (!deserializeCount.ContainsKey(eu.SqlUserName))
                    {
                        deserializeCount.Add(eu.SqlUserName, 0);
                        deserializeInserted.Add(eu.SqlUserName,0);
                        deserializeUpdated.Add(eu.SqlUserName, 0);
                        deserializeSkiped.Add(eu.SqlUserName, 0);
                    }                        
                }
                
                // выбираем порцию записей
                while (i < modelsInfo.Count)
                {
                    // One batch per pass while i is below the count from GetJsonData. With 230
                    // files, i goes 0, 100, 200, and the last batch holds 30 files.
                    foreach (var fn in files.Skip(i).Take(100).ToList())
                    {
                        using (var fs = File.Open(fn, FileMode.Open))
                        using (var sr = new StreamReader(fs))
                        using (
                            var jsonReader = new Newtonsoft.Json.JsonTextReader(sr)
                        )
                        {
                            var serializer = new Newtonsoft.Json.JsonSerializer();
                            // The record is read into the entity type. The as cast yields null if
                            // the result is not a StatementDocs.
                            _lstJsonStatementDocs.Add(serializer.Deserialize(jsonReader, typeof(Models.StatementDocs.StatementDocs)) as Models.StatementDocs.StatementDocs);
                        }
                    }
                    // Each extended user takes the buffered records whose UserID equals its old Id
                    // from the JSON. Records whose owner matches no extended user stay in the
                    // buffer until it is cleared and are never written.
                    foreach (var exUser in lstExUsers)
                    {
                        var isChanged = false;
                        if (exUser == null) continue;
                        var id = exUser.Id;
                        var userStatements = _lstJsonStatementDocs.Where(s => s.UserID == id).ToList();
                        deserializeCount[exUser.SqlUserName] = deserializeCount[exUser.SqlUserName] + userStatements.Count;
                        foreach (var statementDT in userStatements)
                        {
                            // Looks up an existing row with the same primary key in the database.
                            var dupe = Context.StatementDocs.FirstOrDefault(s => s.ID == statementDT.ID);
                            // When wiping, any existing row is deleted and submitted before the
                            // remapped record is inserted, and the record counts as updated;
                            // otherwise it counts as inserted. The separate submits keep the
                            // delete and the insert of the same key out of one batch.
                            if (wipeUserHistory)
                            {
                                ChangeUser(statementDT, exUser.NewId);
                                if (dupe != null)
                                {
                                    Context.StatementDocs.DeleteOnSubmit(dupe);
                                    Context.SubmitChanges();
                                    deserializeUpdated[exUser.SqlUserName]++;
                                }
                                else
                                {
                                    deserializeInserted[exUser.SqlUserName]++;
                                }

                                Context.StatementDocs.InsertOnSubmit(statementDT);
                                Context.SubmitChanges();
                                isChanged = true;
                            }
                            else
                            {
                                // Without wiping, existing rows are left as they are and counted
                                // as skipped, and only IDs not yet in the table are remapped and
                                // inserted.
                                if (dupe == null)
                                {
                                    ChangeUser(statementDT, exUser.NewId);
                                    Context.StatementDocs.InsertOnSubmit(statementDT);
                                    Context.SubmitChanges();
                                    isChanged = true;
                                    deserializeInserted[exUser.SqlUserName]++;
                                }
                                else
                                {
                                    deserializeSkiped[exUser.SqlUserName]++;
                                }                                
                            }
                            // Taken out of the buffer so a later extended user with the same old
                            // Id does not process it again.
                            _lstJsonStatementDocs.Remove(statementDT);
                        }
                        
                        
                        // After an extended user's records are done, a user row is added only if
                        // at least one record was written for it and the users table has no row
                        // with that user's name. users.First throws InvalidOperationException when
                        // no user has this NewId.
                        if (usersMgr.Context.Users.FirstOrDefault(j => j.name == users.First(s => s.Id == exUser.NewId).Name) == null)
                        {
                            if (isChanged)
                            {
                                var user = users.First(s => s.Id == exUser.NewId);
                                usersMgr.Context.Users.InsertOnSubmit(new Models.USERS.Users
                                {
                                    Comment = user.Comment,
                                    blocked = user.Blocked,
                                    ID = user.Id,
                                    Login = user.Login,
                                    name = user.Name,
                                    Parameters = user.Parameters,
                                    RoleId = user.RoleId,
                                    password = user.Password,
                                    version = user.Version,
                                    IsRemote = user.IsRemote
                                });
                                usersMgr.Context.SubmitChanges();
                            }
                        }
                    }
                    // Unmatched records are dropped here so the next batch starts with an empty
                    // buffer.
                    _lstJsonStatementDocs.Clear();

                    // Advances progress by the batch size, or by the remaining count for the last
                    // batch, for example 30 out of 230.
                    ProgressManager.Instance().UpdatePercentage(modelsInfo.Count - i >= 100 ? 100 : modelsInfo.Count - i);
                    i += 100;
                }
            }
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Same constant that the ModelsInfo objects carry.
        /// </summary>
        public int GetModelType()
        {
            return ModelType;
        }

        /// <summary>
        /// Fills the export report from the last SerializeToJson run. The success count is the
        /// stored total minus the pages given up on, which after the first failure are single rows.
        /// </summary>
        public void GetExportReport(IModelsInfo modelsInfo)
        {
            modelsInfo.ErrorCount = CrashRecords;
            modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
            modelsInfo.FailedEntriesErrorDescriptionList = _lstFailedStatementDocsDescr;
        }

        public Filter Filter { get ; set ; }
        public void InitFilter(object[] parameters)
        {
            throw new NotImplementedException();
        }
        public void SetFilter(List<object> list, bool ismart)
        {
            throw new NotImplementedException();
        }
    }

    [global::System.Data.Linq.Mapping.DatabaseAttribute(Name = "broker_ts")]
    public partial class DataModelDataContext : System.Data.Linq.DataContext
    {

        /// <summary>
        /// One attribute-based mapping source shared by every context built with the constructors
        /// that do not take one. It reads the Table and Column attributes on the entity class
        /// below.
        /// </summary>
        private static MappingSource mappingSource = new AttributeMappingSource();

        #region Extensibility Method Definitions
        /// <summary>
        /// Partial hook. If no implementing part exists, the language removes the calls to it.
        /// </summary>
        partial void OnCreated();
        #endregion

        #region Конструкторы
        /// <summary>
        /// Takes its connection string from the application settings. DataManager always passes its
        /// own string instead.
        /// </summary>
        public DataModelDataContext() :
                base(global::sdoc_lib.Properties.Settings.Default.broker_tsConnectionString2, mappingSource)
        {
            OnCreated();
        }

        /// <summary>
        /// The constructor DataManager uses for every operation.
        /// </summary>
        public DataModelDataContext(string connection) :
                base(connection, mappingSource)
        {
            OnCreated();
        }

        public DataModelDataContext(System.Data.IDbConnection connection) :
                base(connection, mappingSource)
        {
            OnCreated();
        }

        public DataModelDataContext(string connection, MappingSource mappingSource) :
                base(connection, mappingSource)
        {
            OnCreated();
        }

        public DataModelDataContext(System.Data.IDbConnection connection, MappingSource mappingSource) :
                base(connection, mappingSource)
        {
            OnCreated();
        }
        #endregion

        /// <summary>
        /// Queryable table of statement documents. Every count, page, lookup, insert and delete in
        /// DataManager goes through it.
        /// </summary>
        public System.Data.Linq.Table<global::sdoc_lib.Models.StatementDocs.StatementDocs> StatementDocs
        {
            get
            {
                return this.GetTable<global::sdoc_lib.Models.StatementDocs.StatementDocs>();
            }
        }
    }

    //----------------------------------------------------------
    //сущность Заведая для слинка запроса
    //----------------------------------------------------------
    [global::System.Data.Linq.Mapping.TableAttribute(Name = "dbo.StatementDocs")]
    public partial class StatementDocs: System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// A single shared argument with an empty property name, sent with every PropertyChanging
        /// notification instead of a new object each time.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

        /// <summary>
        /// Backing fields for the mapped columns. The Column attributes below name them as Storage,
        /// so they are read and written directly when rows are loaded.
        /// </summary>
        private global::System.Guid _ID;

        private System.DateTime _CreateDate;

        private string _XmlProperties;

        private System.DateTime _StatementDate;

        private string _Number;

        private int _DocType;

        private string _Proc;

        private string _Sender;

        private string _Receiver;

        private System.Nullable<decimal> _TotalCustomsCost;

        private int _CountGoods;

        private string _Comment;

        private bool _IsDeleted;

        private System.Nullable<System.DateTime> _DeleteDate;

        private System.Nullable<long> _XmlCRC;

        private global::System.Guid _UserID;

        #region Extensibility Method Definitions
        partial void OnCreated();
        partial void OnIDChanging(System.Guid value);
        partial void OnIDChanged();
        partial void OnCreateDateChanging(System.DateTime value);
        partial void OnCreateDateChanged();
        partial void OnXmlPropertiesChanging(string value);
        partial void OnXmlPropertiesChanged();
        partial void OnStatementDateChanging(System.DateTime value);
        partial void OnStatementDateChanged();
        partial void OnNumberChanging(string value);
        partial void OnNumberChanged();
        partial void OnDocTypeChanging(int value);
        partial void OnDocTypeChanged();
        partial void OnProcChanging(string value);
        partial void OnProcChanged();
        partial void OnSenderChanging(string value);
        partial void OnSenderChanged();
        partial void OnReceiverChanging(string value);
        partial void OnReceiverChanged();
        partial void OnTotalCustomsCostChanging(System.Nullable<decimal> value);
        partial void OnTotalCustomsCostChanged();
        partial void OnCountGoodsChanging(int value);
        partial void OnCountGoodsChanged();
        partial void OnCommentChanging(string value);
        partial void OnCommentChanged();
        partial void OnIsDeletedChanging(bool value);
        partial void OnIsDeletedChanged();
        partial void OnDeleteDateChanging(System.Nullable<System.DateTime> value);
        partial void OnDeleteDateChanged();
        partial void OnXmlCRCChanging(System.Nullable<long> value);
        partial void OnXmlCRCChanged();
        partial void OnUserIDChanging(System.Guid value);
        partial void OnUserIDChanged();
        #endregion

        public StatementDocs()
        {
            OnCreated();
        }

        /// <summary>
        /// Primary key. Export names each file after it and import finds existing rows by it. Each
        /// setter here acts only on a real change: it runs the partial hook, raises
        /// PropertyChanging, stores the value, raises PropertyChanged and runs the second hook, so
        /// assigning an equal value raises nothing.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ID", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true)]
        public global::System.Guid ID
        {
            get{return this._ID;}
            set
            {
                if ((this._ID != value))
                {
                    this.OnIDChanging(value);
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                    this.OnIDChanged();
                }
            }
        }

        /// <summary>
        /// Only the date part of this column is compared with the export range.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CreateDate", DbType = "DateTime NOT NULL")]
        public System.DateTime CreateDate
        {
            get{return this._CreateDate;}
            set
            {
                if ((this._CreateDate != value))
                {
                    this.OnCreateDateChanging(value);
                    this.SendPropertyChanging();
                    this._CreateDate = value;
                    this.SendPropertyChanged("CreateDate");
                    this.OnCreateDateChanged();
                }
            }
        }

        /// <summary>
        /// Excluded from update-conflict checks by UpdateCheck.Never. ChangeUser rewrites the owner
        /// ID inside this XML text.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_XmlProperties", DbType = "Xml", UpdateCheck = global::System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string XmlProperties
        {
            get{return this._XmlProperties;}
            set
            {
                if ((this._XmlProperties != value))
                {
                    this.OnXmlPropertiesChanging(value);
                    this.SendPropertyChanging();
                    this._XmlProperties = value;
                    this.SendPropertyChanged("XmlProperties");
                    this.OnXmlPropertiesChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_StatementDate", DbType = "DateTime NOT NULL")]
        public System.DateTime StatementDate
        {
            get{return this._StatementDate;}
            set
            {
                if ((this._StatementDate != value))
                {
                    this.OnStatementDateChanging(value);
                    this.SendPropertyChanging();
                    this._StatementDate = value;
                    this.SendPropertyChanged("StatementDate");
                    this.OnStatementDateChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Number", DbType = "NVarChar(20)")]
        public string Number
        {
            get{return this._Number;}
            set
            {
                if ((this._Number != value))
                {
                    this.OnNumberChanging(value);
                    this.SendPropertyChanging();
                    this._Number = value;
                    this.SendPropertyChanged("Number");
                    this.OnNumberChanged();
                }
            }
        }

        /// <summary>
        /// Separates the document types that share this table. Each DataManager filters on its own
        /// value.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DocType", DbType = "Int NOT NULL")]
        public int DocType
        {
            get{return this._DocType;}
            set
            {
                if ((this._DocType != value))
                {
                    this.OnDocTypeChanging(value);
                    this.SendPropertyChanging();
                    this._DocType = value;
                    this.SendPropertyChanged("DocType");
                    this.OnDocTypeChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Proc", DbType = "NChar(200)")]
        public string Proc
        {
            get { return this._Proc; }
            set
            {
                if ((this._Proc != value))
                {
                    this.OnProcChanging(value);
                    this.SendPropertyChanging();
                    this._Proc = value;
                    this.SendPropertyChanged("Proc");
                    this.OnProcChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Sender", DbType = "NVarChar(1500)")]
        public string Sender
        {
            get{return this._Sender;}
            set
            {
                if ((this._Sender != value))
                {
                    this.OnSenderChanging(value);
                    this.SendPropertyChanging();
                    this._Sender = value;
                    this.SendPropertyChanged("Sender");
                    this.OnSenderChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Receiver", DbType = "NVarChar(1500)")]
        public string Receiver
        {
            get{return this._Receiver;}
            set
            {
                if ((this._Receiver != value))
                {
                    this.OnReceiverChanging(value);
                    this.SendPropertyChanging();
                    this._Receiver = value;
                    this.SendPropertyChanged("Receiver");
                    this.OnReceiverChanged();
                }
            }
        }

        /// <summary>
        /// Stored as Decimal(24,2) and may be null.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_TotalCustomsCost", DbType = "Decimal(24,2)")]
        public System.Nullable<decimal> TotalCustomsCost
        {
            get{return this._TotalCustomsCost;}
            set
            {
                if ((this._TotalCustomsCost != value))
                {
                    this.OnTotalCustomsCostChanging(value);
                    this.SendPropertyChanging();
                    this._TotalCustomsCost = value;
                    this.SendPropertyChanged("TotalCustomsCost");
                    this.OnTotalCustomsCostChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CountGoods", DbType = "Int NOT NULL")]
        public int CountGoods
        {
            get{return this._CountGoods;}
            set
            {
                if ((this._CountGoods != value))
                {
                    this.OnCountGoodsChanging(value);
                    this.SendPropertyChanging();
                    this._CountGoods = value;
                    this.SendPropertyChanged("CountGoods");
                    this.OnCountGoodsChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comment", DbType="NVarChar(2000)")]
        public string Comment
        {
            get
            {
                return this._Comment;
            }
            set
            {
                if ((this._Comment != value))
                {
                    this.OnCommentChanging(value);
                    this.SendPropertyChanging();
                    this._Comment = value;
                    this.SendPropertyChanged("Comment");
                    this.OnCommentChanged();
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_IsDeleted", DbType = "Bit NOT NULL")]
        public bool IsDeleted
        {
            get{return this._IsDeleted;}
            set
            {
                if ((this._IsDeleted != value))
                {
                    this.OnIsDeletedChanging(value);
                    this.SendPropertyChanging();
                    this._IsDeleted = value;
                    this.SendPropertyChanged("IsDeleted");
                    this.OnIsDeletedChanged();
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DeleteDate", DbType = "DateTime")]
        public System.Nullable<System.DateTime> DeleteDate
        {
            get { return this._DeleteDate; }
            set
            {
                if ((this._DeleteDate != value))
                {
                    this.OnDeleteDateChanging(value);
                    this.SendPropertyChanging();
                    this._DeleteDate = value;
                    this.SendPropertyChanged("DeleteDate");
                    this.OnDeleteDateChanged();
                }
            }
        }

        /// <summary>
        /// Checksum of XmlProperties. ChangeUser recomputes it whenever it rewrites the XML.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_XmlCRC", DbType = "BigInt")]
        public System.Nullable<long> XmlCRC
        {
            get{return this._XmlCRC;}
            set
            {
                if ((this._XmlCRC != value))
                {
                    this.OnXmlCRCChanging(value);
                    this.SendPropertyChanging();
                    this._XmlCRC = value;
                    this.SendPropertyChanged("XmlCRC");
                    this.OnXmlCRCChanged();
                }
            }
        }

        /// <summary>
        /// Owner of the document. Export collects it, and import matches it against an extended
        /// user's Id before ChangeUser replaces it with NewId.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_UserID", DbType = "UniqueIdentifier NOT NULL")]
        public global::System.Guid UserID
        {
            get{return this._UserID;}
            set
            {
                if ((this._UserID != value))
                {
                    this.OnUserIDChanging(value);
                    this.SendPropertyChanging();
                    this._UserID = value;
                    this.SendPropertyChanged("UserID");
                    this.OnUserIDChanged();
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised before a stored value changes, so a LINQ to SQL context that tracks this entity
        /// can capture the original values first.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// Raised after a value is stored, with the name of the changed property.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
