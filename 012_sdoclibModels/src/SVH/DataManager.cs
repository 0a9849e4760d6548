/*
 * Copies rows of the SVH table between a SQL database and a folder of JSON files, one file per
 * row, and reports counts and failures to the caller. GetSqlData counts the rows and stores that
 * count in _docCount, which bounds the export loop in SerializeToJson, so GetSqlData must run
 * first. GetJsonData counts the exported files, and Deserialize reads them back into the table in
 * batches of 100. Each of these methods opens its own data context from the saved connection
 * string and disposes it before returning. GetExportReport copies the error counters gathered
 * during export into the caller's IModelsInfo.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using static Isdoc_lib.ExClasses;
using Newtonsoft.Json;

namespace sdoc_lib.Models.SVH
{
    public class DataManager : IModelProvider
    {
        public DataModelDataContext Context;
        private const int ModelType = 2;
        /// <summary>
        /// Row count from the last GetSqlData call; while it is 0 the export loop does not run.
        /// </summary>
        private int _docCount = 0;
        public int DocType = 0;
        /// <summary>
        /// Number of export reads that failed after the switch to single-row reads; reset at the
        /// start of each SerializeToJson call.
        /// </summary>
        public int CrashRecords = 0;
        private List<Models.SVH.SVH> _lstSqlSvh = new List<Models.SVH.SVH>();
        private List<Models.SVH.SVH> _lstJsonSvh = new List<Models.SVH.SVH>();
        /// <summary>
        /// Error texts gathered during export; nothing here clears the list, so entries build up
        /// across calls on the same instance.
        /// </summary>
        private List<string> _lstFailedSVHsDescr = new List<string>();
        /// <summary>
        /// Rows read per export query; set to 1 after the first read failure and never set back, so
        /// later calls on this instance also read one row at a time.
        /// </summary>
        private int Part = 100;


    #region Внедрение контрактов

        public string ModelName
        {
            get { return "SVH"; }
        }

        public string Name
        {
            get { return HumanName; }
        }

        public string HumanName = "СВХ";

        // Переменные для отслеживания ошибок и статитстики десириализации:
        // колечество записей внутри БД
        public Dictionary<string, int> DeserializeCount
        {
            get { return deserializeCount; }
        }

        // колечество вставленных записей внутри БД
        public Dictionary<string, int> DeserializeInserted
        {
            get { return deserializeInserted; }
        }

        // колечество обновлённых записей внутри БД
        public Dictionary<string, int> DeserializeUpdated
        {
            get { return deserializeUpdated; }
        }

        // колечество пропущенных записей внутри БД
        public Dictionary<string, int> DeserializeSkiped
        {
            get { return deserializeSkiped; }
        }

        // Вспомогательные Обязательные процедуры:

        // Создадим словарь
        Dictionary<string, int> deserializeCount = new Dictionary<string, int>();

        Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();

        Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();

        Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();

        #endregion

        #region Review No filter

        public Filter Filter
        {
            get;
            set;
        }

        public void InitFilter(params object[] parameters)
        {
            throw new NotImplementedException();
        }


        public void SetFilter(List<object> list, bool ismart)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region ISqlDataManager

        // Строка подключения (вспомогательная)
        public string ThisConnectionString = "";
        /// <summary>
        /// Only stores the connection string; the context created and disposed here is replaced by
        /// a fresh one in each method.
        /// </summary>
        public DataManager(string connectionString)
        {
            ThisConnectionString = connectionString;
            // Установим контекст
            Context = new DataModelDataContext(connectionString);
            Context.CommandTimeout = 300;
            Context.Dispose();
        }

        /// <summary>
        /// With no arguments, counts the SVH rows, stores the count in _docCount and returns a
        /// selected ModelsInfo that points back to this manager; with any argument it returns null.
        /// </summary>
        public IModelsInfo GetSqlData(params object[] parameters)
        {
            // Установим контекст
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;

            if (!parameters.Any())
            {
                ModelsInfo entries = new ModelsInfo();
                entries.ModelType = ModelType;
                entries.ModelName = ModelName;
                entries.HumanName = HumanName;
                entries.IsSelected = true;
                entries.ModelAccess = this;
                _docCount = entries.Count = Context.SVH.Count();
                Context.Dispose();
                return entries;
            }
            Context.Dispose();
            return null;
        }

        public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
        {
            // Установим контекст
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;

            CrashRecords = 0;

            // True until the first failed read; that first failure only switches to single-row
            // reads and retries the same offset.
            bool isFail = true;
            int skipCount = 0;
            
            if (jsonFolderPath != null)
            {
                // Files go in a subfolder named after ModelName, and any earlier export there is
                // deleted first.
                jsonFolderPath = jsonFolderPath + @"\" + ModelName;
                if (Directory.Exists(jsonFolderPath))
                {
                    Directory.Delete(jsonFolderPath, true);
                }

                Directory.CreateDirectory(jsonFolderPath);

                while (skipCount < _docCount)
                {
                    _lstSqlSvh.Clear();

                    try
                    {
                        _lstSqlSvh = Context.SVH.Skip(skipCount).Take(Part).ToList();
                        // Reports the size of the batch just read, e.g. with 250 rows and Part 100
                        // it reports 100, 100, then 50.
                        ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : _docCount - skipCount);
                        skipCount += Part;
                    }
                    catch (Exception e)
                    {
                        // After the first failure, each later failed read records two description
                        // lines, counts one crashed record and skips ahead by Part, which is 1 by
                        // then, so a single row is skipped.
                        if (!isFail)
                        {
                            _lstFailedSVHsDescr.Add(string.Format(
                                "Нарушена интегральность при выполнении выражения '_lstSqlSvh = Context.SVH.Skip(skipCount).Take(Part).ToList()'.\r\nГде skipCount: '{0}', Part: '{1}'.", skipCount, Part));
                            _lstFailedSVHsDescr.Add("Описание ошибки:\r\n" + e.Message + "\r\n" + (e.InnerException?.Message ?? string.Empty));
                            CrashRecords++;
                            ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : _docCount - skipCount);
                            skipCount += Part;
                        }
                        else
                        {
                            isFail = false;
                        }
                        Part = 1;
                    }

                    // After a failed read this list is empty, so the loop writes no files for that
                    // pass.
                    foreach (Models.SVH.SVH sqlSVH in _lstSqlSvh)
                    {
                        // CreateNew throws if a file with this id already exists; the folder was
                        // just recreated, so each id is written once per run.
                        using (FileStream fs = File.Open(jsonFolderPath + @"\_" + sqlSVH.id + ".JSON",
                                   FileMode.CreateNew))
                        {
                            using (StreamWriter sw = new StreamWriter(fs))
                            using (JsonWriter jsonWriter = new JsonTextWriter(sw))
                            {
                                jsonWriter.Formatting = Formatting.Indented;
                                JsonSerializer serializer = new JsonSerializer();
                                serializer.Serialize(jsonWriter, sqlSVH);
                            }
                        }
                    }
                }
            }
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Counts the files in the SVH subfolder; Directory.GetFiles throws if that folder is
        /// missing, and a null path leaves Count at 0.
        /// </summary>
        public IModelsInfo GetJsonData(string jsonFolderPath)
        {
            ModelsInfo entries = new ModelsInfo();

            if (jsonFolderPath != null)
            {
                entries.Count = Directory.GetFiles(jsonFolderPath + @"\" + ModelName + @"\").Count();
            }

            entries.ModelType = ModelType;
            entries.HumanName = HumanName;
            entries.ModelName = ModelName;
            entries.IsSelected = true;
            entries.ModelAccess = this;

            return entries;
        }

        /// <summary>
        /// Expects exactly (string folder, IModelsInfo entries, bool rewrite); with any other
        /// arguments it only clears the statistics and returns null.
        /// </summary>
        public object[] Deserialize(params object[] parameters)
        {
            // Очистим статистику десериализации
            deserializeCount.Clear();
            deserializeInserted.Clear();
            deserializeUpdated.Clear();
            deserializeSkiped.Clear();

            // Установим контекст
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;

            // Парсим параметры
            if (parameters.Count() == 3 && parameters[0] is string && parameters[1] is IModelsInfo && parameters[2] is bool)
            {
                string pathIn = (string)parameters[0];
                IModelsInfo entries = (IModelsInfo)parameters[1];
                bool rewrite = (bool)parameters[2];

                string[] files = Directory.GetFiles(pathIn + @"\" + ModelName + @"\");

                // All statistics are kept under the single empty-string key.
                deserializeCount.Add("", 0);
                deserializeInserted.Add("", 0);
                deserializeUpdated.Add("", 0);
                deserializeSkiped.Add("", 0);

                // Batches of 100 are bounded by entries.Count rather than by the number of files
                // found.
                for (int c = 0; c < entries.Count; c = c + 100)
                {
                    foreach (var file in files.Skip(c).Take(100).ToList())
                    {
                        FileStream fs = File.Open(file, FileMode.Open);
                        using (fs)
                        {
                            using (StreamReader sr = new StreamReader(fs))
                            using (JsonReader jsonReader = new JsonTextReader(sr))
                            {
                                JsonSerializer serializer = new JsonSerializer();
                                _lstJsonSvh.Add(serializer.Deserialize(jsonReader, typeof(Models.SVH.SVH)) as Models.SVH.SVH);
                            }
                        }

                        fs.Close();
                    }
                    deserializeCount[""] += _lstJsonSvh.Count; // Фиксируем количество документов в выборке
                    foreach (var jsonSVH in _lstJsonSvh) // В цикле заполним таблицу в соответствие с настройкой перезаписи
                    {
                        // Looks up an existing row with the same primary key before deciding how
                        // to write the record.
                        Models.SVH.SVH odbSVH = Context.SVH.FirstOrDefault(a => a.id == jsonSVH.id);
                        if (rewrite)
                        {
                            // In rewrite mode an existing row is deleted and the new one inserted,
                            // each submitted right away and counted as updated; without an
                            // existing row it counts as inserted.
                            if (odbSVH != null)
                            {
                                Context.SVH.DeleteOnSubmit(odbSVH);
                                Context.SubmitChanges(ConflictMode.ContinueOnConflict);
                                deserializeUpdated[""]++;
                            }
                            else
                            {
                                deserializeInserted[""]++;
                            }
                            Context.SVH.InsertOnSubmit(jsonSVH);
                            Context.SubmitChanges(ConflictMode.ContinueOnConflict);
                        }
                        else
                        {
                            // Without rewrite, only new ids are queued for insert and existing
                            // ones are counted as skipped; the queued inserts are submitted at the
                            // end of the batch.
                            if (odbSVH == null)
                            {
                                Context.SVH.InsertOnSubmit(jsonSVH);
                                deserializeInserted[""]++;
                            }
                            else
                            {
                                deserializeSkiped[""]++;
                            }
                        }
                    }
                    Context.SubmitChanges();
                    _lstJsonSvh.Clear();
                    // Reports the batch size, e.g. with 230 entries it reports 100, 100, then 30.
                    ProgressManager.Instance().UpdatePercentage(entries.Count - c >= 100 ? 100 : entries.Count - c);
                }
            }

            Context.Dispose();
            return null;
        }


        public int GetModelType()
        {
            return ModelType;
        }

        /// <summary>
        /// Success count is the entry count minus the crashed records, so it relies on
        /// SerializeToJson having run first.
        /// </summary>
        public void GetExportReport(IModelsInfo modelsInfo)
        {
            modelsInfo.ErrorCount = CrashRecords;
            modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
            modelsInfo.FailedEntriesErrorDescriptionList = this._lstFailedSVHsDescr;
        }


        #endregion
    }
}
