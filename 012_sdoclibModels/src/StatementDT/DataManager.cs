/*
 * Copies statements of one document type between a database table and a folder of JSON files,
 * through the IModelProvider members. GetSqlData counts the rows in a creation-date window and
 * keeps that count, and SerializeToJson uses it as the bound while it pages the rows out, one file
 * per statement, into a subfolder named by ModelName. Deserialize reads those files back in pages
 * of 100, maps each file's author to a user id in the target database, rewrites that id inside the
 * XML payload, and inserts or replaces the rows. InitFilter and SetFilter fill and tick a list in
 * Filter that narrows both the count and the export. Progress goes to ProgressManager, and export
 * failures are reported through GetExportReport.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Globalization;
using Isdoc_lib;
using static Isdoc_lib.ExClasses;
using Newtonsoft.Json;
using sdoc_lib.Models.USERS;

namespace sdoc_lib.Models.StatementDT
{
    /// <summary>
    /// Holds state between calls, so one instance serves a whole export or import run: the date
    /// window and row count from GetSqlData feed SerializeToJson, and the failure log from
    /// SerializeToJson feeds GetExportReport.
    /// </summary>
    public class DataManager : IModelProvider
    {
        #region Фиалды

        /// <summary>
        /// Each data method creates a fresh context here and disposes it before returning, so a
        /// context never carries tracked entities from one call into the next.
        /// </summary>
        public DataModelDataContext Context;
        /// <summary>
        /// Returned as ModelsInfo.ModelType and by GetModelType.
        /// </summary>
        private const int ModelType = 1;
        /// <summary>
        /// Set only by GetSqlData. It is the loop bound in SerializeToJson, so an export run before
        /// GetSqlData finds the initial zero and writes no files.
        /// </summary>
        private int _docCount;

        /// <summary>
        /// Holds the current page of rows in SerializeToJson. It is cleared before each page query,
        /// so a failed query leaves it empty and that page writes nothing.
        /// </summary>
        private List<global::sdoc_lib.Models.StatementDT.StatementDT> _lstSqlStatementDT =
                new List<global::sdoc_lib.Models.StatementDT.StatementDT>();

        /// <summary>
        /// Collects the statements read from one page of files in Deserialize. Matched entries are
        /// removed as they are written, and the rest are dropped at the end of the page.
        /// </summary>
        private List<global::sdoc_lib.Models.StatementDT.StatementDT> _lstJsonStatementDT =
                new List<global::sdoc_lib.Models.StatementDT.StatementDT>();

        /// <summary>
        /// Receives two entries for each logged failure: the query with its parameters, then the
        /// exception messages. GetExportReport hands this list out.
        /// </summary>
        private List<string> _lstFailedStatementDTsDescr = new List<string>();
        /// <summary>
        /// Inclusive creation-date window. Comparisons use CreateDate.Date, so each bound covers a
        /// whole day.
        /// </summary>
        private DateTime _bd = DateTime.MinValue;
        private DateTime _ed = DateTime.MaxValue;
        /// <summary>
        /// Page size for SerializeToJson. After a failed page query it is set to 1 and stays 1 for
        /// the life of this instance.
        /// </summary>
        private int Part = 100;
        /// <summary>
        /// Value matched against StatementDT.DocTypeID in every query. It also selects ModelName.
        /// </summary>
        public int DocType;
        public string HumanName = "Заявление до выпуска (решение коллегии ЕЭК №171)";
        /// <summary>
        /// Every context and the USERS DataManager in Deserialize are built from this string.
        /// </summary>
        public string ThisConnectionString = "";
        /// <summary>
        /// Number of failed single-row reads in the last SerializeToJson call. It is reset at the
        /// start of each export.
        /// </summary>
        public int CrashRecords;

        /// <summary>
        /// Per-user counters for the last Deserialize, keyed by SqlUserName. All four get the same
        /// keys, are cleared at the start of each import, and start at zero for each user.
        /// </summary>
        private Dictionary<string, int> deserializeCount = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();

        /// <summary>
        /// Names the JSON subfolder and the model. Types other than 0 and 1 give an empty name, so
        /// the files then sit directly in the given folder.
        /// </summary>
        public string ModelName
            => DocType == 0 ? "StatementDT" : DocType == 1 ? "StatementDT1" : "";

        public string Name => HumanName;

        public Dictionary<string, int> DeserializeCount => deserializeCount;

        public Dictionary<string, int> DeserializeInserted => deserializeInserted;

        public Dictionary<string, int> DeserializeUpdated => deserializeUpdated;

        public Dictionary<string, int> DeserializeSkiped => deserializeSkiped;

        /// <summary>
        /// Filter.List holds StatementDT objects once InitFilter has run. Chosen reads their
        /// IsSelected flags.
        /// </summary>
        public Filter Filter { get; set; }

        /// <summary>
        /// As the declarations' DataManager (GTD) does: with a date window (begin, end) the statements of
        /// that window are listed in Filter.List to be chosen (listed again only when the window
        /// changes); without one every listed statement is chosen again. GetSqlData and SerializeToJson
        /// take only the chosen ones once some are left out.
        /// </summary>
        public void InitFilter(object[] parameters)
        {
            // Only a pair of DateTime values builds a new list. Any other argument, including
            // null, goes to the reselect branch.
            if (parameters != null && parameters.Length == 2 && parameters[0] is DateTime && parameters[1] is DateTime)
            {
                _bd = (DateTime)parameters[0];
                _ed = (DateTime)parameters[1];
                // The cache is compared with the raw values before clamping, so calling again with
                // the same window keeps the user's ticks.
                if (_filterBd == _bd && _filterEd == _ed)
                    return;
                _filterBd = _bd;
                _filterEd = _ed;
                // Bounds outside these dates are replaced. The start falls back to the lower bound
                // and the end to the upper bound, matching GetSqlData.
                DateTime min = new DateTime(1800, 1, 1), max = new DateTime(2079, 6, 6);
                if (_bd < min || _bd > max)
                    _bd = min;
                if (_ed < min || _ed > max)
                    _ed = max;
                // A short-lived context loads the full rows of this type and window into
                // Filter.List. Because the new list has no tick state, Chosen uses these rows
                // according to their IsSelected values.
                using (var context = new DataModelDataContext(ThisConnectionString) { CommandTimeout = 300 })
                    Filter.List = context.StatementDT.Where(s => s.DocTypeID == DocType && _bd <= s.CreateDate.Date && s.CreateDate.Date <= _ed).ToList();
            }
            else if ((Filter.List as List<StatementDT>)?.Any() == true)
            {
                (Filter.List as List<StatementDT>).ForEach(s => s.IsSelected = true);
            }
        }

        /// <summary>
        /// Sets or clears the tick on each given item. Each item must be a StatementDT, or the cast
        /// throws.
        /// </summary>
        public void SetFilter(List<object> list, bool ismart)
        {
            foreach (StatementDT item in list.Cast<StatementDT>())
                item.IsSelected = ismart;
        }

        /// <summary>
        /// Last window InitFilter listed. Both start at MinValue, so the first real window always
        /// rebuilds the list.
        /// </summary>
        private DateTime _filterBd = DateTime.MinValue, _filterEd = DateTime.MinValue;

        /// <summary>
        /// The query narrowed to the statements chosen in Filter.List when some listed ones are left out;
        /// else the whole query.
        /// </summary>
        private IQueryable<StatementDT> Chosen(IQueryable<StatementDT> query)
        {
            // A null Filter, a list that is not List<StatementDT>, or no list at all leaves the
            // query unchanged.
            var items = Filter?.List as List<StatementDT>;
            // An empty list also passes All, so nothing is narrowed when nothing is listed.
            if (items == null || items.All(s => s.IsSelected))
                return query;
            // Example: three listed, two ticked, so the query gets a Contains filter on those two
            // IDs. The callers' own type and date conditions still apply.
            List<Guid> ids = items.Where(s => s.IsSelected).Select(s => s.ID).ToList();
            return query.Where(s => ids.Contains(s.ID));
        }

        #endregion Фиалды

        /// <summary>
        /// Sets up the filter grid columns (caption and bound property), keeps the connection
        /// string, and fixes the document type and display name.
        /// </summary>
        public DataManager(string connectionString, int documentType)
        {
            Filter = new Filter();
            Filter.Columns.Add(new Filter.Column { FieldName = "Выбрать", Binding = "IsSelected" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Номер", Binding = "Num" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Номер", Binding = "NumID" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Режим", Binding = "Proc" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Отправитель", Binding = "Sender" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Получатель", Binding = "Receiver" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Дата создания", Binding = "CreateDate" });

            ThisConnectionString = connectionString;
            Context = new DataModelDataContext(connectionString)
            {
                CommandTimeout = 300
            };
            // The context built just above is disposed right after. The data methods each open
            // their own.
            InitializeDocumentNames(documentType);
            Context.Dispose();
        }

        /// <summary>
        /// Types 0 and 1 get their own display names. Any other type keeps the field's initial
        /// name, but DocType is set in every case.
        /// </summary>
        private void InitializeDocumentNames(int documentType)
        {
            switch (documentType)
            {
                case 0:
                    HumanName = "Заявления до выпуска (решение коллегии ЕЭК №171)";
                    break;
                case 1:
                    HumanName = "Заявления до выпуска (решение коллегии ЕЭК №171 шаблоны)";
                    break;
            }
            DocType = documentType;
        }

        /// <summary>
        /// Returns a ModelsInfo counting the matching statements, or null unless exactly two
        /// DateTime values are passed.
        /// </summary>
        public IModelsInfo GetSqlData(object[] parameters)
        {
            Context = new DataModelDataContext(ThisConnectionString)
            {
                CommandTimeout = 300
            };
            // Count() on a null array throws, so callers must pass an array.
            if (parameters.Count() == 2 && parameters[0] is DateTime && parameters[1] is DateTime)
            {
                _bd = (DateTime)parameters[0];
                _ed = (DateTime)parameters[1];
                var modelsInfo = new ModelsInfo {
                    ModelType = ModelType,
                    ModelName = ModelName,
                    HumanName = HumanName,
                    IsSelected = true,
                    ModelAccess = this
                };
                // Same clamp as InitFilter. Example: an end of 9999-12-31 becomes 2079-06-06, and
                // a start of 0001-01-01 becomes 1800-01-01.
                if (_bd < Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture) ||
                        _bd > Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture))
                {
                    _bd = Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture);
                }
                if (_ed < Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture) ||
                        _ed > Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture))
                {
                    _ed = Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture);
                }
                // The count goes to both the report and _docCount, so SerializeToJson later pages
                // exactly this many rows. Chosen applies the user's ticks first.
                _docCount = modelsInfo.Count = Chosen(Context.StatementDT).Count(
                    s => s.DocTypeID == DocType && _bd <= s.CreateDate.Date && s.CreateDate.Date <= _ed);

                Context.Dispose();
                return modelsInfo;
            }
            // Wrong parameters leave _docCount unchanged.
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Writes each chosen statement to its own indented JSON file and returns the author id of
        /// every written statement, one per file and duplicates included, paired with ModelName.
        /// Needs GetSqlData first for the window and count.
        /// </summary>
        public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
        {
            Context = new DataModelDataContext(ThisConnectionString)
            {
                CommandTimeout = 300
            };
            // The crash count restarts here, but the failure description list does not.
            CrashRecords = 0;
            var isNormal = true;
            var userIDs = new List<Guid>();
            var skipCount = 0;
            // With a null folder, no files are written and an empty id list is returned.
            if (jsonFolderPath != null)
            {
                // Any earlier export of this model is deleted with its whole subfolder, so the
                // folder holds only this run.
                jsonFolderPath = jsonFolderPath + "\\" + ModelName;
                if (Directory.Exists(jsonFolderPath))
                {
                    Directory.Delete(jsonFolderPath, true);
                }
                Directory.CreateDirectory(jsonFolderPath);

                // Example with _docCount 250 and Part 100: pages start at 0, 100 and 200, and
                // progress advances by 100, 100 and 50.
                while (skipCount < _docCount)
                {
                    _lstSqlStatementDT.Clear();
                    try
                    {
                        // Same conditions as the count in GetSqlData, paged by Skip and Take.
                        _lstSqlStatementDT = Chosen(Context.StatementDT)
                            .Where(s => s.DocTypeID == DocType &&
                                        _bd <= s.CreateDate.Date && s.CreateDate.Date <= _ed)
                            .Skip(skipCount)
                            .Take(Part)
                            .ToList();

                        // Progress advances by the rows this page should hold, capped by what
                        // remains.
                        ProgressManager
                            .Instance()
                            .UpdatePercentage(_docCount - skipCount >= Part
                                                      ? Part : _docCount - skipCount);
                        skipCount += Part;
                    }
                    catch (Exception exception)
                    {
                        // The first failure only switches to one-row pages and retries the same
                        // position, since skipCount is not advanced. After that, each failing
                        // single row is logged, counted and stepped over.
                        if (!isNormal)
                        {
                            _lstFailedStatementDTsDescr.Add("Нарушена интегральность при выполнении выражения '_lstSqlStatementDT = Context.StatementDT.Where(s.DocTypeID == DocType && s =>_bd <= s.CreateDate.Date &&s.CreateDate.Date <= _ed).Skip(skipCount).Take(Part).ToList()'.\r\n" +
                                                            $"Где DocTypeID: {DocType}, _bd: {_bd.ToShortDateString()}, _ed: {_ed.ToShortDateString()}, skipCount: '{skipCount}', Part: '{Part}'.");
                            _lstFailedStatementDTsDescr.Add("Описание ошибки:\r\n" +
                                                            exception.Message +
                                                            "\r\n" +
                                                            (exception?.InnerException?.Message ?? string.Empty));
                            CrashRecords++;
                            ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : _docCount - skipCount);
                            skipCount += Part;
                        }
                        else
                        {
                            // isNormal never resets within a call, so every later failure takes
                            // the logging branch.
                            isNormal = false;
                        }

                        // Example: a page at 200 fails, and rows 200, 201 and so on are then read
                        // singly. If row 203 fails, it is logged and the loop moves on to 204.
                        Part = 1;
                    }
                    // After a failed query the list is empty, so this loop is skipped for that
                    // pass.
                    foreach (var lstSqlDatDt in _lstSqlStatementDT)
                    {
                        userIDs.Add(lstSqlDatDt.UserID);
                        // The file name is an underscore, the statement ID, then .JSON. CreateNew
                        // throws if that name already exists in the folder.
                        using (var fileStream = File.Open(jsonFolderPath + "\\_" + lstSqlDatDt.ID + ".JSON", FileMode.CreateNew))
                        using (var sw = new StreamWriter(fileStream))
                        using (var writer = new JsonTextWriter(sw) { Formatting = Formatting.Indented })
                        {
                            var serializer = new JsonSerializer();
                            serializer.Serialize(writer, lstSqlDatDt);
                        }
                    }
                }
            }
            // The context is disposed only on this path. An exception from the file writes leaves
            // the method before reaching it.
            Context.Dispose();
            return new Tuple<List<Guid>, string>(userIDs, ModelName);
        }

        /// <summary>
        /// Counts the files in the model's subfolder without opening them. With a null path, Count
        /// keeps its default and the other fields are still filled.
        /// </summary>
        public IModelsInfo GetJsonData(string jsonFolderPath)
        {
            var modelsInfo = new ModelsInfo();
            if (jsonFolderPath != null)
            {
                // Every file in the subfolder is counted, whatever its name or extension.
                modelsInfo.Count = Directory.GetFiles(jsonFolderPath + "\\" + ModelName + "\\").Count();
            }
            modelsInfo.ModelType = ModelType;
            modelsInfo.HumanName = HumanName;
            modelsInfo.ModelName = ModelName;
            modelsInfo.IsSelected = true;
            modelsInfo.ModelAccess = this;
            return modelsInfo;
        }

        /// <summary>
        /// Imports the JSON files of this model. It expects exactly five parameters: the folder,
        /// the source users with their SQL names, the target users, the ModelsInfo whose Count
        /// bounds the loop, and the rewrite flag. With any other shape it does nothing. The return
        /// value is null on every path.
        /// </summary>
        public object[] Deserialize(object[] parameters)
        {
            // The counters describe only this import.
            deserializeCount.Clear();
            deserializeInserted.Clear();
            deserializeUpdated.Clear();
            deserializeSkiped.Clear();
            Context = new DataModelDataContext(ThisConnectionString)
            {
                CommandTimeout = 300
            };

            // Each check is on the runtime type, so for example a List<Users> in the second slot
            // fails unless it is exactly List<IUsersExtendedModel>.
            if (parameters.Count() == 5 && parameters[0] is string && parameters[1] is List<IUsersExtendedModel> && parameters[2] is List<IUsers> && parameters[3] is IModelsInfo && parameters[4] is bool)
            {
                var jsonFolderPath = (string)parameters[0];
                var lstExModelUsers = (List<IUsersExtendedModel>)parameters[1];
                var users = (List<IUsers>)parameters[2];
                var modelsInfo = (IModelsInfo)parameters[3];
                var isRewrite = (bool)parameters[4];

                // Files are read in the order GetFiles returns them, 100 per page.
                var files = Directory.GetFiles($"{jsonFolderPath}\\{ModelName}\\");
                var skipCount = 0;

                var usersDataManager = new USERS.DataManager(ThisConnectionString);
                // The target user list is replaced by what AddAndNewSqlUsers returns. The matching
                // below uses that list.
                users = usersDataManager.AddAndNewSqlUsers(users);

                // Links each source user to the target user with the same name, by storing the
                // target id in NewId. If several share the name, the last match wins. With no
                // match, NewId keeps its prior value.
                foreach (var exUser in lstExModelUsers)
                {
                    foreach (var user in users)
                    {
                        if (exUser.SqlUserName != user.Name) continue;
                        exUser.NewId = user.Id;
                    }
                }

                // One counter entry per distinct SqlUserName, so duplicate names share counts.
                foreach (var exUser in lstExModelUsers)
                {
                    if (!deserializeCount.ContainsKey(exUser.SqlUserName))
                    {
                        deserializeCount.Add(exUser.SqlUserName, 0);
                        deserializeInserted.Add(exUser.SqlUserName, 0);
                        deserializeUpdated.Add(exUser.SqlUserName, 0);
                        deserializeSkiped.Add(exUser.SqlUserName, 0);
                    }
                }

                // The loop is bounded by modelsInfo.Count, usually taken from GetJsonData on the
                // same folder.
                while (skipCount < modelsInfo.Count)
                {
                    // Example: 250 files give pages of 100, 100 and 50, with progress advancing by
                    // the same amounts.
                    var files100 = files.Skip(skipCount).Take(100).ToList();

                    foreach (var fileName in files100)
                    {
                        using (FileStream fs = File.Open(fileName, FileMode.Open))
                        using (FileStream fsource = fs)
                        using (var sr = new StreamReader(fsource))
                        using (var reader = new JsonTextReader(sr))
                        {
                            var serializer = new JsonSerializer();
                            _lstJsonStatementDT.Add(serializer.Deserialize(reader, typeof(global::sdoc_lib.Models.StatementDT.StatementDT)) as global::sdoc_lib.Models.StatementDT.StatementDT);
                        }
                    }


                    // Each source user claims the statements in this page whose UserID equals its
                    // old Id. Statements of authors not in the list are never written.
                    foreach (var exUser in lstExModelUsers)
                    {
                        var isWrited = false;

                        if (exUser == null) continue;

                        var userId = exUser.Id;
                        // ToList takes a copy, so removing items from _lstJsonStatementDT inside
                        // the loop below is allowed.
                        var lstStatementDT = _lstJsonStatementDT.Where(s => s.UserID == userId).ToList();
                        deserializeCount[exUser.SqlUserName] += lstStatementDT.Count;

                        foreach (var statementDT in lstStatementDT)
                        {
                            var statement =
                                    Context.StatementDT.FirstOrDefault(s => s.ID == statementDT.ID);
                            // In rewrite mode every file wins. An existing row is deleted and
                            // submitted first, then the file's version is inserted under the same
                            // ID and counted as updated, or as inserted when no row existed.
                            if (isRewrite)
                            {
                                // The author is switched to the target id before the insert, in
                                // the object and in its XML.
                                ChangeUser(statementDT, exUser.NewId);
                                if (statement != null)
                                {
                                    Context.StatementDT.DeleteOnSubmit(statement);
                                    Context.SubmitChanges();
                                    deserializeUpdated[exUser.SqlUserName]++;
                                }
                                else
                                {
                                    deserializeInserted[exUser.SqlUserName]++;
                                }
                                Context.StatementDT.InsertOnSubmit(statementDT);
                                Context.SubmitChanges();
                                isWrited = true;
                            }
                            else
                            {
                                // Without rewrite, only IDs missing from the table are inserted.
                                // Existing rows stay untouched and are counted as skipped.
                                if (statement == null)
                                {
                                    ChangeUser(statementDT, exUser.NewId);
                                    Context.StatementDT.InsertOnSubmit(statementDT);
                                    Context.SubmitChanges();
                                    isWrited = true;
                                    deserializeInserted[exUser.SqlUserName]++;
                                }
                                else
                                {
                                    deserializeSkiped[exUser.SqlUserName]++;
                                }
                            }
                            // The statement is dropped from the page buffer once handled, so
                            // another source user with the same Id cannot take it.
                            _lstJsonStatementDT.Remove(statementDT);
                        }
                        // Once this user has written at least one statement, the matched target
                        // user is added to the Users table if no user with that name is there yet.
                        if (usersDataManager.Context.Users.FirstOrDefault(j =>
                            j.name == users.First(s => s.Id == exUser.NewId).Name) == null && isWrited == true)
                        {
                            IUsers user = users.First(s => s.Id == exUser.NewId);
                            usersDataManager.Context.Users.InsertOnSubmit(new Users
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
                            usersDataManager.Context.SubmitChanges();
                        }
                    }
                    // Statements no source user claimed are discarded with the page.
                    _lstJsonStatementDT.Clear();
                    ProgressManager.Instance().UpdatePercentage(modelsInfo.Count - skipCount >= 100 ? 100 : modelsInfo.Count - skipCount);
                    skipCount += 100;
                }
            }
            Context.Dispose();
            return null;
        }
        /// <summary>
        /// Moves a statement to another author. Both the lowercase and uppercase text forms of the
        /// old id inside UserID tags are replaced, then the CRC is recomputed over the new XML and
        /// UserID is set. UserID must still hold the old id on entry, since the search strings come
        /// from it.
        /// </summary>
        private void ChangeUser(global::sdoc_lib.Models.StatementDT.StatementDT statementDT, Guid newId)
        {
            var sb = new System.Text.StringBuilder(statementDT.XmlProperties);
            // A Guid's ToString gives lowercase hex digits, which is why an uppercase variant is
            // built as well.
            var oldExUserIdLower = "<UserID>" + statementDT.UserID + "</UserID>";
            var oldExUserIdUpper = "<UserID>" + statementDT.UserID.ToString().ToUpper() + "</UserID>";
            var newUserId = "<UserID>" + newId + "</UserID>";
            var repString = sb.Replace(oldExUserIdLower, newUserId)
                .Replace(oldExUserIdUpper, newUserId).ToString();
            statementDT.XmlProperties = repString;
            // The CRC is computed after the replacement, so it matches the stored XML.
            statementDT.XmlCRC = CRC32.CRC(statementDT.XmlProperties);
            statementDT.UserID = newId;
        }

        public int GetModelType()
        {
            return ModelType;
        }

        /// <summary>
        /// Fills the export result from the last SerializeToJson call. Example: 250 counted with 3
        /// crashes reports 3 errors and 247 successes.
        /// </summary>
        public void GetExportReport(IModelsInfo modelsInfo)
        {
            modelsInfo.ErrorCount = CrashRecords;
            modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
            modelsInfo.FailedEntriesErrorDescriptionList = _lstFailedStatementDTsDescr;
        }
    }

    /// <summary>
    /// LINQ to SQL context whose table mapping comes from the attributes on StatementDT.
    /// </summary>
    [global::System.Data.Linq.Mapping.DatabaseAttribute(Name = "broker_ts")]
    public class DataModelDataContext : System.Data.Linq.DataContext
    {

        /// <summary>
        /// One attribute mapping source is shared by every context of this type.
        /// </summary>
        private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();

        /// <summary>
        /// The parameterless form takes its connection string from the library settings.
        /// </summary>
        public DataModelDataContext() :
                base(global::sdoc_lib.Properties.Settings.Default.broker_tsConnectionString2, mappingSource)
        {
        }

        public DataModelDataContext(string connection) :
                base(connection, mappingSource)
        {
        }

        public DataModelDataContext(System.Data.IDbConnection connection) :
                base(connection, mappingSource)
        {
        }

        public DataModelDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) :
                base(connection, mappingSource)
        {
        }

        public DataModelDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) :
                base(connection, mappingSource)
        {
        }

        /// <summary>
        /// Queries on this table become SQL, and inserts and deletes on it are sent by
        /// SubmitChanges.
        /// </summary>
        public System.Data.Linq.Table<global::sdoc_lib.Models.StatementDT.StatementDT> StatementDT
        {
            get
            {
                return this.GetTable<global::sdoc_lib.Models.StatementDT.StatementDT>();
            }
        }
    }

    [global::System.Data.Linq.Mapping.TableAttribute(Name = "dbo.StatementDT")]
    public partial class StatementDT : INotifyPropertyChanging, INotifyPropertyChanged
    {

        /// <summary>
        /// Shared by every instance, with an empty property name, so one object serves all
        /// PropertyChanging events.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private System.Guid _ID;

        private System.Nullable<System.Guid> _RefDocumentID;

        private string _NumID;

        private System.DateTime _CreateDate;

        private string _XmlProperties;

        private System.DateTime _StatementDate;

        private string _Num;

        private int _DocTypeID;

        private string _Proc;

        private string _Sender;

        private string _Receiver;

        private System.Nullable<decimal> _TotalCost;

        private System.Nullable<decimal> _TotalWeightBrutto;

        private string _GoodDescription;

        private int _CountGoods;

        private string _Comment;

        private bool _IsDeleted;

        private System.Nullable<System.DateTime> _DeleteDate;

        private System.Nullable<long> _XmlCRC;

        private System.Guid _UserID;

        public StatementDT()
        {
        }

        /// <summary>
        /// Primary key. Deserialize finds existing rows by it and writes a file under it in
        /// SerializeToJson.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ID", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true)]
        public System.Guid ID
        {
            get
            {
                return this._ID;
            }
            set
            {
                // Every setter follows this pattern: only a real change raises PropertyChanging
                // before the store and PropertyChanged after it, which lets the context track the
                // change.
                if ((this._ID != value))
                {
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_RefDocumentID", DbType = "UniqueIdentifier")]
        public System.Nullable<System.Guid> RefDocumentID
        {
            get
            {
                return this._RefDocumentID;
            }
            set
            {
                if ((this._RefDocumentID != value))
                {
                    this.SendPropertyChanging();
                    this._RefDocumentID = value;
                    this.SendPropertyChanged("RefDocumentID");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_NumID", DbType = "NChar(20)")]
        public string NumID
        {
            get
            {
                return this._NumID;
            }
            set
            {
                if ((this._NumID != value))
                {
                    this.SendPropertyChanging();
                    this._NumID = value;
                    this.SendPropertyChanged("NumID");
                }
            }
        }

        /// <summary>
        /// Full date and time are stored. The window filters compare only its date part.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CreateDate", DbType = "DateTime NOT NULL")]
        public System.DateTime CreateDate
        {
            get
            {
                return this._CreateDate;
            }
            set
            {
                if ((this._CreateDate != value))
                {
                    this.SendPropertyChanging();
                    this._CreateDate = value;
                    this.SendPropertyChanged("CreateDate");
                }
            }
        }

        /// <summary>
        /// UpdateCheck.Never leaves this column out of LINQ to SQL's optimistic concurrency check.
        /// ChangeUser rewrites its UserID tags.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_XmlProperties", DbType = "Xml", UpdateCheck = UpdateCheck.Never)]
        public string XmlProperties
        {
            get
            {
                return this._XmlProperties;
            }
            set
            {
                if ((this._XmlProperties != value))
                {
                    this.SendPropertyChanging();
                    this._XmlProperties = value;
                    this.SendPropertyChanged("XmlProperties");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_StatementDate", DbType = "DateTime NOT NULL")]
        public System.DateTime StatementDate
        {
            get
            {
                return this._StatementDate;
            }
            set
            {
                if ((this._StatementDate != value))
                {
                    this.SendPropertyChanging();
                    this._StatementDate = value;
                    this.SendPropertyChanged("StatementDate");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Num", DbType = "NVarChar(200)")]
        public string Num
        {
            get
            {
                return this._Num;
            }
            set
            {
                if ((this._Num != value))
                {
                    this.SendPropertyChanging();
                    this._Num = value;
                    this.SendPropertyChanged("Num");
                }
            }
        }

        /// <summary>
        /// Document type used by every DataManager query together with CreateDate.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DocTypeID", DbType = "Int NOT NULL")]
        public int DocTypeID
        {
            get
            {
                return this._DocTypeID;
            }
            set
            {
                if ((this._DocTypeID != value))
                {
                    this.SendPropertyChanging();
                    this._DocTypeID = value;
                    this.SendPropertyChanged("DocTypeID");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Proc", DbType = "NChar(200)")]
        public string Proc
        {
            get
            {
                return this._Proc;
            }
            set
            {
                if ((this._Proc != value))
                {
                    this.SendPropertyChanging();
                    this._Proc = value;
                    this.SendPropertyChanged("Proc");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Sender", DbType = "NVarChar(1500)")]
        public string Sender
        {
            get
            {
                return this._Sender;
            }
            set
            {
                if ((this._Sender != value))
                {
                    this.SendPropertyChanging();
                    this._Sender = value;
                    this.SendPropertyChanged("Sender");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Receiver", DbType = "NVarChar(1500)")]
        public string Receiver
        {
            get
            {
                return this._Receiver;
            }
            set
            {
                if ((this._Receiver != value))
                {
                    this.SendPropertyChanging();
                    this._Receiver = value;
                    this.SendPropertyChanged("Receiver");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_TotalCost", DbType = "Decimal(24,2)")]
        public System.Nullable<decimal> TotalCost
        {
            get
            {
                return this._TotalCost;
            }
            set
            {
                if ((this._TotalCost != value))
                {
                    this.SendPropertyChanging();
                    this._TotalCost = value;
                    this.SendPropertyChanged("TotalCost");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_TotalWeightBrutto", DbType = "Decimal(24,5)")]
        public System.Nullable<decimal> TotalWeightBrutto
        {
            get
            {
                return this._TotalWeightBrutto;
            }
            set
            {
                if ((this._TotalWeightBrutto != value))
                {
                    this.SendPropertyChanging();
                    this._TotalWeightBrutto = value;
                    this.SendPropertyChanged("TotalWeightBrutto");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_GoodDescription", DbType = "NVarChar(1000)")]
        public string GoodDescription
        {
            get
            {
                return this._GoodDescription;
            }
            set
            {
                if ((this._GoodDescription != value))
                {
                    this.SendPropertyChanging();
                    this._GoodDescription = value;
                    this.SendPropertyChanged("GoodDescription");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CountGoods", DbType = "Int NOT NULL")]
        public int CountGoods
        {
            get
            {
                return this._CountGoods;
            }
            set
            {
                if ((this._CountGoods != value))
                {
                    this.SendPropertyChanging();
                    this._CountGoods = value;
                    this.SendPropertyChanged("CountGoods");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Comment", DbType = "NVarChar(2000)")]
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
                    this.SendPropertyChanging();
                    this._Comment = value;
                    this.SendPropertyChanged("Comment");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_IsDeleted", DbType = "Bit NOT NULL")]
        public bool IsDeleted
        {
            get
            {
                return this._IsDeleted;
            }
            set
            {
                if ((this._IsDeleted != value))
                {
                    this.SendPropertyChanging();
                    this._IsDeleted = value;
                    this.SendPropertyChanged("IsDeleted");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DeleteDate", DbType = "DateTime")]
        public System.Nullable<System.DateTime> DeleteDate
        {
            get
            {
                return this._DeleteDate;
            }
            set
            {
                if ((this._DeleteDate != value))
                {
                    this.SendPropertyChanging();
                    this._DeleteDate = value;
                    this.SendPropertyChanged("DeleteDate");
                }
            }
        }

        /// <summary>
        /// Holds the CRC of XmlProperties. ChangeUser recomputes it after editing the XML.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_XmlCRC", DbType = "BigInt")]
        public System.Nullable<long> XmlCRC
        {
            get
            {
                return this._XmlCRC;
            }
            set
            {
                if ((this._XmlCRC != value))
                {
                    this.SendPropertyChanging();
                    this._XmlCRC = value;
                    this.SendPropertyChanged("XmlCRC");
                }
            }
        }

        /// <summary>
        /// Author id. It is kept in two places: this column and the UserID tags inside
        /// XmlProperties, and ChangeUser updates both.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_UserID", DbType = "UniqueIdentifier NOT NULL")]
        public System.Guid UserID
        {
            get
            {
                return this._UserID;
            }
            set
            {
                if ((this._UserID != value))
                {
                    this.SendPropertyChanging();
                    this._UserID = value;
                    this.SendPropertyChanged("UserID");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with the shared empty-name arguments, so handlers learn that something will
        /// change but not which property.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// Raised with the changed property's name after the new value is stored.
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
