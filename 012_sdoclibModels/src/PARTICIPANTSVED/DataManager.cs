/*
 * Moves participant records between the ParticipantsVED table and a folder of per-record JSON
 * files. GetSqlData counts the table rows and caches that number, and SerializeToJson uses it as
 * its loop bound, so GetSqlData must run first on the same instance. SerializeToJson reads the
 * table page by page and writes one indented JSON file per row. Deserialize reads the files back
 * in groups of 100 and inserts, replaces or skips rows depending on matches and an update flag.
 * Each data method opens its own context from the stored connection string and disposes it before
 * returning, and GetExportReport reports the failures SerializeToJson collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace sdoc_lib.Models.PARTICIPANTSVED
{
    public class DataManager : Isdoc_lib.ExClasses.IModelProvider
    {
        #region Fields
        /// <summary>
        /// Every public data method reassigns this and disposes it before returning, so between
        /// calls it holds a disposed context.
        /// </summary>
        public DataModelDataContext Context;

        /// <summary>
        /// Holds the current page read in SerializeToJson; each page query replaces it.
        /// </summary>
        private List<ParticipantsVED> _lstSqlParticipantsVed = new List<ParticipantsVED>();
        /// <summary>
        /// Collects the records read from one group of up to 100 files in Deserialize; it is
        /// emptied after each group is written.
        /// </summary>
        private List<ParticipantsVED> _lstJsonParticipantsVed = new List<ParticipantsVED>();
        /// <summary>
        /// Error texts from SerializeToJson, two per failed page read; GetExportReport hands this
        /// list to the report.
        /// </summary>
        private List<string> _lstFailedParticipantsVEDDescr = new List<string>();
        /// <summary>
        /// Row count from the last GetSqlData call; until then it is zero, and SerializeToJson
        /// writes no files.
        /// </summary>
        private int _docCount = 0;
        /// <summary>
        /// Page size for SerializeToJson; it drops to 1 after the first read failure and is not
        /// restored for the rest of this instance's life.
        /// </summary>
        private int Part = 100;

        /// <summary>
        /// Model type number reported through ModelsInfo and GetModelType.
        /// </summary>
        private const int ModelType = 2;
        #endregion

        #region Properties

        #region interface

        // Name       : HumanName
        // Description: Название модели в панели выбора
        // Type       : String
        public string HumanName = "Участники ВЭД";

        public string ModelName
        {
            get { return "ParticipantsVed"; }
        }

        public string Name
        {
            get { return HumanName; }
        }

        public int DocType = 0;

        /// <summary>
        /// Number of page reads that failed and were skipped in the last SerializeToJson; it is
        /// reset to zero when that method starts.
        /// </summary>
        public int CrashRecords = 0;

        // Name       : ThisConnectionString
        // Description: строка подключения к удаленной БД ОП
        // Type       : String
        public String ThisConnectionString = "";

        /// <summary>
        /// Deserialize counters, each holding one entry under a single fixed key; every Deserialize
        /// call clears and re-creates them.
        /// </summary>
        private Dictionary<string, int> deserializeCount = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();

        public Dictionary<string, int> DeserializeCount { get { return deserializeCount; } }
        public Dictionary<string, int> DeserializeInserted { get { return deserializeInserted; } }
        public Dictionary<string, int> DeserializeUpdated { get { return deserializeUpdated; } }
        public Dictionary<string, int> DeserializeSkiped { get { return deserializeSkiped; } }
        public Isdoc_lib.ExClasses.Filter Filter { get; set; }
        /// <summary>
        /// This model supports no filtering; both filter methods throw NotSupportedException.
        /// </summary>
        public void InitFilter(object[] parameters)
        {
            throw new NotSupportedException();
        }
        public void SetFilter(List<object> list, bool ismart)
        {
            throw new NotSupportedException();
        }


        #endregion
        #endregion

        #region Event Handlers

        #endregion

        #region Methods

        /// <summary>
        /// Stores the connection string for later calls; the context built here is disposed at
        /// once, and each data method creates a fresh one.
        /// </summary>
        public DataManager(string connectionString)
        {

            ThisConnectionString = connectionString;
            Context = new DataModelDataContext(connectionString);
            Context.CommandTimeout = 300;
            Context.Dispose();

        }

        // === IModelProvider Methods ===
        public Isdoc_lib.ExClasses.IModelsInfo GetSqlData(object[] parameters)
        {

            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;

            // Only an empty parameter array produces a result; any other argument list returns
            // null without counting.
            if (!parameters.Any())
            {
                ModelsInfo mInfo = new ModelsInfo
                {
                    ModelType = ModelType,
                    ModelName = ModelName,
                    HumanName = HumanName,
                    IsSelected = true,
                    ModelAccess = this
                };

                // The count is cached because SerializeToJson uses it as its row bound.
                _docCount = Context.ParticipantsVED.Count();
                mInfo.Count = _docCount;

                Context.Dispose();

                return mInfo;
            }
            Context.Dispose();
            return null;

        }


        /// <summary>
        /// Writes every row to &lt;folder&gt;\ParticipantsVed\_&lt;ID&gt;.JSON after deleting and
        /// recreating that folder; a null folder writes nothing, and the method returns null in
        /// every case.
        /// </summary>
        public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            CrashRecords = 0;
            var firstIter = true;
            int iter = 0;
            if (jsonFolderPath != null)
            {
                jsonFolderPath = jsonFolderPath + "\\" + ModelName;

                if (Directory.Exists(jsonFolderPath))
                    Directory.Delete(jsonFolderPath, true);
                Directory.CreateDirectory(jsonFolderPath);

                // Example with _docCount 250 and Part 100: pages start at 0, 100 and 200, and
                // progress advances by 100, 100 and 50.
                while (iter < _docCount)
                {

                    _lstSqlParticipantsVed.Clear();

                    try
                    {
                        _lstSqlParticipantsVed = Context.ParticipantsVED.Skip(iter).Take(Part).ToList();
                        ProgressManager.Instance().UpdatePercentage(_docCount - iter >= Part ? Part : _docCount - iter);
                        iter += Part;
                    }
                    catch (Exception ex)
                    {
                        // The first failure does not advance iter. The page list was already
                        // cleared, so nothing is written, Part becomes 1 and the same position is
                        // retried one row at a time. Each later failure logs two messages, counts
                        // one crash and skips Part rows, which is a single row by then.
                        if (!firstIter)
                        {
                            _lstFailedParticipantsVEDDescr.Add($"Нарушена интегральность при выполнении выражения '_lstSqlParticipantsVed = Context.ParticipantsVED.Skip(skipCount).Take(Part).ToList()'.\r\nГде skipCount: '{iter}', Part: '{Part}'.");
                            _lstFailedParticipantsVEDDescr.Add($"Описание ошибки:\r\n{ex.Message}\r\n{(ex?.InnerException?.Message ?? string.Empty)}");
                            CrashRecords++;

                            ProgressManager.Instance().UpdatePercentage(_docCount - iter >= Part ? Part : _docCount - iter);
                            iter += Part;
                        }
                        else
                            firstIter = false;

                        Part = 1;
                    }

                    // One file per row; FileMode.CreateNew throws if a file for that ID already
                    // exists in the freshly created folder.
                    foreach (var item in _lstSqlParticipantsVed)
                    {
                        using (var jsonFileStream = System.IO.File.Open(jsonFolderPath + "\\_" + item.ID.ToString() + ".JSON", FileMode.CreateNew))
                        using (var jsonWriter = new StreamWriter(jsonFileStream))
                        using (var jsonTextWriter = new Newtonsoft.Json.JsonTextWriter(jsonWriter) { Formatting = Newtonsoft.Json.Formatting.Indented })
                        {
                            var serializer = new Newtonsoft.Json.JsonSerializer();
                            serializer.Serialize(jsonTextWriter, item);
                        }
                    }
                }
            }

            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Counts the files in &lt;folder&gt;\ParticipantsVed\ without reading them; with a null
        /// folder, Count keeps its default.
        /// </summary>
        public Isdoc_lib.ExClasses.IModelsInfo GetJsonData(string jsonFolderPath)
        {

            var mInfo = new ModelsInfo();
            if (jsonFolderPath != null)
                mInfo.Count = Directory.GetFiles(jsonFolderPath + "\\" + ModelName + "\\").Count();

            mInfo.ModelType = ModelType;
            mInfo.HumanName = HumanName;
            mInfo.ModelName = ModelName;
            mInfo.IsSelected = true;
            mInfo.ModelAccess = this;

            return mInfo;
        }

        /// <summary>
        /// Expects exactly three parameters: the base folder as a string, an IModelsInfo whose
        /// Count bounds the loop, and a bool that selects update mode. Any other shape only clears
        /// the counters and returns null.
        /// </summary>
        public object[] Deserialize(object[] parameters)
        {
            deserializeCount.Clear();
            deserializeInserted.Clear();
            deserializeUpdated.Clear();
            deserializeSkiped.Clear();

            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            if (parameters.Count() == 3 && parameters[0] is String && parameters[1] is Isdoc_lib.ExClasses.IModelsInfo && parameters[2] is Boolean)
            {
                string JsonFolderPath = (string)parameters[0];
                Isdoc_lib.ExClasses.IModelsInfo ModelsInfo = (Isdoc_lib.ExClasses.IModelsInfo)parameters[1];
                Boolean NeedUpdate = (Boolean)parameters[2];
                // The file list is taken once and sliced by position, so the groups follow the
                // order GetFiles returns.
                string[] jsonFolderFiles = Directory.GetFiles(JsonFolderPath + "\\" + ModelName + "\\");
                deserializeCount.Add("", 0);
                deserializeInserted.Add("", 0);
                deserializeUpdated.Add("", 0);
                deserializeSkiped.Add("", 0);
                // Example with Count 250: groups start at 0, 100 and 200 and read 100, 100 and 50
                // files, and progress advances by the same amounts.
                for (int i = 0; i < ModelsInfo.Count; i += 100)
                {
                    //reading
                    var jsonFiles = jsonFolderFiles.Skip(i).Take(100).ToList();
                    foreach (var jsonFile in jsonFiles)
                    {
                        using (FileStream jsonFileStream = System.IO.File.Open(jsonFile, FileMode.Open))
                        using (var jsonReader = new StreamReader(jsonFileStream))
                        using (var jsonTextReader = new Newtonsoft.Json.JsonTextReader(jsonReader))
                        {
                            var serializer = new Newtonsoft.Json.JsonSerializer();
                            _lstJsonParticipantsVed.Add(serializer.Deserialize(jsonTextReader, typeof(ParticipantsVED)) as ParticipantsVED);
                        }
                    }
                    // Count grows by the number of records read in this group, before any
                    // matching.
                    deserializeCount[""] = deserializeCount[""] + _lstJsonParticipantsVed.Count();
                    //writing
                    BatchTransaction.Run(Context, () =>
                    {
                    foreach (var jsonParticipant in _lstJsonParticipantsVed)
                    {
                        // A stored row matches on equal ID, or on equal RNN, BIN or Name when the
                        // file's value is not blank. Blank file values are left out, so they
                        // cannot match every stored row that holds an empty value.
                        var bdEntities = Context.ParticipantsVED.Where
                                         (a => a.ID == jsonParticipant.ID || (jsonParticipant.RNN != null && jsonParticipant.RNN.Trim().Length > 0 && a.RNN == jsonParticipant.RNN)
                                         || (jsonParticipant.BIN != null && jsonParticipant.BIN.Trim().Length > 0 && a.BIN == jsonParticipant.BIN)
                                         || (jsonParticipant.Name != null && jsonParticipant.Name.Trim().Length > 0 && a.Name == jsonParticipant.Name)).ToList();
                        // In update mode every matching row is deleted first, inside the batch
                        // transaction, so inserting the file's record cannot collide on ID. One update is counted
                        // however many rows were removed.
                        if (NeedUpdate)
                        {
                            if (bdEntities != null && bdEntities.Count > 0)
                            {
                                Context.ParticipantsVED.DeleteAllOnSubmit(bdEntities);
                                Context.SubmitChanges();
                                deserializeUpdated[""]++;
                            }
                            else
                            {
                                deserializeInserted[""]++;
                            }

                            Context.ParticipantsVED.InsertOnSubmit(jsonParticipant);
                        }
                        else
                        {
                            // Without update mode, a file record is inserted only when nothing
                            // matches; any match counts as skipped and leaves the stored rows
                            // untouched.
                            if (bdEntities == null || bdEntities.Count == 0)
                            {
                                Context.ParticipantsVED.InsertOnSubmit(jsonParticipant);
                                deserializeInserted[""]++;
                            }
                            else
                            {
                                deserializeSkiped[""]++;
                            }
                        }
                    }

                    // One SubmitChanges sends the inserts queued in this group; in update mode the
                    // deletes were already sent record by record above.
                    Context.SubmitChanges();
                    });
                    // Cleared after the write so the next group starts empty.
                    _lstJsonParticipantsVed.Clear();
                    ProgressManager.Instance().UpdatePercentage(ModelsInfo.Count - i >= 100 ? 100 : ModelsInfo.Count - i);
                }
            }

            Context.Dispose();
            return null;
        }


        public int GetModelType() { return ModelType; }

        /// <summary>
        /// Example: Count 250 with 2 crashes gives ErrorCount 2 and SuccessCount 248. The failure
        /// list is assigned by reference, not copied.
        /// </summary>
        public void GetExportReport(Isdoc_lib.ExClasses.IModelsInfo modelsInfo)
        {
            modelsInfo.ErrorCount = CrashRecords;
            modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
            modelsInfo.FailedEntriesErrorDescriptionList = _lstFailedParticipantsVEDDescr;
        }

        #endregion Methods
    }
}
