/*
 * Copies MDP records between the SQL database and a folder of JSON files, one file per record, as
 * an IModelProvider. The constructor sets the filter columns and the names that follow from the
 * document type. InitFilter lists the records of a date window for choosing, and Chosen narrows
 * later queries to the chosen ones. GetSqlData must run before SerializeToJson, because it stores
 * the window and the record count that bound the paging loop; GetExportReport then reads the
 * failures that export left behind. GetJsonData counts the exported files, and Deserialize reads
 * them back in batches of 100, maps their users by name and inserts or replaces records by NumID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Isdoc_lib;
using static Isdoc_lib.ExClasses;
using Newtonsoft.Json;

namespace sdoc_lib.Models.MDP
{
    /// <summary>
    /// Holds the window, page size, counters and statistics that the export and import methods
    /// share, so their results depend on which of them ran earlier on the same instance.
    /// </summary>
    public class DataManager : IModelProvider
    {
        /// <summary>
        /// GetSqlData, SerializeToJson and Deserialize replace this with a new context at their
        /// start and dispose it at their end, so between calls it refers to a disposed context.
        /// </summary>
        public DataModelDataContext Context;

        /// <summary>
        /// Returned by GetModelType and put on every ModelsInfo this class builds.
        /// </summary>
        private const int ModelType = 1;
        /// <summary>
        /// Set by GetSqlData. SerializeToJson pages until its offset reaches this count, so while
        /// it is 0 an export only recreates the empty folder.
        /// </summary>
        private int _docCount;

        /// <summary>
        /// The page of records read by the current export step. It is cleared before each query, so
        /// a failed query leaves nothing to write.
        /// </summary>
        private List<MDP> _lstSqlMdp = new List<MDP>();
        /// <summary>
        /// Records deserialized from the current batch of files; emptied after each batch.
        /// </summary>
        private List<MDP> _lstJsonMdp = new List<MDP>();
        /// <summary>
        /// Export failure messages, two per skipped page. Nothing in the class clears it, and
        /// GetExportReport hands out this same list.
        /// </summary>
        private readonly List<string> _lstFailedMDPsDescr = new List<string>();

        /// <summary>
        /// The date window; it is clamped to the range tested in InitFilter and GetSqlData before
        /// any query uses it.
        /// </summary>
        private DateTime _bd = DateTime.MinValue;
        private DateTime _ed = DateTime.MaxValue;
        /// <summary>
        /// Export page size. After the first failed query it becomes 1, and nothing in the class
        /// sets it back to 100.
        /// </summary>
        private int Part = 100;

        /// <summary>
        /// Names both the model and the JSON subfolder: type 3 gives "MDP", 1000 gives "MDP1000",
        /// and any other type an empty string.
        /// </summary>
        public string ModelName
        {
            get
            {
                switch (DocType)
                {
                    case 3:
                        return "MDP";

                    case 1000:
                        return "MDP1000";

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Starts as 3; the constructor replaces it with its documentType.
        /// </summary>
        public int DocType = 3;

        /// <summary>
        /// The constructor replaces this for types 3 and 1000; other types keep this value.
        /// </summary>
        public string HumanName = "Книжка МДП";
        
        /// <summary>
        /// Counts pages skipped after a failed query; reset at the start of each export.
        /// </summary>
        public int CrashRecords;
        
        public string Name => HumanName;

        /// <summary>
        /// Per-user import statistics keyed by SqlUserName, refilled by each Deserialize call.
        /// </summary>
        public Dictionary<string, int> DeserializeCount => deserializeCount;
        public Dictionary<string, int> DeserializeInserted => deserializeInserted;
        public Dictionary<string, int> DeserializeUpdated => deserializeUpdated;
        public Dictionary<string, int> DeserializeSkiped => deserializeSkiped;

        /// <summary>
        /// Each operation builds its own context from this string.
        /// </summary>
        public string ThisConnectionString = string.Empty;

        /// <summary>
        /// Holds the grid columns and the listed records; Chosen reads its List.
        /// </summary>
        public Filter Filter { get; set; }

        /// <summary>
        /// As the declarations' DataManager (GTD) does: with a date window (begin, end) the MDPs of
        /// that window are listed in Filter.List to be chosen (listed again only when the window
        /// changes); without one every listed MDP is chosen again. GetSqlData and SerializeToJson
        /// take only the chosen ones once some are left out.
        /// </summary>
        public void InitFilter(object[] parameters)
        {
            // Only a pair of dates lists records. Any other parameters, null included, fall
            // through to the branch that chooses every listed record again.
            if (parameters != null && parameters.Length == 2 && parameters[0] is DateTime && parameters[1] is DateTime)
            {
                _bd = (DateTime)parameters[0];
                _ed = (DateTime)parameters[1];
                // A window equal to the last one keeps the current list and, with it, the user's
                // current choices.
                if (_filterBd == _bd && _filterEd == _ed)
                    return;
                // The requested values are stored before clamping, so the next call is compared
                // with what was asked and not with the clamped window.
                _filterBd = _bd;
                _filterEd = _ed;
                // Example: a begin of DateTime.MinValue becomes the lower bound, and an end of
                // DateTime.MaxValue becomes the upper bound; dates inside the range are kept.
                DateTime min = new DateTime(1800, 1, 1), max = new DateTime(2079, 6, 6);
                if (_bd < min || _bd > max)
                    _bd = min;
                if (_ed < min || _ed > max)
                    _ed = max;
                // CreateDate.Date drops the time, so both ends count as whole days: a record
                // created late on the end day is still listed. The new list replaces the old one,
                // so earlier choices are lost.
                using (var context = new DataModelDataContext(ThisConnectionString) { CommandTimeout = 300 })
                    Filter.List = context.MDP.Where(s => s.DocTypeID == DocType && _bd <= s.CreateDate.Date && s.CreateDate.Date <= _ed).ToList();
            }
            else if ((Filter.List as List<MDP>)?.Any() == true)
            {
                (Filter.List as List<MDP>).ForEach(s => s.IsSelected = true);
            }
        }

        /// <summary>
        /// Sets IsSelected on every item to ismart. Cast throws InvalidCastException if an item is
        /// not an MDP.
        /// </summary>
        public void SetFilter(List<object> list, bool ismart)
        {
            foreach (MDP item in list.Cast<MDP>())
                item.IsSelected = ismart;
        }

        /// <summary>
        /// The raw window last listed. Both start at MinValue, so any first window other than two
        /// MinValue dates lists records.
        /// </summary>
        private DateTime _filterBd = DateTime.MinValue, _filterEd = DateTime.MinValue;

        /// <summary>
        /// The query narrowed to the MDPs chosen in Filter.List when some listed ones are left out;
        /// else the whole query.
        /// </summary>
        private IQueryable<MDP> Chosen(IQueryable<MDP> query)
        {
            // With no filter, or a list of another type, the query is returned unchanged.
            var items = Filter?.List as List<MDP>;
            // When every listed record is chosen, the query goes out without an ID list. An empty
            // list also counts as all chosen, since All is true on it.
            if (items == null || items.All(s => s.IsSelected))
                return query;
            // The IDs are copied into a list so Contains can become a SQL IN clause. With none
            // chosen the list is empty and the query yields nothing. Example: 5 listed and 2
            // chosen gives an IN of those 2 IDs.
            List<Guid> ids = items.Where(s => s.IsSelected).Select(s => s.ID).ToList();
            return query.Where(s => ids.Contains(s.ID));
        }


        /// <summary>
        /// Cleared at the start of every Deserialize call and given one entry per distinct
        /// SqlUserName.
        /// </summary>
        private readonly Dictionary<string, int> deserializeCount = new Dictionary<string, int>();
        private readonly Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();
        private readonly Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();
        private readonly Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();

        public DataManager(string connectionString, int documentType)
        {
            
            // Each Binding names an MDP property; IsSelected is the flag that SetFilter,
            // InitFilter and Chosen use.
            Filter = new Filter();
            Filter.Columns.Add(new Filter.Column { FieldName = "Выбрать", Binding = "IsSelected" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Номер", Binding = "NumID" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Книжка МДП", Binding = "TIRID" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Перевозчик", Binding = "CarrierName" });
            Filter.Columns.Add(new Filter.Column { FieldName = "Дата создания", Binding = "CreateDate" });

            ThisConnectionString = connectionString;
            Context = new DataModelDataContext(connectionString);
            Context.CommandTimeout = 300;

            // Sets HumanName and DocType. ModelName and the DocTypeID test in every query depend
            // on these.
            InitializeDocumentNames(documentType);
            Context.Dispose();
        }

        /// <summary>
        /// Types 3 and 1000 get plural names. Any other type keeps the default HumanName but still
        /// becomes DocType, which leaves ModelName empty.
        /// </summary>
        private void InitializeDocumentNames(int documentType)
        {
            switch (documentType)
            {
                case 3:
                    HumanName = "Книжки МДП";
                    break;

                case 1000:
                    HumanName = "Книжки МДП  (шаблоны)";
                    break;

                default:
                    break;
            }
            DocType = documentType;
        }

        /// <summary>
        /// Counts the chosen records of a date window and returns them as a ModelsInfo, or null
        /// unless parameters are exactly two DateTimes. It also stores the clamped window and the
        /// count in _bd, _ed and _docCount for SerializeToJson.
        /// </summary>
        public IModelsInfo GetSqlData(object[] parameters)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;

            if ((parameters.Count() == 2) && (parameters[0] is DateTime && parameters[1] is DateTime))
            {
                _bd = (DateTime)parameters[0];
                _ed = (DateTime)parameters[1];

                ModelsInfo modelsInfo = new ModelsInfo
                {
                    ModelType = ModelType,
                    ModelName = ModelName,
                    HumanName = HumanName,
                    IsSelected = true,
                    ModelAccess = this
                };

                // Same clamp as in InitFilter: a begin outside the range becomes the lower bound,
                // and an end outside it becomes the upper bound.
                if ((_bd < Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture))
                        || (_bd > Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture)))
                {
                    _bd = Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture);
                }

                if ((_ed < Convert.ToDateTime("1800-01-01", CultureInfo.InvariantCulture))
                        || (_ed > Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture)))
                {
                    _ed = Convert.ToDateTime("2079-06-06", CultureInfo.InvariantCulture);
                }

                // Chosen applies the choices from Filter.List, so this count matches what
                // SerializeToJson will page through.
                _docCount = modelsInfo.Count = Chosen(Context.MDP.Where(s => s.DocTypeID == DocType && _bd <= s.CreateDate.Date && s.CreateDate.Date <= _ed)).Count();
                Context.Dispose();
                return modelsInfo;
            }
            // On other parameters, _docCount and the window keep their earlier values.
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Writes each chosen record of the stored window to its own indented JSON file in
        /// jsonFolderPath\ModelName. It returns the UserID of every written record, one per record
        /// with repeats kept, together with ModelName. With a null jsonFolderPath nothing is
        /// written and the list is empty.
        /// </summary>
        public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;

            CrashRecords = 0;
            // True until the first failed query. That failure only clears the flag and retries the
            // same offset with pages of 1.
            bool is1 = true;

            List<Guid> _lstGuids = new List<Guid>();

            int skipCount = 0; // кол-во записей обработанных (сериализованных)

            if (jsonFolderPath != null)
            {

                jsonFolderPath += "\\" + ModelName;
                // Если директория существует, то очищаем ее
                if (Directory.Exists(jsonFolderPath))
                {
                    // The whole subfolder, with any files in it, is removed, so the folder ends up
                    // holding only this run's files.
                    Directory.Delete(jsonFolderPath, true);
                }

                // Создаем директорию
                Directory.CreateDirectory(jsonFolderPath);

                // The loop stops at the count stored by GetSqlData. Example: _docCount 250 with
                // Part 100 reads offsets 0, 100 and 200, giving pages of 100, 100 and 50.
                while (skipCount < _docCount)
                {

                    // Очищаем пакет записей
                    _lstSqlMdp.Clear();

                    try
                    {
                        // Runs the same query that GetSqlData counted and takes the next Part
                        // records starting at skipCount.
                        _lstSqlMdp = Chosen(Context.MDP.Where(s => s.DocTypeID == DocType && _bd <= s.CreateDate.Date && s.CreateDate.Date <= _ed)).Skip(skipCount).Take(Part).ToList();

                        // Progress moves by a full page, or by what is left on the last one.
                        // Example: _docCount 250 at offset 200 adds 50.
                        ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : _docCount - skipCount);

                        skipCount += Part;
                    }
                    catch (Exception e)
                    {
                        // From the second failure on, the page is written off: two messages are
                        // stored, CrashRecords grows by one and the offset moves past the page.
                        // Part is already 1 by then, so each later failure skips one record.
                        // Example: a first failure at offset 300 retries record 300 alone; if that
                        // fails too, it is logged and the loop goes on at 301.
                        if (is1 == false)
                        {
                            
                            // The message gives the type, the window, the offset and the page size
                            // of the failed query.
                            _lstFailedMDPsDescr.Add(
                                string.Format(
                                    "Нарушена интегральность при выполнении выражения '_lstSqlMdp = Context.MDP.Where(s.DocTypeID == DocType && s =>_bd <= s.CreateDate.Date &&s.CreateDate.Date <= _ed).Skip(skipCount).Take(Part).ToList()'.\r\nГде DocTypeID: {0}, _bd: {1}, _ed: {2}, skipCount: '{3}', Part: '{4}'.",
                                    DocType, _bd.ToShortDateString(), _ed.ToShortDateString(), skipCount, Part));

                            // The exception message, and the inner exception's message if there is
                            // one, are kept for the export report.
                            _lstFailedMDPsDescr.Add("Описание ошибки:\r\n" + e.Message + "\r\n" + (e.InnerException?.Message ?? string.Empty));
                            CrashRecords++;

                            ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : _docCount - skipCount);

                            skipCount += Part;
                        }
                        else
                        {
                            // Первую ошибку пропускаем и повторяем запрос
                            is1 = false;
                        }
                        // После первого не возможного шага делаем шаг в 1 запись (медленно но не отключаемся от таймаута)
                        Part = 1;
                    }

                    // Перебираем все МДП и сериализуем в json
                    foreach (MDP mdp in _lstSqlMdp)
                    {
                        // A UserID is added for every written record, so a user appears once per
                        // record.
                        _lstGuids.Add(mdp.UserID);
                        // The file is named from NumID alone.
                        string fileName = jsonFolderPath + "\\" + "_" + mdp.NumID + ".JSON";

                        // CreateNew throws IOException if the file already exists. This is outside
                        // the try, so two records sharing a NumID end the export with that
                        // exception.
                        using (FileStream fs = File.Open(fileName, FileMode.CreateNew))
                        using (StreamWriter sw = new StreamWriter(fs))
                        using (JsonTextWriter jw = new JsonTextWriter(sw))
                        {
                            jw.Formatting = Formatting.Indented;

                            // A serializer with default settings writes the record.
                            JsonSerializer serializer2 = new JsonSerializer();
                            serializer2.Serialize(jw, mdp);
                        }
                    }
                }
            }

            Context.Dispose();
            return new Tuple<List<Guid>, string>(_lstGuids, ModelName);
        }

        /// <summary>
        /// Reports the number of files in jsonFolderPath\ModelName as Count, counting every file
        /// and not only .JSON ones. With a null path, Count is not set.
        /// </summary>
        public IModelsInfo GetJsonData(string jsonFolderPath)
        {
            ModelsInfo modelsInfo = new ModelsInfo();
            if (jsonFolderPath != null)
            {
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
        /// Imports the exported files into the database and always returns null. parameters must
        /// be, in order: the folder, the extended users whose Id is the UserID found in the files,
        /// the users to map them onto, the ModelsInfo whose Count bounds the batches, and the
        /// overwrite flag. Any other shape only resets the statistics.
        /// </summary>
        public object[] Deserialize(object[] parameters)
        {
            deserializeCount.Clear();
            deserializeInserted.Clear();
            deserializeUpdated.Clear();
            deserializeSkiped.Clear();

            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;

            if (parameters.Count() == 5 
                && (parameters[0] is string) 
                && (parameters[1] is List<IUsersExtendedModel>) 
                && (parameters[2] is List<IUsers>)
                && (parameters[3] is IModelsInfo)
                && (parameters[4] is bool))
            {
                string jsonFolderPath = (string)parameters[0];
                List<IUsersExtendedModel> exUsers = (List<IUsersExtendedModel>)parameters[1];
                List<IUsers> users = (List<IUsers>)parameters[2];
                IModelsInfo document = (IModelsInfo)parameters[3];
                bool overwriteExisting = (bool)parameters[4];

                // Получаем массив файлов .json
                string[] filePaths = Directory.GetFiles(jsonFolderPath + "\\" + ModelName + "\\");
                // Offset of the current batch of 100 files.
                int i = 0;

                // The users list is replaced by what AddAndNewSqlUsers returns, and the name
                // matching below uses that new list.
                USERS.DataManager dataManager = new USERS.DataManager(ThisConnectionString);
                
                // Проверяем пользователей в базу данных, которых нет, записываем в базу
                users = dataManager.AddAndNewSqlUsers(users);

                // для каждого пользователя игггищем в пользователях его, заменяем его id или добавлем нового пользователя и ставим 
                // ему новый id.
                foreach (IUsersExtendedModel exUser in exUsers )
                {
                    // A user whose Name equals SqlUserName supplies its Id as NewId. With several
                    // matches the last one wins; with none, NewId keeps its earlier value.
                    foreach (IUsers user in users)
                    {
                        // На левом месте в списке которые мы читаем (фэйковых) на правом в списке фэйковых 
                        // и добавленных сейчас пользователей в базу. Проверка по ноймам. 
                        if(exUser.SqlUserName == user.Name)
                        {
                            exUser.NewId = user.Id;
                        }
                    }
                }


                // перебираем пользователей в которых будут респределны записи при десериализации
                // и которые будут отображены в UI
                foreach (IUsersExtendedModel exUser in exUsers)
                {
                    // Extended users sharing a SqlUserName share one set of counters.
                    if (!deserializeCount.ContainsKey(exUser.SqlUserName))
                    {
                        deserializeCount.Add(exUser.SqlUserName, 0);
                        deserializeInserted.Add(exUser.SqlUserName, 0);
                        deserializeUpdated.Add(exUser.SqlUserName, 0);
                        deserializeSkiped.Add(exUser.SqlUserName, 0);
                    }
                }


                // Пакетная обработка
                while (i < document.Count)
                {
                    // Прочитатали пакетик json-ов.
                    foreach (string filePath in filePaths.Skip(i).Take(100).ToList())
                    {
                        // Files are read in the order Directory.GetFiles returned them.
                        using (FileStream fs = File.Open(filePath, FileMode.Open))
                        using (StreamReader sr = new StreamReader(fs))
                        using (JsonTextReader jr = new JsonTextReader(sr))
                        {
                            JsonSerializer serializer2 = new JsonSerializer();
                            _lstJsonMdp.Add(serializer2.Deserialize(jr, typeof(MDP)) as MDP);
                        }
                    }

                    // перебираем тех пользователей которые укозаны для десриализации, берем из них нового пользователя
                    // получаем список idшников (на льву) 
                    foreach (IUsersExtendedModel exUser in exUsers)
                    {
                        // Set once any record of this user is inserted in the batch; only then may
                        // the user row below be created.
                        bool newRecord = false;
                        if (exUser != null)
                        {
                            // Records are matched by the UserID stored in the file, which is the
                            // extended user's Id, but they are written under NewId.
                            Guid idUserFilter = exUser.Id;

                            // перебираем mdp в пакетике - которые из него находятся в текущем пользователе,
                            // в пакетике есть только нужные уже правые документы наенадобились левые - которые сопоставлялись
                            // по имени - то что в Login-e
                            List<MDP> mdps = _lstJsonMdp.Where(s => s.UserID == idUserFilter).ToList();
                                
                            // Ведем статистику каждому прочитанному из пакета для выбранных левых
                            deserializeCount[exUser.SqlUserName] = deserializeCount[exUser.SqlUserName] + mdps.Count;
                            // перебираем mdp конкретного пользователя (левого, с каким работаем сейчас) 
                            foreach (MDP mdp in mdps)
                            {
                                // ну вот - чтто то есть в базе, даже удалим его, если он в ней есть.
                                MDP mdpExists = Context.MDP.FirstOrDefault(s => s.NumID == mdp.NumID);


                                // Чекбокс выбран на перезписи тех документов с кем id + Каждый mdp записывается или обновляется используя нового пользователя
                                if (overwriteExisting)
                                {
                                    // меняем ему userid на нового пользователя
                                    ChangeUser(mdp, exUser.NewId);

                                    // Если существует запись с таким NumID, то удаляем, перезаписываем.
                                    if (mdpExists != null)
                                    {
                                        // The old row's deletion is submitted on its own before
                                        // the new row is inserted, so the row sharing the NumID is
                                        // gone first. This case counts as an update.
                                        Context.MDP.DeleteOnSubmit(mdpExists);
                                        Context.SubmitChanges();
                                        deserializeUpdated[exUser.SqlUserName]++;
                                    }
                                    else
                                    {
                                        // Добавляем
                                        deserializeInserted[exUser.SqlUserName]++;
                                    }

                                    // ChangeUser has already run, so the stored row carries NewId
                                    // both in UserID and in its XML.
                                    Context.MDP.InsertOnSubmit(mdp);
                                    Context.SubmitChanges();
                                    newRecord = true;
                                }
                                else
                                {
                                    // Вставляем под новым пользователем
                                    if (mdpExists == null)
                                    {
                                        // меняем ему userid на нового пользователя
                                        ChangeUser(mdp, exUser.NewId);

                                        Context.MDP.InsertOnSubmit(mdp);
                                        Context.SubmitChanges();
                                        newRecord = true;
                                        deserializeInserted[exUser.SqlUserName]++;
                                    }
                                    else
                                    {
                                        // Without overwriting, a row that already has this NumID
                                        // is left as it is, and the file's record counts as
                                        // skipped.
                                        deserializeSkiped[exUser.SqlUserName]++;
                                    }
                                }
                                
                                // The loop runs over mdps, a separate list, so removing from
                                // _lstJsonMdp here does not disturb it.
                                _lstJsonMdp.Remove(mdp);
                            }

                            // если пользователя с таким именем нет, то вставляем его
                            if (dataManager.Context.Users.FirstOrDefault(j => j.name == users.First(s => s.Id == exUser.NewId).Name) == null && newRecord)
                            {
                                IUsers newUser = users.First(s => s.Id == exUser.NewId);
                                // Copies each field of the mapped user into a new row of the users
                                // table.
                                dataManager.Context.Users.InsertOnSubmit(new USERS.Users
                                {
                                    Comment = newUser.Comment,
                                    blocked = newUser.Blocked,
                                    ID = newUser.Id,
                                    Login = newUser.Login,
                                    name = newUser.Name,
                                    Parameters = newUser.Parameters,
                                    RoleId = newUser.RoleId,
                                    password = newUser.Password,
                                    version = newUser.Version,
                                    IsRemote = newUser.IsRemote
                                });
                                dataManager.Context.SubmitChanges();
                            }
                        }
                    }


                    
                    // Records in this batch whose UserID matched no extended user are dropped here
                    // and never imported.
                    _lstJsonMdp.Clear();

                    ProgressManager.Instance().UpdatePercentage(document.Count - i >= 100 ? 100 : document.Count - i);
                    i += 100;
                }
            }
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Moves a record to another user: it rewrites the UserID element in XmlProperties,
        /// recomputes XmlCRC and sets UserID. The search strings are built from the old UserID, so
        /// that is assigned last.
        /// </summary>
        private void ChangeUser(MDP mdp, Guid newId)
        {
            // A null XmlProperties gives an empty builder, so such a record ends up with an empty
            // string.
            StringBuilder str = new StringBuilder(mdp.XmlProperties);
            var toReplace = String.Format("<UserID>{0}</UserID>", mdp.UserID.ToString());
            // Both the default lowercase form and the uppercase form of the old GUID are replaced.
            // The new GUID is written lowercase, as Guid.ToString gives it; mixed-case forms stay
            // untouched.
            var toReplace2 = String.Format("<UserID>{0}</UserID>", mdp.UserID.ToString().ToUpper());
            var replacement = String.Format("<UserID>{0}</UserID>", newId.ToString());
            mdp.XmlProperties = str.Replace(toReplace, replacement).Replace(toReplace2, replacement).ToString();
            // The checksum is taken after the replacement, so it matches the XML that gets stored.
            mdp.XmlCRC = CRC32.CRC(mdp.XmlProperties);

            mdp.UserID = newId;
        }

        /// <summary>
        /// Returns the same constant that is put on every ModelsInfo.
        /// </summary>
        public int GetModelType()
        {
            return ModelType;
        }

        /// <summary>
        /// Example: Count 250 with CrashRecords 2 gives ErrorCount 2 and SuccessCount 248. The
        /// failure list is handed over as the same instance, not a copy.
        /// </summary>
        public void GetExportReport(IModelsInfo modelsInfo)
        {
            modelsInfo.ErrorCount = CrashRecords;
            modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
            modelsInfo.FailedEntriesErrorDescriptionList = _lstFailedMDPsDescr;
        }

    }
}
