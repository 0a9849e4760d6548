/*
 * Copies the ForeignPersons table to per-record JSON files and back, through LINQ to SQL.
 * GetSqlData records the row count in _docCount, and SerializeToJson needs that count, so
 * GetSqlData has to run first. SerializeToJson reads the table in pages and writes one indented
 * JSON file per row. GetJsonData counts those files, and Deserialize reads them back in batches of
 * 100 and either replaces or only adds matching rows. GetExportReport turns the export's failure
 * count and messages into totals on an IModelsInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Isdoc_lib.ExClasses;
using Newtonsoft.Json;

namespace sdoc_lib.Models.FOREIGNPERSONS
{
    public class DataManager : IModelProvider
    {
        #region Properties

        #region Variables
        /// <summary>
        /// GetSqlData, SerializeToJson and Deserialize each replace this with a new context and
        /// dispose it on return, so two of them must not run at once on one instance.
        /// </summary>
        public DataModelDataContext Context;
        private const int ModelType = 2;
        /// <summary>
        /// Set only by GetSqlData and used as SerializeToJson's loop bound; if GetSqlData has not
        /// run, it is 0 and no rows are exported.
        /// </summary>
        private int _docCount;
        private List<ForeignPersons> _lstSqlForeignPersons = new List<ForeignPersons>();
        private List<ForeignPersons> _lstJsonForeignPersons = new List<ForeignPersons>();
        private List<string> _lstFailedForeignPersonsDescr = new List<string>();
        /// <summary>
        /// Export page size; after the first failed page query it becomes 1 and stays 1 for the
        /// rest of this instance's life.
        /// </summary>
        private int Part = 100;
        public string HumanName = "Иностранные лица";
        public int DocType;
        /// <summary>
        /// Reset at the start of each SerializeToJson; each increment stands for one row skipped
        /// after a failed query.
        /// </summary>
        public int CrashRecords;
        #endregion

        public string ModelName => "ForeignPersons";

        public string Name => HumanName;

        public string ThisConnectionString = "";

        #region Insert update skip counts

        /// <summary>
        /// Each of the four counters is cleared by Deserialize and then holds one entry under the
        /// key "" for the whole run.
        /// </summary>
        private Dictionary<string, int> deserializeCount = new Dictionary<string, int>();
        public Dictionary<string, int> DeserializeCount => deserializeCount;
        private Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();
        public Dictionary<string, int> DeserializeInserted => deserializeInserted;

        private Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();
        public Dictionary<string, int> DeserializeUpdated => deserializeUpdated;
        private Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();
        public Dictionary<string, int> DeserializeSkiped => deserializeSkiped;

        #endregion

        #region Filters

        public Filter Filter { get; set; }
        public void InitFilter(object[] parameters)
        {
            throw new NotImplementedException();
        }

        public void SetFilter(List<object> list, bool ismart)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
        #region Constructor
        /// <summary>
        /// Only keeps the connection string; every operation builds its own context from
        /// ThisConnectionString with a 300-second command timeout.
        /// </summary>
        public DataManager(string connectionString)
        {
            ThisConnectionString = connectionString;
            Context = new DataModelDataContext(connectionString);
            Context.CommandTimeout = 300;
            Context.Dispose();
        }
        #endregion
        #region Semi interface 

        #region Sql Serialize

        /// <summary>
        /// Returns row-count info only when parameters is empty; any other argument gives null and
        /// leaves _docCount unchanged.
        /// </summary>
        public IModelsInfo GetSqlData(object[] parameters)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            if (!parameters.Any())
            {
                var d = new ModelsInfo
                {
                    ModelType = ModelType,
                    ModelName = ModelName,
                    HumanName = HumanName,
                    IsSelected = true,
                    ModelAccess = this
                };
                _docCount = d.Count = Context.ForeignPersons.Count();
                Context.Dispose();
                return d;
            }
            Context.Dispose();
            return null;
        }
        #endregion

        #region Json serialize

        /// <summary>
        /// Always returns null; the result is the set of files under jsonFolderPath\ForeignPersons,
        /// and a null jsonFolderPath does nothing.
        /// </summary>
        public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            CrashRecords = 0;
            //Json Serialize
            bool isFirst = true;
            var skipCount = 0;
            if (jsonFolderPath != null)
            {
                jsonFolderPath = jsonFolderPath + "\\" + ModelName;
                if (Directory.Exists(jsonFolderPath))
                {
                    // The model folder is deleted and recreated, so files from an earlier export
                    // are removed before the new ones are written.
                    Directory.Delete(jsonFolderPath, true);
                }
                Directory.CreateDirectory(jsonFolderPath);
                // With 250 rows and Part 100, the pages start at 0, 100 and 200.
                while (skipCount < _docCount)
                {
                    _lstSqlForeignPersons.Clear();
                    try
                    {
                        _lstSqlForeignPersons = (from m in Context.ForeignPersons select m).Skip(skipCount).Take(Part).ToList();
                        // Reports the rows in this page, capped at what remains: for 250 rows that
                        // is 100, 100, then 50.
                        ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : _docCount - skipCount);
                        skipCount += Part;
                    }
                    catch (Exception ex)
                    {
                        // On the first failure nothing is recorded and skipCount stays the same,
                        // so the same window is retried one row at a time. Later failures log the
                        // window and skip it.
                        if (isFirst)
                        {
                            isFirst = false;
                        }
                        else
                        {
                            _lstFailedForeignPersonsDescr.Add("Нарушена интегральность при выполнении выражения '_lstSqlForeignPersons = Context.ForeignPersons.Skip(skipCount).Take(Part).ToList()'.\r\n" +
                                $"Где skipCount: '{skipCount}', Part: '{Part}'.");
                            _lstFailedForeignPersonsDescr.Add("Описание ошибки:\r\n" + ex.Message + "\r\n" + (ex.InnerException?.Message ?? string.Empty));
                            CrashRecords++;
                            ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : _docCount - skipCount);
                            skipCount += Part;
                        }

                        // Because of this, every failure after the first one skips and counts
                        // exactly one row.
                        Part = 1;
                        continue;
                    }
                    foreach (var elem in _lstSqlForeignPersons)
                    {
                        // FileMode.CreateNew throws if the file already exists. This write is
                        // outside the try, so two rows with the same ID (ID and Lang together form
                        // the key) would end the export with an IOException.
                        using (FileStream sw = File.Open(jsonFolderPath + "\\" + "_" + elem.ID.ToString() + ".JSON", FileMode.CreateNew))
                        using (StreamWriter writer = new StreamWriter(sw))
                        using (JsonTextWriter w = new JsonTextWriter(writer))
                        {
                            w.Formatting = Newtonsoft.Json.Formatting.Indented;
                            JsonSerializer serializer = new JsonSerializer();
                            serializer.Serialize(w, elem);
                        }
                    }
                }
            }
            Context.Dispose();
            return null;
        }
        #endregion

        #region JsonDeserialize

        /// <summary>
        /// Count is the number of files in the model subfolder; that folder must exist, or
        /// Directory.GetFiles throws.
        /// </summary>
        public IModelsInfo GetJsonData(string jsonFolderPath)
        {
            ModelsInfo info = new ModelsInfo();
            if (jsonFolderPath != null)
            {
                jsonFolderPath = jsonFolderPath + "\\" + ModelName + "\\";
                info.Count = Directory.GetFiles(jsonFolderPath).Count();
            }
            info.ModelType = ModelType;
            info.HumanName = HumanName;
            info.ModelName = ModelName;
            info.IsSelected = true;
            info.ModelAccess = this;
            return info;
        }
        /// <summary>
        /// Imports the JSON files in batches of 100, each batch inside BatchTransaction.Run, and
        /// always returns null.
        /// </summary>
        public object[] Deserialize(object[] parameters)
        {
            deserializeCount.Clear();
            deserializeInserted.Clear();
            deserializeUpdated.Clear();
            deserializeSkiped.Clear();
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            // Expects the folder, the info from GetJsonData and the mode flag in that order; any
            // other shape skips the import and only opens and disposes the context.
            if (parameters.Count() == 3 && parameters[0] is string && parameters[1] is IModelsInfo && parameters[2] is bool)
            {
                var currrentFolder = (string)parameters[0];
                var info = (IModelsInfo)parameters[1];
                var isFolderOrArch = (bool)parameters[2];

                string[] files = Directory.GetFiles(currrentFolder + "\\" + ModelName + "\\");
                int skipCount = 0;
                deserializeCount.Add("", 0);
                deserializeInserted.Add("", 0);
                deserializeUpdated.Add("", 0);
                deserializeSkiped.Add("", 0);
                // Bounded by info.Count, not files.Length, so only the first info.Count files are
                // read; each Take(100) slice is one batch.
                while (skipCount < info.Count)
                {
                    var ss = files.Skip(skipCount).Take(100).ToList();
                    foreach (var file in ss)
                    {
                        using (FileStream fs = File.Open(file, FileMode.Open))
                        using (StreamReader sr = new StreamReader(fs))
                        using (JsonTextReader reader = new JsonTextReader(sr))
                        {
                            JsonSerializer serializer = new JsonSerializer();
                            _lstJsonForeignPersons.Add(serializer.Deserialize(reader, typeof(ForeignPersons)) as ForeignPersons);
                        }
                    }
                    deserializeCount[""] = deserializeCount[""] + _lstJsonForeignPersons.Count;
                    BatchTransaction.Run(Context, () =>
                    {
                    foreach (var jsonForeignPerson in _lstJsonForeignPersons)
                    {
                        // A stored row matches if it has the same ID or the same Name, so one file
                        // can match several rows.
                        var lst = (from m in Context.ForeignPersons
                                   where m.ID == jsonForeignPerson.ID || jsonForeignPerson.Name == m.Name
                                   select m).ToList();
                        // When true, every matching row is deleted and the file's record is
                        // inserted, counted as updated if matches existed and as inserted
                        // otherwise. When false, a record is inserted only if nothing matches and
                        // is skipped otherwise.
                        if (isFolderOrArch)
                        {
                            if (lst != null && lst.Count > 0)
                            {
                                // ID is mapped as database-generated, so the inserted replacement
                                // gets its ID from the database, not from the file.
                                Context.ForeignPersons.DeleteAllOnSubmit(lst);
                                Context.SubmitChanges();
                                deserializeUpdated[""]++;
                            }
                            else
                            {
                                deserializeInserted[""]++;
                            }
                            Context.ForeignPersons.InsertOnSubmit(jsonForeignPerson);
                        }
                        else
                        {
                            if (lst == null || lst.Count == 0)
                            {
                                Context.ForeignPersons.InsertOnSubmit(jsonForeignPerson);
                                deserializeInserted[""]++;
                            }
                            else
                                deserializeSkiped[""]++;
                        }
                    }
                    // One submit per batch of 100 files; if this throws, earlier batches are
                    // already committed and this batch's deletes are rolled back.
                    Context.SubmitChanges();
                    });
                    // The list is a field that is reused across batches, so clearing it stops
                    // records from being submitted again in the next batch.
                    _lstJsonForeignPersons.Clear();
                    // The progress step matches the export's: with info.Count 250 it reports 100,
                    // 100, 50.
                    ProgressManager.Instance().UpdatePercentage(info.Count - skipCount >= 100 ? 100 : info.Count - skipCount);
                    skipCount += 100;
                }
            }
            Context.Dispose();
            return null;
        }
        #endregion

        #region Other
        public int GetModelType()
        {
            return ModelType;
        }
        /// <summary>
        /// CrashRecords comes only from the latest SerializeToJson, so SuccessCount is the model's
        /// Count minus the rows skipped there.
        /// </summary>
        public void GetExportReport(IModelsInfo modelsInfo)
        {
            modelsInfo.ErrorCount = CrashRecords;
            modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
            modelsInfo.FailedEntriesErrorDescriptionList = _lstFailedForeignPersonsDescr;
        }
        #endregion
        #endregion
    }
}
