/*
 * Exports act and invoice documents (the ActDoc table) created within a date range, writing one
 * indented JSON file per row, and imports such files back while rebinding each document to a user
 * in the target database. GetSqlData must run first: it clamps and stores the range in _bd and _ed
 * and the row count in _docCount, and these bound SerializeToJson's paging loop. Deserialize reads
 * files in batches of 100 and groups them by exported user. It then inserts, replaces or skips
 * each row and tallies per-user counts in four dictionaries that are exposed through properties.
 * Each method that queries the database opens a new DataModelDataContext from ThisConnectionString
 * and disposes it before returning.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using static Isdoc_lib.ExClasses;
using Newtonsoft.Json;

namespace sdoc_lib.Models.CASH
{
    internal class DataManagerActDoc : IModelProvider
    {
        /// <summary>
        /// Each database method reassigns this field and disposes it at the end, so between calls
        /// it holds a disposed context.
        /// </summary>
        public DataModelDataContext Context;
        private const int ModelType = 1;
        /// <summary>
        /// Set by GetSqlData. SerializeToJson pages until skipCount reaches it, so if GetSqlData
        /// was never called the value stays 0 and the export writes an empty folder.
        /// </summary>
        private int _docCount;
        public int DocType;
        /// <summary>
        /// Counts rows skipped after a failed query. SerializeToJson resets it, and GetExportReport
        /// reports it as ErrorCount.
        /// </summary>
        public int CrashRecords;

        private List<ActDoc> _lstSqlActDoc = new List<ActDoc>();
        private List<ActDoc> _lstJsonActDoc = new List<ActDoc>();
        /// <summary>
        /// Gets two entries per skipped row: the failing query with its parameters, then the
        /// exception messages.
        /// </summary>
        private readonly List<string> _lstFailedActDocsDescr = new List<string>();

        /// <summary>
        /// Default to the full DateTime range until GetSqlData replaces them.
        /// </summary>
        private DateTime _bd = DateTime.MinValue;
        private DateTime _ed = DateTime.MaxValue;

        /// <summary>
        /// Page size for the export. It drops to 1 on the first query failure and is never reset
        /// for this instance.
        /// </summary>
        private int Part = 100;

        public string HumanName = "Акты и Счета Фактуры (кассовый блок)";
        public string ThisConnectionString = "";

        /// <summary>
        /// Keyed by SqlUserName. Deserialize clears all four and refills them.
        /// </summary>
        private Dictionary<string, int> deserializeCount = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();

        public string ModelName => "ActDoc";
        public string Name => HumanName;
        public Dictionary<string, int> DeserializeCount => deserializeCount;
        public Dictionary<string, int> DeserializeInserted => deserializeInserted;
        public Dictionary<string, int> DeserializeUpdated => deserializeUpdated;
        public Dictionary<string, int> DeserializeSkiped => deserializeSkiped;

        /// <summary>
        /// Stores the connection string. The context created here is disposed at once, so no
        /// connection stays open.
        /// </summary>
        public DataManagerActDoc(string connectionString)
        {
            ThisConnectionString = connectionString;
            Context = new DataModelDataContext(connectionString)
            {
                CommandTimeout = 300
            };
            Context.Dispose();
        }
        public Filter Filter { get; set; }
        /// <summary>
        /// Accepts exactly two DateTime values, start then end. Any other input disposes the
        /// context and returns null.
        /// </summary>
        public IModelsInfo GetSqlData(object[] parameters)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            if (parameters.Count() == 2 && parameters[0] is DateTime && parameters[1] is DateTime)
            {
                _bd = (DateTime)parameters[0];
                _ed = (DateTime)parameters[1];

                ModelsInfo info = new ModelsInfo
                {
                    ModelType = 1,
                    ModelName = ModelName,
                    HumanName = HumanName,
                    IsSelected = true,
                    ModelAccess = this
                };

                // A start date outside 1800-01-01..2079-06-06, on either side, becomes the lower
                // bound. For example, DateTime.MinValue becomes 1800-01-01.
                if (_bd < Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture) ||
                    _bd > Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture))
                {
                    _bd = Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture);
                }
                // An end date outside the same window becomes 2079-06-06, so DateTime.MaxValue is
                // cut down to the upper bound.
                if (_ed < Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture) ||
                    _ed > Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture))
                {
                    _ed = Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture);
                }

                // Compares CreateDate.Date, so both bounds include whole days. A document created
                // late on the end day still counts, because its time part is dropped.
                _docCount = info.Count = Context.ActDoc.Count(s => _bd <= s.CreateDate.Date &&
                    s.CreateDate.Date <= _ed);
                Context.Dispose();
                return info;
            }
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Returns the UserID of each exported document, with repeats and without nulls, together
        /// with ModelName. A null jsonFolderPath writes nothing and returns an empty list.
        /// </summary>
        public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            CrashRecords = 0;

            bool diePlease = true;
            List<Guid> users = new List<Guid>();

            int skipCount = 0;

            if (jsonFolderPath != null)
            {
                // The target is jsonFolderPath\ActDoc. It is deleted and recreated so that
                // FileMode.CreateNew below does not hit files left by an earlier export.
                if (Directory.Exists(jsonFolderPath = jsonFolderPath + "\\" + ModelName))
                {
                    Directory.Delete(jsonFolderPath, true);
                }
                Directory.CreateDirectory(jsonFolderPath);

                while (skipCount < _docCount)
                {
                    // If the query below throws, _lstSqlActDoc still refers to this cleared list.
                    // The foreach then writes nothing instead of rewriting the previous page,
                    // which CreateNew would reject.
                    _lstSqlActDoc.Clear();
                    try
                    {
                        _lstJsonActDoc = Context.ActDoc.ToList();

                        // Fetches the next page of at most Part rows within the clamped range,
                        // using the same filter as the count in GetSqlData.
                        _lstSqlActDoc = Context.ActDoc.Where(s =>
                            _bd <= s.CreateDate.Date &&
                            s.CreateDate.Date <= _ed)
                            .Skip(skipCount)
                            .Take(Part)
                            .ToList();

                        // Reports the rows in this page, min(Part, remaining). With 250 documents
                        // and skipCount 200 it reports 50.
                        ProgressManager.Instance()
                            .UpdatePercentage(_docCount - skipCount >= Part ? Part : _docCount - skipCount);
                        skipCount += Part;
                    }
                    catch (Exception e)
                    {
                        // The first failure only clears diePlease and sets Part to 1, so the same
                        // offset is retried one row at a time. Each later failure records
                        // descriptions, increments CrashRecords and steps past one row.
                        if (!diePlease)
                        {
                            _lstFailedActDocsDescr.Add($"Нарушена интегральность при выполнении выражения" +
                                $" '_lstSqlActDoc = Context.ActDoc.Where(s =>" +
                                $"_bd <= s.CreateDate.Date &&s.CreateDate.Date <= _ed)" +
                                $".Skip(skipCount).Take(Part).ToList()'.\r\n" +
                                $"Где _bd: {_bd.ToShortDateString()}, _ed: {_ed.ToShortDateString()}, skipCount: " +
                                $"'{skipCount}', Part: '{Part}'.");
                            _lstFailedActDocsDescr.Add($"Описание ошибки:\r\n{e.Message}\r\n" +
                                    $"{e?.InnerException?.Message ?? string.Empty}");
                            CrashRecords++;
                            ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ?
                                    Part : _docCount - skipCount);
                            skipCount += Part;
                        }
                        else
                        {
                            diePlease = false;
                        }

                        Part = 1;
                    }

                    // Each row becomes _<ID>.JSON in the model folder. Its UserID, when present,
                    // is collected for the caller.
                    foreach (ActDoc item in _lstSqlActDoc)
                    {
                        if (item.UserID != null) users.Add(item.UserID.Value);

                        using (FileStream stream = File.Open(jsonFolderPath + "\\_" + item.ID +
                                                                    ".JSON", FileMode.CreateNew))
                        using (StreamWriter file = new StreamWriter(stream))
                        {
                            JsonSerializer serializer = new JsonSerializer();
                            using (JsonTextWriter writer = new JsonTextWriter(file) { Formatting = Formatting.Indented })
                            {
                                serializer.Serialize(writer, item);
                            }
                        }
                    }
                }
            }

            Context.Dispose();
            return new Tuple<List<Guid>, string>(users, ModelName);
        }

        /// <summary>
        /// Counts the files in jsonFolderPath\ActDoc\ without opening them. A null path leaves
        /// Count unset, and a missing folder makes Directory.GetFiles throw.
        /// </summary>
        public IModelsInfo GetJsonData(string jsonFolderPath)
        {
            ModelsInfo info = new ModelsInfo();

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

        public void InitFilter(object[] parameters)
        {
        }
        public void SetFilter(List<object> list, bool ismart)
        {
        }
        /// <summary>
        /// Expects folder, extended users, users, IModelsInfo and a replace flag, in that order. If
        /// the parameters do not match, nothing is imported. It returns null in every case.
        /// </summary>
        public object[] Deserialize(object[] parameters)
        {
            deserializeCount.Clear();
            deserializeInserted.Clear();
            deserializeUpdated.Clear();
            deserializeSkiped.Clear();
            _lstJsonActDoc.Clear();

            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;

            if (parameters.Count() == 5 && parameters[0] is string && parameters[1] is List<IUsersExtendedModel>
                && parameters[2] is List<IUsers> && parameters[3] is IModelsInfo && parameters[4] is bool)
            {
                string folder = (string)parameters[0];
                List<IUsersExtendedModel> exUsers = (List<IUsersExtendedModel>)parameters[1];
                List<IUsers> users = (List<IUsers>)parameters[2];
                IModelsInfo info = (IModelsInfo)parameters[3];
                bool replace = (bool)parameters[4];

                string[] files = Directory.GetFiles(folder + "\\" + ModelName + "\\");
                int skipCount = 0;

                sdoc_lib.Models.USERS.DataManager userDm = new sdoc_lib.Models.USERS.DataManager(ThisConnectionString);

                // The list is replaced by AddAndNewSqlUsers' result, and the name matching below
                // uses that returned list.
                users = userDm.AddAndNewSqlUsers(users);

                // Sets NewId from the user whose Name equals SqlUserName. If several match, the
                // last one wins. If none match, NewId keeps its earlier value.
                foreach (IUsersExtendedModel item in exUsers)
                {

                    foreach (IUsers item1 in users)
                    {
                        if (item.SqlUserName == item1.Name)
                            item.NewId = item1.Id;
                    }
                }

                // Duplicate SqlUserName values share one tally entry, which starts at 0.
                foreach (IUsersExtendedModel user in exUsers)
                {
                    if (!deserializeCount.ContainsKey(user.SqlUserName))
                    {
                        deserializeCount.Add(user.SqlUserName, 0);
                        deserializeInserted.Add(user.SqlUserName, 0);
                        deserializeUpdated.Add(user.SqlUserName, 0);
                        deserializeSkiped.Add(user.SqlUserName, 0);
                    }
                }

                // The loop is bounded by info.Count, not files.Length, and moves in steps of 100
                // files in the order Directory.GetFiles returns them.
                while (skipCount < info.Count)
                {
                    foreach (string item in files.Skip(skipCount).Take(100).ToList())
                    {
                        FileStream fs = File.Open(item, FileMode.Open);
                        using (fs)
                        using (StreamReader sr = new StreamReader(fs))
                        using (JsonTextReader reader = new JsonTextReader(sr))
                        {
                            JsonSerializer serializer = new JsonSerializer();
                            _lstJsonActDoc.Add(serializer.Deserialize(reader, typeof(ActDoc)) as ActDoc);
                        }
                        fs.Close();
                    }
                    foreach (IUsersExtendedModel exUser in exUsers)
                    {
                        bool submit = false;
                        if (exUser != null)
                        {
                            Guid userId = exUser.Id;
                            // Matches documents by the exported user id (exUser.Id). NewId is the
                            // id the documents receive in the target database.
                            List<ActDoc> stdAct = _lstJsonActDoc.Where(s => s.UserID == userId).ToList();

                            deserializeCount[exUser.SqlUserName] = deserializeCount[exUser.SqlUserName] + stdAct.Count;

                            foreach (ActDoc actd in stdAct)
                            {
                                // An existing row with the same ID decides whether the document
                                // counts as updated, inserted or skipped.
                                ActDoc delAct = Context.ActDoc.FirstOrDefault(s => s.ID == actd.ID);

                                // With replace, the existing row's deletion is committed before
                                // the document is inserted with that same ID. Without replace,
                                // existing rows are left untouched and counted as skipped.
                                if (replace)
                                {
                                    ChangeUser(actd, exUser.NewId);
                                    if (delAct != null)
                                    {
                                        Context.ActDoc.DeleteOnSubmit(delAct);
                                        Context.SubmitChanges();
                                        deserializeUpdated[exUser.SqlUserName]++;
                                    }
                                    else
                                    {
                                        deserializeInserted[exUser.SqlUserName]++;
                                    }
                                    Context.ActDoc.InsertOnSubmit(actd);
                                    Context.SubmitChanges();
                                    submit = true;
                                }
                                else if (delAct == null)
                                {
                                    ChangeUser(actd, exUser.NewId);
                                    Context.ActDoc.InsertOnSubmit(actd);
                                    Context.SubmitChanges();
                                    submit = true;
                                    deserializeInserted[exUser.SqlUserName]++;
                                }
                                else
                                {
                                    deserializeSkiped[exUser.SqlUserName]++;
                                }
                                // Documents whose UserID matches no extended user stay in the
                                // batch and are dropped uncounted when it is cleared.
                                _lstJsonActDoc.Remove(actd);
                            }

                            // The name lookup runs before submit is checked. For every non-null
                            // extended user, users must therefore hold an entry whose Id equals
                            // NewId, or First throws. The user row is added only after an insert
                            // and only when no row with that name exists.
                            if (userDm.Context.Users.FirstOrDefault(j => j.name == users.First(s => s.Id == exUser.NewId).Name)
                                == null && submit)
                            {
                                IUsers standardUser = users.First(s => s.Id == exUser.NewId);
                                userDm.Context.Users.InsertOnSubmit(new USERS.Users
                                {

                                    Comment = standardUser.Comment,
                                    blocked = standardUser.Blocked,
                                    ID = standardUser.Id,
                                    Login = standardUser.Login,
                                    name = standardUser.Name,
                                    Parameters = standardUser.Parameters,
                                    RoleId = standardUser.RoleId,
                                    password = standardUser.Password,
                                    version = standardUser.Version,
                                    IsRemote = standardUser.IsRemote
                                });
                                userDm.Context.SubmitChanges();
                            }
                        }
                    }

                    _lstJsonActDoc.Clear();
                    // Progress is computed after skipCount advances, so it reflects the files
                    // still left rather than the batch just stored.
                    skipCount += 100;
                    ProgressManager.Instance().UpdatePercentage(info.Count - skipCount >= 100 ? 100 :
                        info.Count - skipCount);
                }
            }
            Context.Dispose();
            return null;
        }
        /// <summary>
        /// Rewrites &lt;UserID&gt;old&lt;/UserID&gt; in XmlProperties to the new id. It matches
        /// both the lowercase Guid.ToString() form and the upper-case form, then sets UserID. A
        /// null XmlProperties comes back as an empty string through StringBuilder.
        /// </summary>
        private void ChangeUser(ActDoc newActDoc, Guid newId)
        {
            StringBuilder sb = new StringBuilder(newActDoc.XmlProperties);
            string oldXmlUser = string.Format("<UserID>{0}</UserID>", newActDoc.UserID.ToString());
            string oldXmlUpperUser = string.Format("<UserID>{0}</UserID>", newActDoc.UserID.ToString().ToUpper());
            string newXmlUser = string.Format("<UserID>{0}</UserID>", newId.ToString());

            newActDoc.XmlProperties = sb.Replace(oldXmlUser, newXmlUser).Replace(oldXmlUpperUser, newXmlUser).ToString();
            newActDoc.UserID = newId;
        }

        public int GetModelType()
        {
            return ModelType;
        }
        /// <summary>
        /// SuccessCount is Count minus CrashRecords, for example 250 - 2 = 248. The description
        /// list is passed by reference, not copied.
        /// </summary>
        public void GetExportReport(IModelsInfo modelsInfo)
        {
            modelsInfo.ErrorCount = CrashRecords;
            modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
            modelsInfo.FailedEntriesErrorDescriptionList = _lstFailedActDocsDescr;
        }
    }
}
