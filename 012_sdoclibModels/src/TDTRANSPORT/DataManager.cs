/*
 * Moves TDTransport records between a SQL database and a folder of JSON files, one file per
 * record. GetSqlData counts the rows whose creation date falls in a requested range and stores
 * that range and count, and SerializeToJson then pages through those rows to write the files.
 * GetJsonData counts the files in the model folder, and Deserialize reads them back in batches of
 * 100, reassigns each record to a new user id and inserts or replaces it in the database. The
 * shared Context field is rebuilt from ThisConnectionString at the start of each working method
 * and disposed before it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Isdoc_lib;
using static Isdoc_lib.ExClasses;
using Newtonsoft.Json;
using sdoc_lib.Models.USERS;

namespace sdoc_lib.Models.TDTRANSPORT
{
    public class DataManager: IModelProvider
    {
        /// <summary>
        /// Rebuilt at the start of GetSqlData, SerializeToJson and Deserialize and disposed before
        /// each returns, so it cannot be used between calls.
        /// </summary>
        public DataModelDataContext Context;

        /// <summary>
        /// Holds the current page of rows read from SQL in SerializeToJson, and is replaced on each
        /// successful page fetch.
        /// </summary>
        private List<TDTransport> _lstSqlTdTransport = new List<TDTransport>();

        /// <summary>
        /// Batch buffer for Deserialize. It is filled with up to 100 records read from files and
        /// drained as records are matched to users. It is cleared at the end of each batch, so
        /// records whose UserID matches no user are dropped.
        /// </summary>
        private List<TDTransport> _lstJsonTDTransport = new List<TDTransport>();

        private const int ModelType = 1;

        /// <summary>
        /// Messages appended when a page fetch fails in SerializeToJson, handed to the caller by
        /// GetExportReport.
        /// </summary>
        private List<string> _lstFailedTDTransportDocsDescr = new List<string>();

        /// <summary>
        /// Row count set by GetSqlData. SerializeToJson loops only while its offset is below this
        /// count, so without an earlier GetSqlData call it writes nothing.
        /// </summary>
        private int _docCount;

        /// <summary>
        /// Creation-date bounds, inclusive at both ends, set by GetSqlData and reused by the query
        /// in SerializeToJson.
        /// </summary>
        private DateTime _bd = DateTime.MinValue;

        private DateTime _ed = DateTime.MaxValue;

        /// <summary>
        /// Page size for SerializeToJson. It starts at 100 and is set to 1 after a page fetch
        /// fails, so the remaining rows are fetched one at a time.
        /// </summary>
        private int Part = 100;

        /// <summary>
        /// Number of rows that could not be fetched during the last SerializeToJson call, reset at
        /// its start.
        /// </summary>
        public int CrashRecords;

        public string HumanName = "Транспортные декларации";

        public string ThisConnectionString = "";

        public string ModelName
        {
            get
            {
                return "TDTransport";
            }
        }

        public string Name
        {
            get
            {
                return HumanName;
            }
        }

        /// <summary>
        /// Per-user counters for the last Deserialize call, keyed by SqlUserName and cleared at its
        /// start: records found, inserted, replaced and skipped.
        /// </summary>
        private Dictionary<string, int> deserializeCount = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();

        public Dictionary<string, int> DeserializeCount
        {
            get => deserializeCount;
        }
        public Dictionary<string, int> DeserializeInserted
        {
            get => deserializeInserted;
        }
        public Dictionary<string, int> DeserializeUpdated
        {
            get => deserializeUpdated;
        }
        public Dictionary<string, int> DeserializeSkiped
        {
            get => deserializeSkiped;
        }

        public Filter Filter { get; set; }
        public void InitFilter(object[] parameters)
        {
            throw new NotImplementedException();
        }

        public void SetFilter(List<object> list, bool ismart)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Keeps only the connection string; the context built here is disposed at once, and every
        /// working method builds its own.
        /// </summary>
        public DataManager(string connectionString)
        {
            ThisConnectionString = connectionString;
            Context = new DataModelDataContext(connectionString);
            Context.CommandTimeout = 300;
            Context.Dispose();
        }

        /// <summary>
        /// Expects exactly two DateTime parameters, begin and end; any other shape returns null and
        /// leaves the stored range and count unchanged. A begin outside 1800-01-01..2079-06-06
        /// becomes the lower bound and an end outside it becomes the upper bound, so
        /// DateTime.MinValue and DateTime.MaxValue widen to 1800-01-01 and 2079-06-06.
        /// </summary>
        public IModelsInfo GetSqlData(object[] parameters)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            if (parameters.Count() == 2 && parameters[0] is DateTime && parameters[1] is DateTime)
            {
                _bd = (DateTime) parameters[0];
                _ed = (DateTime) parameters[1];
                var info = new ModelsInfo() {ModelType = 1, ModelName = ModelName, HumanName = HumanName, IsSelected = true, ModelAccess = this};
                if (_bd < Convert.ToDateTime("1800-01-01", System.Globalization.CultureInfo.InvariantCulture) || _bd > Convert.ToDateTime("2079-06-06", System.Globalization.CultureInfo.InvariantCulture))
                {
                    _bd = Convert.ToDateTime("1800-01-01", System.Globalization.CultureInfo.InvariantCulture);
                }

                if (_ed < Convert.ToDateTime("1800-01-01", System.Globalization.CultureInfo.InvariantCulture) || _ed > Convert.ToDateTime("2079-06-06", System.Globalization.CultureInfo.InvariantCulture))
                {
                    _ed = Convert.ToDateTime("2079-06-06", System.Globalization.CultureInfo.InvariantCulture);
                }
                // Only the date part of CreateDate is compared, so a row created at 15:30 on the
                // end date still counts. The result is also kept in _docCount because
                // SerializeToJson pages against this same filter.
                _docCount = info.Count = Context.TDTransport.Count(s => _bd <= s.CreateDate.Date && s.CreateDate.Date <= _ed);
                Context.Dispose();
                return info;
            }
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Writes every row in the range stored by GetSqlData to
        /// &lt;jsonFolderPath&gt;\TDTransport\_&lt;ID&gt;.JSON. It returns the model name and the
        /// UserID of each written row, one entry per row, so a repeated id appears repeatedly. With
        /// a null folder nothing is written and the list is empty.
        /// </summary>
        public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            CrashRecords = 0;
            bool isFirstTry = true;
            var usersLst = new List<Guid>();
            int skipCount = 0;
            if (jsonFolderPath != null)
            {
                // The model folder is deleted and recreated so it starts empty, because the
                // CreateNew open below throws if the file already exists.
                jsonFolderPath = jsonFolderPath + "\\" + ModelName;
                if (Directory.Exists(jsonFolderPath))
                {
                    Directory.Delete(jsonFolderPath, true);
                }
                Directory.CreateDirectory(jsonFolderPath);
                while (skipCount < _docCount)
                {
                    _lstSqlTdTransport.Clear();
                    try
                    {
                        _lstSqlTdTransport = Context.TDTransport.Where(s => _bd <= s.CreateDate.Date && s.CreateDate.Date <= _ed).Skip(skipCount).Take(Part).ToList();     
                        // Progress advances by the size of this page: with 250 rows at offset 200
                        // and Part 100, it reports 50.
                        ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : (_docCount - skipCount));
                        skipCount += Part;
                    }
                    catch (Exception e)
                    {
                        // The first failure only switches to single-row pages and retries from the
                        // same offset. Each later failure logs the query and the error, counts one
                        // crashed record and skips ahead by Part, which is 1 by then, so only the
                        // failing row is lost. The flag is never set back.
                        if (!isFirstTry)
                        {
                            _lstFailedTDTransportDocsDescr.Add(
                                $"Нарушена интегральность при выполнении выражения '_lstSqlTdTransport = Context.TDTransport.Where(s =>_bd <= s.CreateDate.Date &&s.CreateDate.Date <= _ed).Skip(skipCount).Take(Part).ToList()'.\r\nГде _bd: {_bd.ToShortDateString()}, _ed: {_ed.ToShortDateString()}, skipCount: '{skipCount}', Part: '{Part}'.");
                            _lstFailedTDTransportDocsDescr.Add("Описание ошибки:\r\n" + e.Message + "\r\n" + (e.InnerException?.Message ?? string.Empty));
                            CrashRecords++;
                            ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : (_docCount - skipCount));
                            skipCount += Part;
                        }
                        else
                        {
                            isFirstTry = false;
                        }

                        // The continue skips the file writing below, because this page was not
                        // fetched.
                        Part = 1;
                        continue;
                    }
                    foreach (var tDTransport in _lstSqlTdTransport)
                    {
                        usersLst.Add(tDTransport.UserID);
                        // Writes the whole entity as indented JSON, one file per row, named after
                        // its primary key.
                        using (FileStream fs = File.Open(jsonFolderPath + "\\" + "_" + tDTransport.ID + ".JSON", FileMode.CreateNew))
                        using (StreamWriter sw = new StreamWriter(fs))
                        using (JsonTextWriter jw = new JsonTextWriter(sw))
                        {
                            jw.Formatting = Newtonsoft.Json.Formatting.Indented;
                            JsonSerializer ser = new JsonSerializer();
                            ser.Serialize(jw, tDTransport);
                        }
                    }
                }
            }
            Context.Dispose();
            return new Tuple<List<Guid>, string>(usersLst, ModelName);
        }

        /// <summary>
        /// Counts the files in &lt;jsonFolderPath&gt;\TDTransport\ as the number of records to
        /// import, and Deserialize uses that count to bound its batches. With a null path, Count is
        /// left as ModelsInfo sets it.
        /// </summary>
        public IModelsInfo GetJsonData(string jsonFolderPath)
        {
            var info = new ModelsInfo();
            if (jsonFolderPath != null)
            {
                info.Count = Directory.GetFiles(jsonFolderPath + "\\" + ModelName + "\\").Count();
            }
            info.ModelType = 1;
            info.HumanName = HumanName;
            info.ModelName = ModelName;
            info.IsSelected = true;
            info.ModelAccess = this;
            return info;
        }

        /// <summary>
        /// Expects five parameters: the export root folder, the extended users, the target users,
        /// the IModelsInfo from GetJsonData and a rewrite flag. Any other shape does nothing. It
        /// returns null in both cases, and results are read from the Deserialize counters.
        /// </summary>
        public object[] Deserialize(object[] parameters)
        {
            deserializeCount.Clear();
            deserializeInserted.Clear();
            deserializeUpdated.Clear();
            deserializeSkiped.Clear();

            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            if (parameters.Count() == 5 && parameters[0] is string && parameters[1] is List<IUsersExtendedModel> &&
                parameters[2] is List<IUsers> && parameters[3] is IModelsInfo && parameters[4] is bool)
            {
                var path = (string) parameters[0] + "\\" + ModelName + "\\";
                var users = (List<IUsersExtendedModel>)parameters[1];
                var usersList = (List<IUsers>)parameters[2];
                var modelsInfo = (IModelsInfo)parameters[3];
                bool rewriteJsons = (bool) parameters[4];

                var files = Directory.GetFiles(path);
                int skipCount = 0;

                // Target users go through USERS.DataManager first. Each extended user whose
                // SqlUserName equals a target user's Name then gets that user's Id as NewId, and
                // an extended user with no match keeps the NewId it already had.
                USERS.DataManager usrMngr = new USERS.DataManager(ThisConnectionString);
                usersList = usrMngr.AddAndNewSqlUsers(usersList);

                foreach (var exUser in users)
                {
                    foreach (var realUser in usersList)
                    {
                        if (exUser.SqlUserName == realUser.Name)
                        {
                            exUser.NewId = realUser.Id;
                        }
                    }
                }

                foreach (var exUser in users)
                {
                    // Extended users with the same SqlUserName share one set of counters, each
                    // started at zero.
                    if (!deserializeCount.ContainsKey(exUser.SqlUserName))
                    {
                        deserializeCount.Add(exUser.SqlUserName, 0);
                        deserializeInserted.Add(exUser.SqlUserName, 0);
                        deserializeUpdated.Add(exUser.SqlUserName, 0);
                        deserializeSkiped.Add(exUser.SqlUserName, 0);
                    }
                }

                // Files are read 100 at a time: 250 files give batches at offsets 0, 100 and 200,
                // and the last batch holds 50.
                while (skipCount < modelsInfo.Count)
                {
                    foreach (string file in files.Skip(skipCount).Take(100).ToList())
                    {
                        using (FileStream fs = File.Open(file, FileMode.Open))
                        using (StreamReader sw = new StreamReader(fs))
                        using (JsonTextReader jw = new JsonTextReader(sw))
                        {
                            JsonSerializer ser = new JsonSerializer();
                            _lstJsonTDTransport.Add(ser.Deserialize(jw, typeof(TDTransport)) as TDTransport);
                        }
                    }
                    foreach (var exUser in users)
                    {
                        bool hasChanges = false;
                        if (exUser != null)
                        {
                            var usrId = exUser.Id;
                            // Records are matched on their old UserID against the extended user's
                            // Id, then moved to NewId before saving.
                            var itemsToDeserialize = _lstJsonTDTransport.Where(s => s.UserID == usrId).ToList();
                            deserializeCount[exUser.SqlUserName] += itemsToDeserialize.Count;
                            foreach (var tdTransport in itemsToDeserialize)
                            {
                                var queryItem = Context.TDTransport.FirstOrDefault(s => s.ID == tdTransport.ID);
                                // With rewrite on, an existing row with the same ID is deleted and
                                // submitted before the new record is inserted, because both carry
                                // the same primary key. That case counts as updated and a new row
                                // as inserted. With rewrite off, existing rows are left untouched
                                // and counted as skipped.
                                if (rewriteJsons)
                                {
                                    ChangeUser(tdTransport, exUser.NewId);
                                    if (queryItem != null)
                                    {
                                        Context.TDTransport.DeleteOnSubmit(queryItem);
                                        Context.SubmitChanges();
                                        deserializeUpdated[exUser.SqlUserName]++;
                                    }
                                    else
                                    {
                                        deserializeInserted[exUser.SqlUserName]++;
                                    }

                                    Context.TDTransport.InsertOnSubmit(tdTransport);
                                    Context.SubmitChanges();
                                    hasChanges = true;
                                }
                                else
                                {
                                    if (queryItem == null)
                                    {
                                        ChangeUser(tdTransport, exUser.NewId);
                                        Context.TDTransport.InsertOnSubmit(tdTransport);
                                        Context.SubmitChanges();
                                        hasChanges = true;
                                        deserializeInserted[exUser.SqlUserName]++;
                                    }
                                    else { deserializeSkiped[exUser.SqlUserName]++; }
                                } 
                                _lstJsonTDTransport.Remove(tdTransport);
                            }
                            // The target user is added to the users table only when this batch
                            // saved at least one of its records and no row with the same name
                            // exists there yet.
                            if (usrMngr.Context.Users.FirstOrDefault(j => j.name == usersList.First(s => s.Id == exUser.NewId).Name) == null && hasChanges == true)
                            {
                                var nUser = usersList.First(s => s.Id == exUser.NewId);
                                usrMngr.Context.Users.InsertOnSubmit(new Users { Comment = nUser.Comment, blocked = nUser.Blocked, ID = nUser.Id, Login = nUser.Login, name = nUser.Name, Parameters = nUser.Parameters, RoleId = nUser.RoleId, password = nUser.Password, version = nUser.Version, IsRemote = nUser.IsRemote });
                                usrMngr.Context.SubmitChanges(); 
                            }
                        }
                    }
                    _lstJsonTDTransport.Clear();
                    skipCount += 100;
                    ProgressManager.Instance().UpdatePercentage(modelsInfo.Count - skipCount >= 100 ? 100 : (modelsInfo.Count - skipCount));
                }
            }
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Replaces the &lt;UserID&gt; element in the stored XML, matching both the lowercase form
        /// that Guid.ToString produces and its uppercase form, then recomputes XmlCRC over the new
        /// XML. UserID is assigned last because both search strings are built from the old value.
        /// </summary>
        private void ChangeUser(TDTransport tdTransport, Guid newId)
        {
            var strBuilder = new StringBuilder(tdTransport.XMLProperties);
            var stringToReplace1 = $"<UserID>{tdTransport.UserID.ToString()}</UserID>";
            var stringToReplace2 = $"<UserID>{tdTransport.UserID.ToString().ToUpper()}</UserID>";
            var newString = $"<UserID>{newId.ToString()}</UserID>";
            tdTransport.XMLProperties = strBuilder.Replace(stringToReplace1, newString).Replace(stringToReplace2, newString).ToString();
            tdTransport.XmlCRC = CRC32.CRC(tdTransport.XMLProperties);
            tdTransport.UserID = newId;
        }

        public int GetModelType()
        {
            return ModelType;
        }

        /// <summary>
        /// Fills the export result from the last SerializeToJson run: with Count 250 and 3 crashed
        /// rows, it reports 3 errors and 247 successes.
        /// </summary>
        public void GetExportReport(IModelsInfo modelsInfo)
        {
            modelsInfo.ErrorCount = CrashRecords;
            modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
            modelsInfo.FailedEntriesErrorDescriptionList = _lstFailedTDTransportDocsDescr;
        }
    }
}
