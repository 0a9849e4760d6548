/*
 * Moves declaration records (GTD rows) of one document type between a SQL database and one JSON
 * file per record, with a selectable list that limits which records take part. The document type
 * is fixed in the constructor and picks the date column and row filter that every query uses.
 * InitFilter loads light GTD_small rows into Filter.List, and SetFilter changes their selection.
 * GetSqlData counts the rows to export and stores the count in _docCount, which SerializeToJson's
 * paged path depends on, so it must run first. SerializeToJson writes files into a ModelName
 * subfolder, which GetJsonData and Deserialize read back while remapping user IDs. Failures gather
 * in CrashRecords and _lstFailedDocsDescr, and GetExportReport copies them into the report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Data.Linq;
using Isdoc_lib;
using static Isdoc_lib.ExClasses;
using Newtonsoft.Json;
using sdoc_lib.Models.USERS;

namespace sdoc_lib.Models.GTD
{
    public class DataManager : IModelProvider
    {
        /// <summary>
        /// Each database operation below replaces this with a fresh DataModelDataContext and
        /// disposes it at the end; every context opened here gets a 300-second command timeout.
        /// </summary>
        public DataModelDataContext Context;

        /// <summary>
        /// Holds one page of rows from the paged export; it is cleared before each query, so a
        /// failed query leaves it empty and that page writes no files.
        /// </summary>
        private List<GTD> _lstSqlGtd = new List<GTD>();
        /// <summary>
        /// Buffers the records read from one JSON file during Deserialize; it is cleared after
        /// every file.
        /// </summary>
        private List<GTD> _lstJsonGtd = new List<GTD>();

        /// <summary>
        /// Date window used by every query; set from the caller's parameters and clamped into
        /// 1800-01-01 to 2079-06-06 before use.
        /// </summary>
        private DateTime _bd = DateTime.MinValue;
        private DateTime _ed = DateTime.MaxValue;

        /// <summary>
        /// Reported through GetModelType; the ModelsInfo objects built below set the same value 1
        /// directly.
        /// </summary>
        private const int ModelType = 1;
        /// <summary>
        /// Row count found by the last GetSqlData call; the paged loop in SerializeToJson runs
        /// until its offset reaches it.
        /// </summary>
        private int _docCount = 0;

        /// <summary>
        /// Gathers document numbers and error texts for failed exports; nothing in this class
        /// clears it, so entries from earlier SerializeToJson calls remain.
        /// </summary>
        public List<string> _lstFailedDocsDescr = new List<string>();

        /// <summary>
        /// Page size for the paged export; it starts at 1 and the error handler only ever sets it
        /// to 1, so each query fetches one row.
        /// </summary>
        private int Part = 1;

        /// <summary>
        /// Types 1 and 1001 filter on ExecutionDate, 2 and 1000 on GTDDate; in GetSqlData and
        /// SerializeToJson, types 2 and 1000 also leave out IsCloudOnly rows.
        /// </summary>
        public int DocType = 0;

        public string HumanName = "";
        public string ThisConnectionString = "";

        /// <summary>
        /// Reset at the start of SerializeToJson, raised for each failed query skip or failed
        /// write, and subtracted from Count in GetExportReport.
        /// </summary>
        public int CrashRecords = 0;

        /// <summary>
        /// Gives the JSON subfolder name for the type; any other DocType gives an empty string.
        /// </summary>
        public string ModelName
        {
            get { switch (DocType)
                {
                    case 1: return "GTD1";
                    case 2: return "GTD2";
                    case 1000: return "GTD1000";
                    case 1001: return "GTD1001";
                    default: return "";
                } 
            }
        }

        public string Name { get { return HumanName; } }

        /// <summary>
        /// Per-user statistics for the last Deserialize call, keyed by SqlUserName; all four are
        /// cleared at its start and always receive the same keys.
        /// </summary>
        private Dictionary<string, int> deserializeCount = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();

        public Dictionary<string, int> DeserializeCount { get { return deserializeCount; } }
        public Dictionary<string, int> DeserializeInserted { get { return deserializeInserted; } }
        public Dictionary<string, int> DeserializeUpdated { get { return deserializeUpdated; } }
        public Dictionary<string, int> DeserializeSkiped { get { return deserializeSkiped; } }

        public Filter Filter { get; set; }

        /// <summary>
        /// Defines the filter's columns as header text plus a binding name, stores the connection
        /// string and sets HumanName and DocType. The context opened here is disposed before
        /// returning, and every later method opens its own.
        /// </summary>
        public DataManager(string connectionString, int documentType)
        {
            Filter = new Filter();
            Filter.Columns.Add(new Filter.Column { FieldName = "Выбрать", Binding = "IsSelected" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Номер", Binding = "Num" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Номер", Binding = "NumID" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Режим", Binding = "Proc" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Отправитель", Binding = "forwarder" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Получатель", Binding = "consignee" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Дата создания", Binding = "GTDDate" });

            ThisConnectionString = connectionString;
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;

            InitializeDocumentNames(documentType);

            Context.Dispose();
        }

        /// <summary>
        /// An unknown code leaves HumanName empty but is still stored in DocType, so ModelName is
        /// empty and no query branch below matches.
        /// </summary>
        private void InitializeDocumentNames(int documentType)
        {
            switch (documentType)
            {
                case 1: HumanName = "Транзитные декларации"; break;
                case 2: HumanName = "Декларации на товары"; break;
                case 1000: HumanName = "Декларации на товары (шаблоны)"; break;
                case 1001: HumanName = "Транзитные декларации (шаблоны)"; break;
            }
            DocType = documentType;
        }


        /// <summary>
        /// Dates from the previous InitFilter call; they are compared with the raw, unclamped
        /// parameters, so repeating the same window skips the reload.
        /// </summary>
        DateTime bdDateTime_last = DateTime.MinValue, edDateTime_last = DateTime.MinValue;

        /// <summary>
        /// With exactly two DateTime parameters, reloads Filter.List with the GTD_small rows of
        /// this type inside the clamped window. Otherwise, if a list is already loaded, marks every
        /// row as selected. Example: DateTime.MinValue and DateTime.MaxValue are clamped to
        /// 1800-01-01 and 2079-06-06; calling again with the same two values returns before opening
        /// a context and keeps the current selection.
        /// </summary>
        public void InitFilter(object[] parameters)
        {
            if (parameters != null && parameters.Count() == 2 && parameters[0] is DateTime && parameters[1] is DateTime)
            {
                _bd = (DateTime)parameters[0];
                _ed = (DateTime)parameters[1];

                if (bdDateTime_last == _bd && edDateTime_last == _ed) return;
                bdDateTime_last = _bd; edDateTime_last = _ed;

                Context = new DataModelDataContext(ThisConnectionString);
                Context.CommandTimeout = 300;

                // Any start outside the range becomes the lower bound and any end outside it
                // becomes the upper bound, so an out-of-range value widens the window instead of
                // reaching the query.
                if (_bd < Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture) || _bd > Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture))
                {
                    _bd = Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture);
                }
                if (_ed < Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture) || _ed > Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture))
                {
                    _ed = Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture);
                }

                // Only for type 2 are rows marked IsCloudOnly left out of this list.
                switch (DocType)
                {
                    case 1: Filter.List = Context.GTD_small.Where(s => s.DocTypeID == DocType && _bd <= s.ExecutionDate && s.ExecutionDate <= _ed).ToList(); break;
                    case 2: Filter.List = Context.GTD_small.Where(s => s.DocTypeID == DocType && _bd <= s.GTDDate && s.GTDDate <= _ed && !s.IsCloudOnly).ToList(); break;
                    case 1000: Filter.List = Context.GTD_small.Where(s => s.DocTypeID == DocType && _bd <= s.GTDDate && s.GTDDate <= _ed).ToList(); break;
                    case 1001: Filter.List = Context.GTD_small.Where(s => s.DocTypeID == DocType && _bd <= s.ExecutionDate && s.ExecutionDate <= _ed).ToList(); break;
                }
                Context.Dispose();
            }
            else if ((Filter.List as List<GTD_small>)?.Any() == true)
            {
                (Filter.List as List<GTD_small>).ForEach(s => s.IsSelected = true);
            }
        }

        /// <summary>
        /// Sets IsSelected to ismart on each given item. Every item must be a GTD_small, or Cast
        /// throws InvalidCastException; an empty list does nothing.
        /// </summary>
        public void SetFilter(List<object> objlist, bool ismart)
        {
            List<GTD_small> list = objlist.Cast<GTD_small>().ToList();
            if (list.Any())
            {
                list.ForEach(s => s.IsSelected = ismart);
            }
        }

        /// <summary>
        /// Counts the rows SerializeToJson will export and returns them in a new ModelsInfo that
        /// points back to this manager; the count is also kept in _docCount. Returns null unless
        /// parameters holds exactly two DateTime values.
        /// </summary>
        public IModelsInfo GetSqlData(object[] parameters)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;

            if (parameters.Count() == 2 && parameters[0] is DateTime && parameters[1] is DateTime)
            {
                _bd = (DateTime)parameters[0];
                _ed = (DateTime)parameters[1];

                ModelsInfo mdl = new ModelsInfo
                {
                    ModelType = 1,
                    ModelName = ModelName,
                    HumanName = HumanName,

                    IsSelected = true,

                    ModelAccess = this
                };

                if (_bd < Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture) || _bd > Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture))
                {
                    _bd = Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture);
                }
                if (_ed < Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture) || _ed > Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture))
                {
                    _ed = Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture);
                }

                // With some rows unselected, only selected IDs that also match the type and window
                // are counted. With all rows selected, or no list loaded, the count runs on the
                // server. Example: 5 listed rows with 2 selected gives at most 2, and 0 selected
                // gives 0 with no query.
                var items = Filter.List as List<GTD_small>;

                switch (DocType)
                {
                    case 1:
                    case 1001:
                        if (items != null)
                        {
                            if (items.Any(s => s.IsSelected == false))
                            {
                                List<Guid> _ids = items.Where(s => s.IsSelected == true).Select(s => s.ID).ToList();
                                // AsEnumerable brings the matching IDs to the client, where they
                                // are tested against a HashSet, so the selected IDs are not sent
                                // as query parameters.
                                if (_ids.Any())
                                    _docCount = mdl.Count = Context.GTD.Where(s => s.DocTypeID == DocType && _bd <= s.ExecutionDate && s.ExecutionDate <= _ed).Select(s => s.ID).AsEnumerable().Count(new HashSet<Guid>(_ids).Contains);
                                else
                                    _docCount = mdl.Count = 0;
                            }
                            else
                            {
                                _docCount = mdl.Count = Context.GTD.Count(s => s.DocTypeID == DocType && _bd <= s.ExecutionDate && s.ExecutionDate <= _ed);
                            }
                        }
                        else
                        {
                            _docCount = mdl.Count = Context.GTD.Count(s => s.DocTypeID == DocType && _bd <= s.ExecutionDate && s.ExecutionDate <= _ed);
                        }
                        break;
                    case 2:
                    case 1000:
                        if (items != null)
                        {
                            if (items.Any(s => s.IsSelected == false))
                            {
                                List<Guid> _ids = items.Where(s => s.IsSelected == true).Select(s => s.ID).ToList();
                                if (_ids.Any())
                                    _docCount = mdl.Count = Context.GTD.Where(s => s.DocTypeID == DocType && _bd <= s.GTDDate && s.GTDDate <= _ed && !s.IsCloudOnly).Select(s => s.ID).AsEnumerable().Count(new HashSet<Guid>(_ids).Contains);
                                else
                                    _docCount = mdl.Count = 0;
                            }
                            else { _docCount = mdl.Count = Context.GTD.Count(s => s.DocTypeID == DocType && _bd <= s.GTDDate && s.GTDDate <= _ed && !s.IsCloudOnly); }
                        }
                        else
                        {
                            _docCount = mdl.Count = Context.GTD.Count(s => s.DocTypeID == DocType && _bd <= s.GTDDate && s.GTDDate <= _ed && !s.IsCloudOnly);
                        }
                        break;
                }

                Context.Dispose();
                return mdl;
            }
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Recreates the folder jsonFolderPath\ModelName and writes each record to
        /// _&lt;ID&gt;.JSON. Returns the UserIDs gathered along the way together with ModelName.
        /// User IDs are added before each write, so records that then fail still contribute, and
        /// duplicates are kept. A null folder skips all work and returns an empty list.
        /// </summary>
        public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
        {
            CrashRecords = 0;

            // Cleared by the first failure; in the paged loop this turns the first failed query
            // into a retry and any later ones into skips.
            bool _count = true;
            List<Guid> _getids = new List<Guid>();

            int i = 0;

            if (jsonFolderPath != null)
            {
                jsonFolderPath = jsonFolderPath + @"\" + ModelName;
                // The old folder must go first because files are opened with FileMode.CreateNew,
                // which throws when the file already exists.
                if (Directory.Exists(jsonFolderPath)) { Directory.Delete(jsonFolderPath, true); }
                Directory.CreateDirectory(jsonFolderPath);

                var items = Filter.List as List<GTD_small>;
                // A partial selection exports the selected IDs one by one. A fully selected list,
                // or no list, pages through the window instead. If every row is unselected, _ids
                // is empty and nothing is written.
                if (items != null && items.Any(s => s.IsSelected == false))
                {
                    List<Guid> _ids = items.Where(s => s.IsSelected == true).Select(s => s.ID).ToList();
                    if (_ids.Any())
                    {
                        Context = new DataModelDataContext(ThisConnectionString);
                        Context.CommandTimeout = 300;
                        string errornum = null;

                        foreach (Guid id in _ids)
                        {
                            try
                            {
                                // First throws when no row has this ID; the catch below then
                                // records the failure.
                                var gtd = Context.GTD.First(s => s.ID == id);
                                if (gtd.UserID != null) _getids.Add(gtd.UserID.Value);
                                
                                errornum = gtd.NumID.Trim();
                                // Keeps only the KDT entry with the latest CreateDate, the first
                                // one if several share it; jj steps back after each removal so no
                                // entry is skipped. Example: entries dated 1, 3 and 2 leave only
                                // the one dated 3.
                                if (gtd.KDT?.Count > 1)
                                {
                                    Guid lastId = gtd.KDT.First(x => x.CreateDate == gtd.KDT.Max(y => y.CreateDate)).ID;
                                    for (int jj = 0; jj < gtd.KDT.Count; jj++)
                                        if (gtd.KDT[jj].ID != lastId) { gtd.KDT.RemoveAt(jj); jj--; }
                                }
                                using (FileStream fs = File.Open(jsonFolderPath + @"\_" + gtd.ID.ToString() + ".JSON", FileMode.CreateNew))
                                using (StreamWriter sw = new StreamWriter(fs))
                                using (JsonTextWriter jw = new JsonTextWriter(sw))
                                {
                                    jw.Formatting = Newtonsoft.Json.Formatting.Indented;

                                    JsonSerializer serializer = new JsonSerializer();
                                    // Ignore leaves out any property that would loop back to an
                                    // object already being written, instead of throwing.
                                    serializer.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                                    serializer.Serialize(jw, gtd);
                                }
                                // Progress advances by one only after a successful write.
                                ProgressManager.Instance().UpdatePercentage(1);
                            }
                            catch (Exception ex)
                            {
                                // Every failure in the selected-id loop clears _count; the
                                // document number and error text go to _lstFailedDocsDescr and
                                // CrashRecords grows.
                                _count = false;
                                if (errornum != null)
                                    _lstFailedDocsDescr.Add(errornum);
                                _lstFailedDocsDescr.Add("Описание ошибки:\r\n" + ex.Message + "\r\n" + (ex?.InnerException?.Message ?? string.Empty));
                                CrashRecords++;
                            }
                        }
                        Context.Dispose();
                        GC.Collect();
                    }
                }
                else
                {
                    // Each pass opens a fresh context, fetches Part rows at offset i, writes them
                    // and then disposes the context.
                    while (i < _docCount)
                    {
                        Context = new DataModelDataContext(ThisConnectionString);
                        Context.CommandTimeout = 300;
                        _lstSqlGtd.Clear();

                        try
                        {
                            switch (DocType)
                            {
                                case 1:
                                case 1001:
                                    _lstSqlGtd = Context.GTD.Where(s => s.DocTypeID == DocType && _bd <= s.ExecutionDate && s.ExecutionDate <= _ed)
                                    .Skip(i).Take(Part).ToList();
                                    break;
                                case 2:
                                case 1000:
                                    _lstSqlGtd = Context.GTD.Where(s => s.DocTypeID == DocType && _bd <= s.GTDDate && s.GTDDate <= _ed && !s.IsCloudOnly)
                                    .Skip(i).Take(Part).ToList();
                                    break;
                            }
                            // Progress grows by the page size or by the rows left, whichever is
                            // smaller; with _docCount 3, Part 1 and i 2, it grows by 1.
                            ProgressManager.Instance().UpdatePercentage((_docCount - i) >= Part ? Part : (_docCount - i));
                            i += Part;
                        }
                        catch (Exception)
                        {
                            // The first failed query leaves i unchanged, so the same offset is
                            // tried again; after that, every failed query counts a crash and moves
                            // past one row. Example: _docCount 3 and the query at i = 1 fails
                            // twice: the first failure clears _count and retries, the second gives
                            // CrashRecords 1 and moves on to i = 2.
                            Part = 1;
                            if (!_count)
                            {
                                CrashRecords++;
                                i += Part;
                            }
                            else
                            {
                                _count = false;
                            }
                        }

                        foreach (var gtd in _lstSqlGtd)
                        {
                            try
                            {
                                if (gtd.UserID != null) _getids.Add(gtd.UserID.Value);
                                using (FileStream fs = File.Open(jsonFolderPath + @"\_" + gtd.ID.ToString() + ".JSON", FileMode.CreateNew))
                                using (StreamWriter sw = new StreamWriter(fs))
                                using (JsonTextWriter jw = new JsonTextWriter(sw))
                                {
                                    jw.Formatting = Newtonsoft.Json.Formatting.Indented;

                                    JsonSerializer serializer = new JsonSerializer();
                                    serializer.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                                    serializer.Serialize(jw, gtd);
                                }
                            }
                            catch (Exception)
                            {
                                // A write failure records the trimmed document number once and
                                // counts a crash each time; unlike the ID path, no error text is
                                // added.
                                string numid = gtd.NumID.Trim();
                                if (!_lstFailedDocsDescr.Contains(numid))
                                    _lstFailedDocsDescr.Add(numid);
                                CrashRecords++;
                            }
                        }
                        Context.Dispose();
                        GC.Collect();
                    }
                }
            }
            return new Tuple<List<Guid>, string>(_getids, ModelName);
        }

        /// <summary>
        /// Reports the number of files in the ModelName subfolder as Count, which bounds the file
        /// loop when this model is passed to Deserialize. With a null folder, Count keeps its
        /// default.
        /// </summary>
        public IModelsInfo GetJsonData(string jsonFolderPath)
        {
            ModelsInfo mdl = new ModelsInfo();
            if (jsonFolderPath != null)
            {
                mdl.Count = Directory.GetFiles(jsonFolderPath + @"\" + ModelName + @"\").Count();
            }

            mdl.ModelType = 1;
            mdl.HumanName = HumanName;
            mdl.ModelName = ModelName;
            mdl.IsSelected = true;
            mdl.ModelAccess = this;

            return mdl;
        }

        /// <summary>
        /// Expects, in order, a folder path, the extended users, the users, the model info and an
        /// overwrite flag; any other shape does nothing. Returns null on both paths, and the
        /// results go to the four statistics dictionaries.
        /// </summary>
        public object[] Deserialize(object[] parameters)
        {
            deserializeCount.Clear();
            deserializeInserted.Clear();
            deserializeUpdated.Clear();
            deserializeSkiped.Clear();

            if (parameters.Length == 5 && parameters[0] is string && parameters[1] is List<IUsersExtendedModel> && parameters[2] is List<IUsers> && parameters[3] is IModelsInfo && parameters[4] is bool)
            {
                var jsonFolderPath = (string)parameters[0];
                var _lstExUsers = (List<IUsersExtendedModel>)parameters[1];
                var _lstUsers = (List<IUsers>)parameters[2];
                var mdl = (IModelsInfo)parameters[3];
                var askPerson = (bool)parameters[4];
                
                var dirfiles = Directory.GetFiles(jsonFolderPath + @"\" + ModelName + @"\");
                int i = 0;

                var manager = new Models.USERS.DataManager(ThisConnectionString);
                // The user list is replaced with the one AddAndNewSqlUsers returns before any
                // matching.
                _lstUsers = manager.AddAndNewSqlUsers(_lstUsers);

                // Each extended user takes NewId from the user whose Name equals its SqlUserName.
                // With several matches the last one wins, and with none NewId keeps its earlier
                // value.
                foreach (var екзПольз in _lstExUsers)
                {
                    foreach (var польз in _lstUsers)
                    {
                        if (екзПольз.SqlUserName == польз.Name)
                        {
                            екзПольз.NewId = польз.Id;
                        }
                    }
                }

                // Extended users that share a SqlUserName share one set of counters.
                foreach (var екзПольз in _lstExUsers)
                {
                    if (!deserializeCount.ContainsKey(екзПольз.SqlUserName))
                    {
                        deserializeCount.Add(екзПольз.SqlUserName, 0);
                        deserializeInserted.Add(екзПольз.SqlUserName, 0);
                        deserializeUpdated.Add(екзПольз.SqlUserName, 0);
                        deserializeSkiped.Add(екзПольз.SqlUserName, 0);
                    }
                }

                // One file is read per pass, taken at index i in GetFiles order, and all its
                // records are handled before the next file.
                while (i < mdl.Count)
                {
                    foreach (var jsonfile in dirfiles.Skip(i).Take(1).ToList())
                    {
                        FileStream fs = File.Open(jsonfile, FileMode.Open);
                        using (fs)
                        using (StreamReader sr = new StreamReader(fs))
                        using (JsonTextReader jr = new JsonTextReader(sr))
                        {
                            JsonSerializer serializer = new JsonSerializer();
                            _lstJsonGtd.Add(serializer.Deserialize(jr, typeof(GTD)) as GTD);
                        }
                        fs.Close();
                    }

                    // Records are matched to extended users by comparing their stored UserID with
                    // exUser.Id. Records that match no extended user are not written and are
                    // dropped when the buffer is cleared.
                    foreach (var exUser in _lstExUsers)
                    {
                        Boolean _isinserted = false;

                        if (exUser != null)
                        {
                            Guid _iD = exUser.Id;
                            var _gtds = _lstJsonGtd.Where(s => s.UserID == _iD).ToList();
                            deserializeCount[exUser.SqlUserName] += _gtds.Count;

                            foreach (var гтд in _gtds)
                            {
                                // Each record gets its own context, disposed once the record is
                                // handled.
                                Context = new DataModelDataContext(ThisConnectionString);
                                Context.CommandTimeout = 300;

                                GTD newGtd = гтд;
                                GTD oldGtd = Context.GTD.FirstOrDefault(s => s.ID == newGtd.ID);

                                // With the flag set, an existing row with the same ID is deleted
                                // and submitted first, then the imported record is inserted under
                                // the new user; the result counts as an update, or as an insert
                                // when no row existed.
                                if (askPerson)
                                {
                                    ChangeUser(newGtd, exUser.NewId);

                                    if (oldGtd != null)
                                    {
                                        Context.GTD.DeleteOnSubmit(oldGtd);
                                        Context.SubmitChanges();

                                        deserializeUpdated[exUser.SqlUserName]++;
                                    }
                                    else
                                    {
                                        deserializeInserted[exUser.SqlUserName]++;
                                    }

                                    // Rows in PGC whose OwnerID equals the record ID are removed
                                    // before every insert, in both the overwrite and the
                                    // insert-only path.
                                    Context.ExecuteCommand(@"delete [PGC] where [OwnerID] = {0}", newGtd.ID);
                                    Context.GTD.InsertOnSubmit(newGtd);
                                    Context.SubmitChanges();
                                    _isinserted = true;
                                }
                                else if (oldGtd is null)
                                {
                                    // Without the flag, a record is inserted only when no row has
                                    // its ID; otherwise it counts as skipped and the stored row
                                    // stays as it is.
                                    ChangeUser(newGtd, exUser.NewId);

                                    Context.ExecuteCommand(@"delete [PGC] where [OwnerID] = {0}", newGtd.ID);
                                    Context.GTD.InsertOnSubmit(гтд);
                                    Context.SubmitChanges();
                                    _isinserted = true;

                                    deserializeInserted[exUser.SqlUserName]++;
                                }
                                else
                                {
                                    deserializeSkiped[exUser.SqlUserName]++;
                                }
                                // Removing from the buffer inside this loop is allowed because the
                                // loop runs over the separate _gtds list made by ToList.
                                _lstJsonGtd.Remove(гтд);

                                Context.Dispose();
                                GC.Collect();
                            }

                            // After one user's records, the mapped user is added to Users when no
                            // row has that name and a record was inserted in this pass. The lookup
                            // runs for every extended user on every file, and First throws if no
                            // user has exUser.NewId.
                            if (manager.Context.Users.FirstOrDefault(j => j.name == _lstUsers.First(s => s.Id == exUser.NewId).Name) is null)
                            {
                                if (_isinserted)
                                {
                                    IUsers USR = _lstUsers.First(s => s.Id == exUser.NewId);
                                    manager.Context.Users.InsertOnSubmit(new Users
                                    {
                                        Comment = USR.Comment,
                                        blocked = USR.Blocked,
                                        ID = USR.Id,
                                        Login = USR.Login,
                                        name = USR.Name,
                                        Parameters = USR.Parameters,
                                        RoleId = USR.RoleId,
                                        password = USR.Password,
                                        version = USR.Version,
                                        IsRemote = USR.IsRemote
                                    });
                                    manager.Context.SubmitChanges();
                                }
                            }
                        }
                    }
                    _lstJsonGtd.Clear();
                    i++;
                    // Progress grows by one per file, or by what is left when that is less; after
                    // the last of 3 files, i is 3 and it grows by 0.
                    ProgressManager.Instance().UpdatePercentage((mdl.Count - i) >= 1 ? 1 : (mdl.Count - i));
                }
                // Reloads the users context's Users rows from the database so that its cached
                // entities show the inserts above.
                manager.Context.Refresh(RefreshMode.OverwriteCurrentValues, manager.Context.Users);
            }
            return null;
        }

        /// <summary>
        /// Moves a record to newId. The &lt;UserID&gt; element in XmlProperties is replaced whether
        /// the old GUID is written in lower or upper case, XmlCRC is recomputed from the new XML,
        /// and then UserID is set. UserID must not be null, because .Value throws otherwise;
        /// records reach here only after matching a non-null ID.
        /// </summary>
        private void ChangeUser(GTD newGtd, Guid newId)
        {
            StringBuilder str = new StringBuilder(newGtd.XmlProperties);
            string oldguid = string.Format("<UserID>{0}</UserID>", newGtd.UserID.Value.ToString());
            string oldguidtoUpper = string.Format("<UserID>{0}</UserID>", newGtd.UserID.Value.ToString().ToUpper());
            string newguid = string.Format("<UserID>{0}</UserID>", newId.ToString());

            newGtd.XmlProperties = str.Replace(oldguid, newguid).Replace(oldguidtoUpper, newguid).ToString();
            newGtd.XmlCRC = CRC32.CRC(newGtd.XmlProperties);
            newGtd.UserID = newId;
        }

        public int GetModelType()
        {
            return ModelType;
        }


        /// <summary>
        /// Copies failure results into the report; success is Count minus crashes, so Count 10 with
        /// 2 crashes gives 8. The failure list is shared by reference, so later additions also show
        /// in the report.
        /// </summary>
        public void GetExportReport(IModelsInfo modelsInfo)
        {
            modelsInfo.ErrorCount = CrashRecords;
            modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
            modelsInfo.FailedEntriesErrorDescriptionList = _lstFailedDocsDescr;
        }
    }
}
