/*
 * Moves rows of the bank table between the SQL database and a folder of per-row JSON files, and
 * reports counts for a model-selection and progress UI. GetSqlData counts the rows and stores that
 * count in _docCount. SerializeToJson uses that count as its loop bound, so GetSqlData must be
 * called first on the same instance. SerializeToJson reads the table in pages and writes one
 * indented JSON file per bank. Deserialize reads the files back in batches of 100 and inserts
 * them, replacing or skipping existing matches. Each operation opens its own data context from the
 * stored connection string and disposes it at the end, and the export failure list and crash
 * counter feed GetExportReport.
 */
using Ionic.Zip;
using Isdoc_lib;
using static Isdoc_lib.ExClasses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace sdoc_lib.Models.BANKS
{
    public class DataManager : IModelProvider
    {
        /// <summary>
        /// Public context that each operation replaces with a new instance at its start and
        /// disposes at its end.
        /// </summary>
        public DataModelDataContext Context;
        /// <summary>
        /// Model identifier returned by GetModelType and copied into each ModelsInfo this class
        /// builds.
        /// </summary>
        private const int ModelType = 2;  
        /// <summary>
        /// Row count captured by GetSqlData; SerializeToJson stops paging once its offset reaches
        /// it, so without a prior GetSqlData call it stays 0 and nothing is exported.
        /// </summary>
        private int _docCount;
        private List<Bank> _lstSqlBanks = new List<Bank>();  
        private List<Bank> _lstJsonBanks = new List<Bank>();
        private List<string> _lstFailedBanksDescr = new List<string>();
        /// <summary>
        /// Page size for export reads; it drops to 1 after a failed page and stays 1 for the
        /// remaining pages.
        /// </summary>
        private int Part = 100;
        public int DocType;

        /// <summary>
        /// Number of single-row steps that failed during the last export; reset at the start of
        /// SerializeToJson and read by GetExportReport.
        /// </summary>
        public int CrashRecords;

        /// <summary>
        /// Название модели - используется, например, для определения имени папки с json-файлами
        /// </summary>
        public string ModelName { get { return "BANK"; } }
        /// <summary>
        /// Название модели для вывода на экран
        /// </summary>
        public string HumanName = "Банки";
        /// <summary>
        /// Название модели для вывода на экран
        /// </summary>
        public string Name
        {
            get { return HumanName; }
        }

        public string ThisConnectionString = "";
        #region  -- Методы для десериализации из zip --
        /// <summary>
        /// The deserialization counters use only the empty-string key; Deserialize clears them and
        /// adds that one key again on every call.
        /// </summary>
        private Dictionary<string, int> deserializeCount = new Dictionary<string, int>();
        public Dictionary<string, int> DeserializeCount
        {
            get { return deserializeCount; }
        }

        private Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();
        public Dictionary<string, int> DeserializeInserted
        {
            get { return deserializeInserted; }
        }

        private Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();
        public Dictionary<string, int> DeserializeUpdated
        {
            get { return deserializeUpdated; }
        }

        private Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();
        public Dictionary<string, int> DeserializeSkiped
        {
            get { return deserializeSkiped; }
        }
        #endregion  -- Методы для десериализации из zip --

        #region -- свойства заполняемые выборкой из SQL --
        /// <summary>
        /// Фильтр
        /// </summary>
        public Filter Filter { get; set; }
        #endregion -- свойства заполняемые выборкой из SQL --

        /// <summary>
        /// Only the connection string is kept; the context created here is disposed at once, and
        /// every operation creates a fresh one.
        /// </summary>
        public DataManager(string connectionString)
        {
            ThisConnectionString = connectionString;
            Context = new DataModelDataContext(connectionString);
            Context.Dispose();
        }

        /// <summary>
        /// Both filter methods have empty bodies, so neither sets Filter.
        /// </summary>
        public void InitFilter(object[] parameters)
        {
        } 
        public void SetFilter(List<object> list, bool ismart)
        {
        }

        /// <summary>
        /// GetSqlData - заполняются все зависимые от SQL свойства 
        /// и возращается ссылка на IModelInfo основанное на кол-ве записей в БД
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public IModelsInfo GetSqlData(object[] parameters)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            // A ModelsInfo is returned only when no parameters are passed; any parameter yields
            // null.
            if (!parameters.Any())
            {
                ModelsInfo mi = new ModelsInfo
                {
                    ModelType = ModelType,
                    ModelName = ModelName,
                    HumanName = HumanName,
                    IsSelected = true,
                    ModelAccess = this
                };
                // The same count is kept in _docCount as the paging bound for SerializeToJson.
                _docCount = mi.Count = Context.Banks.Count();
                Context.Dispose();
                // Если фильт отсутсвует, то нет смысла продолжать диалог о выборке документов
                return mi;
            }
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Выгружает в json-формате записи из SQL (возвращает null)
        /// </summary>
        /// <param name="jsonFolderPath"></param>
        /// <param name="savePath"></param>
        /// <returns></returns>
        public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            CrashRecords = 0;
            // Назначение пути, где будут формироваться json-файлы
            bool first = true;

            int skipCount = 0;
            // With a null folder nothing is written and the method only disposes the context.
            if (jsonFolderPath != null)
            {
                jsonFolderPath = jsonFolderPath + "\\" + ModelName;
                // The model's subfolder is wiped and recreated, so files from an earlier export
                // cannot clash with the CreateNew opens below.
                if (Directory.Exists(jsonFolderPath))
                {
                    Directory.Delete(jsonFolderPath, true);
                }
                Directory.CreateDirectory(jsonFolderPath);

                // Example with 250 rows and no failures: pages start at 0, 100 and 200, and
                // progress is advanced by 100, 100 and 50.
                while (skipCount < _docCount)
                {
                    _lstSqlBanks.Clear();
                    try
                    {
                        _lstSqlBanks = Context.Banks.Skip(skipCount).Take(Part).ToList();
                        ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : _docCount - skipCount);
                        skipCount += Part;
                    }
                    catch (Exception ex)
                    {
                        // On the first failure the offset is left unchanged, so the same range is
                        // retried one row at a time. Each later failure logs the offset and
                        // message, counts one crash and steps past that single row.
                        if (!first)
                        {
                            _lstFailedBanksDescr.Add(
                                $"Нарушена интегральность при выполнении выражения '_lstSqlBanks = " +
                                $"Context.Banks.Skip(skipCount).Take(Part).ToList()'." +
                                $"\r\nГде skipCount: '{skipCount}', Part: '{Part}'.");
                            _lstFailedBanksDescr.Add($"Описание ошибки:\r\n{ex.Message}\r\n" +
                                                     $"{ex?.InnerException?.Message??string.Empty}");
                            CrashRecords++;
                            ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : _docCount - skipCount);
                            skipCount += Part;
                        }
                        else
                        {
                            first = false;
                        }
                        Part = 1;
                    }
                        // After a failed read the list is the one cleared above, so nothing is
                        // written for that step. Each file is named by an underscore plus the bank
                        // ID, and CreateNew throws if that name already exists.
                        foreach (Bank bank in _lstSqlBanks)
                        {
                            // ReSharper disable once UseObjectOrCollectionInitializer
                            using (FileStream fs = System.IO.File.Open(jsonFolderPath + "\\_" + bank.ID + ".JSON", FileMode.CreateNew))
                            using (StreamWriter sw = new StreamWriter(fs))
                            using (JsonTextWriter writer = new JsonTextWriter(sw))
                            {
                                writer.Formatting = Formatting.Indented;
                                JsonSerializer serializer = new JsonSerializer();
                                serializer.Serialize(writer, bank);
                            }
                        }
                }

            }
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Заполнет все зависимые от json свойства 
        /// и возращает ссылку на IModelInfo основанное на наличии json-файлов в папке ModelName
        /// </summary>
        /// <param name="jsonFolderPath"></param>
        /// <returns></returns>
        public IModelsInfo GetJsonData(string jsonFolderPath)
        {
            ModelsInfo mi = new ModelsInfo();
            if (jsonFolderPath != null)
            {
                // Counts every file in the model's subfolder regardless of extension; a null path
                // leaves Count at 0.
                mi.Count = Directory.GetFiles(jsonFolderPath + "\\" + ModelName + "\\").Count();
            }
            mi.ModelType = ModelType;
            mi.HumanName = HumanName;
            mi.ModelName = ModelName;
            mi.IsSelected = true;
            mi.ModelAccess = this;
            return mi;

        }

        public object[] Deserialize(object[] parameters)
        {
            deserializeCount.Clear();
            deserializeInserted.Clear();
            deserializeUpdated.Clear();
            deserializeSkiped.Clear();
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            // Expects exactly the folder path, the ModelsInfo from GetJsonData and a force flag.
            // Any other shape skips the import and only disposes the context.
            if (parameters.Count() == 3 && parameters[0] is string && parameters[1] is IModelsInfo && parameters[2] is bool)
            {
                string jsonFolderPath = (string)parameters[0];
                IModelsInfo modelsInfo = (IModelsInfo)parameters[1];
                bool isForce = (bool)parameters[2];
                string[] dirList = Directory.GetFiles(jsonFolderPath + "\\" + ModelName + "\\");

                int skipCount = 0;
                deserializeCount.Add("", 0);
                deserializeInserted.Add("", 0);
                deserializeUpdated.Add("", 0);
                deserializeSkiped.Add("", 0);
                // The bound is modelsInfo.Count, not the length of the file list, so the count
                // from GetJsonData decides how many batches run; batches past the end of the list
                // read no files.
                while (skipCount < modelsInfo.Count)
                {
                    foreach (string dir in dirList.Skip(skipCount).Take(100).ToList())
                    {
                        using (FileStream fs = System.IO.File.Open(dir, FileMode.Open))
                        using (StreamReader sw = new StreamReader(fs))
                        using (JsonTextReader reader = new JsonTextReader(sw))
                        {
                            JsonSerializer serializer = new JsonSerializer();
                            object ressult = serializer.Deserialize(reader, typeof(Bank));
                            _lstJsonBanks.Add(ressult as Bank);
                        }
                    }

                    // Adds the size of this batch to the running total of banks read.
                    deserializeCount[""] = deserializeCount[""] + _lstJsonBanks.Count;

                    // All lookups, deletes and inserts for one batch of up to 100 banks go through
                    // BatchTransaction.Run on the shared context, ending with one SubmitChanges
                    // for the queued inserts.
                    BatchTransaction.Run(Context, () =>
                    {
                    foreach (Bank jsonBank in _lstJsonBanks)
                    {
                        // A stored row matches when it has the same ID, or when the incoming BIK
                        // is non-blank and equal to the stored BIK; the stored BIK is compared
                        // untrimmed.
                        List<Bank> lst = Context.Banks
                            .Where(a => a.ID == jsonBank.ID || (jsonBank.BIK != null && jsonBank.BIK.Trim().Length > 0 && jsonBank.BIK == a.BIK)).ToList();
                        // In force mode, matching rows are deleted and submitted at once and
                        // counted as one update however many rows matched. The incoming bank is
                        // then queued for insert; with no match it counts as an insert.
                        if (isForce)
                        {
                            if (lst != null && lst.Count > 0)
                            {
                                Context.Banks.DeleteAllOnSubmit(lst);
                                Context.SubmitChanges();
                                deserializeUpdated[""] = deserializeUpdated[""] + 1;
                            }
                            else
                            {
                                deserializeInserted[""] = deserializeInserted[""] + 1;
                            }
                            Context.Banks.InsertOnSubmit(jsonBank);
                        }
                        else
                        {
                            // Without force, a bank is queued only when nothing matches; otherwise
                            // it is counted as skipped and the stored row is left unchanged.
                            if (lst == null || lst.Count == 0)
                            {
                                Context.Banks.InsertOnSubmit(jsonBank);
                                deserializeInserted[""] = deserializeInserted[""] + 1;
                            }
                            else
                            {
                                deserializeSkiped[""] = deserializeSkiped[""] + 1;
                            }
                        }
                    }

                    Context.SubmitChanges();
                    });
                    // Clearing here keeps the next batch from inserting these banks again.
                    _lstJsonBanks.Clear();
                    // Example with Count 230: progress advances by 100, 100 and then 30.
                    ProgressManager.Instance().UpdatePercentage(modelsInfo.Count - skipCount >= 100 ? 100 : modelsInfo.Count - skipCount);
                    skipCount += 100;

                }
            }
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Возвращает тип модели
        /// </summary>
        /// <returns></returns>
        public int GetModelType()
        {
            return ModelType;
        }
        /// <summary>
        /// The success count is derived, not tracked: with Count 250 and 3 crashes it reports 247.
        /// The report receives the same failure-description list object this instance fills.
        /// </summary>
        public void GetExportReport(IModelsInfo modelsInfo)
        {
            modelsInfo.ErrorCount = CrashRecords;
            modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
            modelsInfo.FailedEntriesErrorDescriptionList = _lstFailedBanksDescr;            
        }

    }
}
