/*
 * Exports every price list (ActPrice table) as one indented JSON file per row and imports them
 * back, with no date or user filtering. GetSqlData takes an empty parameter array and stores the
 * total in _docCount, which bounds SerializeToJson's paging loop and is reused for Deserialize's
 * progress. Deserialize reads files in batches of 100. With replace, it overwrites prices that
 * have matching IDs and deletes their ActService rows. Otherwise it inserts only prices whose Name
 * is new and gives fresh Guids to clashing IDs. All tallies sit under one shared dictionary key
 * rather than per user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Isdoc_lib.ExClasses;
using Newtonsoft.Json;

namespace sdoc_lib.Models.CASH
{
    internal class DataManagerActService : IModelProvider
    {
        public DataModelDataContext Context;
        private const int ModelType = 2;
        /// <summary>
        /// Set only by GetSqlData. SerializeToJson pages until skipCount reaches it, and
        /// Deserialize's progress figures use it.
        /// </summary>
        private int _docCount;
        public int DocType;
        public int CrashRecords;

        private List<ActPrice> _lstSqlActPrices = new List<ActPrice>();
        private List<ActPrice> _lstJsonActPrices = new List<ActPrice>();

        /// <summary>
        /// Page size for the export, set to 1 permanently after the first query failure.
        /// </summary>
        private int Part = 100;

        public string HumanName = "Прейскуранты (кассовый блок)";
        public string ThisConnectionString = "";

        private Dictionary<string, int> deserializeCount = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();

        public string ModelName => "ActPrice";
        public string Name => HumanName;
        public Dictionary<string, int> DeserializeCount => deserializeCount;
        public Dictionary<string, int> DeserializeInserted => deserializeInserted;
        public Dictionary<string, int> DeserializeUpdated => deserializeUpdated;
        public Dictionary<string, int> DeserializeSkiped => deserializeSkiped;

        /// <summary>
        /// Stores the connection string. The context created here is disposed immediately.
        /// </summary>
        public DataManagerActService(string connectionString)
        {
            ThisConnectionString = connectionString;
            Context = new DataModelDataContext(connectionString)
            {
                CommandTimeout = 300
            };
            Context.Dispose();
        }
        public Filter Filter { get; set; }
        public void InitFilter(object[] parameters)
        {
        }
        public void SetFilter(List<object> list, bool ismart)
        {
        }
        /// <summary>
        /// Accepts only an empty parameter array and counts all ActPrice rows. Any other input
        /// returns null.
        /// </summary>
        public IModelsInfo GetSqlData(object[] parameters)
        {
            Context = new DataModelDataContext(ThisConnectionString);

            if (!parameters.Any())
            {

                ModelsInfo info = new ModelsInfo
                {
                    ModelType = 2,
                    ModelName = ModelName,
                    HumanName = HumanName,
                    IsSelected = true,
                    ModelAccess = this
                };

                _docCount = info.Count = Context.ActPrice.Count();
                Context.Dispose();
                return info;
            }
            Context.Dispose();
            return null;
        }

        /// <summary>
        /// Unlike the ActDoc export, no user ids are collected, and the method returns null.
        /// </summary>
        public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
        {
            Context = new DataModelDataContext(ThisConnectionString);
            Context.CommandTimeout = 300;
            CrashRecords = 0;

            bool diePlease = true;

            int skipCount = 0;

            if (jsonFolderPath != null)
            {
                // The folder jsonFolderPath\ActPrice is wiped and recreated so that
                // FileMode.CreateNew never meets an older file.
                if (Directory.Exists(jsonFolderPath = jsonFolderPath + "\\" + ModelName))
                {
                    Directory.Delete(jsonFolderPath, true);
                }
                Directory.CreateDirectory(jsonFolderPath);

                while (skipCount < _docCount)
                {
                    // Clearing the list means a failed query leaves an empty list, so the previous
                    // page is not written twice.
                    _lstSqlActPrices.Clear();
                    try
                    {
                        _lstSqlActPrices = Context.ActPrice.Skip(skipCount).Take(Part).ToList();
                        ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : _docCount - skipCount);
                        skipCount += Part;
                    }
                    catch (Exception)
                    {
                        // Part becomes 1 before the branch. The first failure therefore retries
                        // the same offset row by row, and each later failure counts one
                        // CrashRecord and steps past one row. No error text is kept.
                        Part = 1;
                        if (!diePlease)
                        {
                            CrashRecords++;
                            ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= Part ? Part : _docCount - skipCount);
                            skipCount += Part;
                        }
                        else
                        {
                            diePlease = false;
                        }
                    }

                    foreach (ActPrice item in _lstSqlActPrices)
                    {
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
            return null;
        }

        /// <summary>
        /// Counts the files in jsonFolderPath\ActPrice\. A null path leaves Count unset.
        /// </summary>
        public IModelsInfo GetJsonData(string jsonFolderPath)
        {
            ModelsInfo info = new ModelsInfo();

            if (jsonFolderPath != null)
            {
                info.Count = Directory.GetFiles(jsonFolderPath + "\\" + ModelName + "\\").Count();
            }
            info.ModelType = 2;
            info.HumanName = HumanName;
            info.ModelName = ModelName;
            info.IsSelected = true;
            info.ModelAccess = this;
            return info;
        }

        /// <summary>
        /// Expects folder, IModelsInfo and a replace flag. Any other input imports nothing. It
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

            if (parameters.Count() == 3 && parameters[0] is string && parameters[1] is IModelsInfo && parameters[2] is bool)
            {
                string folder = (string)parameters[0];
                IModelsInfo info = (IModelsInfo)parameters[1];
                bool replace = (bool)parameters[2];

                string[] files = Directory.GetFiles(folder + "\\" + ModelName + "\\");
                int skipCount = 0;

                // One shared key holds all four tallies, because prices are not split by user.
                deserializeCount.Add("", 0);
                deserializeInserted.Add("", 0);
                deserializeUpdated.Add("", 0);
                deserializeSkiped.Add("", 0);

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
                            _lstJsonActPrices.Add(serializer.Deserialize(reader, typeof(ActPrice)) as ActPrice);
                        }
                        fs.Close();
                    }

                    // Snapshot of existing prices, taken once per batch. ID and Name checks see
                    // earlier batches but not rows queued within this batch.
                    List<ActPrice> stdActPrice = Context.ActPrice.ToList();

                    deserializeCount[""] = deserializeCount[""] + _lstJsonActPrices.Count;
                    // Each matched price is deleted together with its ActService rows, and that
                    // deletion is committed before the replacement is queued. All inserts of the
                    // batch are committed by the final SubmitChanges.
                    if (replace)
                    {
                        BatchTransaction.Run(Context, () =>
                        {
                        foreach (ActPrice lstJsonActPrice in _lstJsonActPrices)
                        {
                            ActPrice deletePrice = stdActPrice.FirstOrDefault(s => s.ID == lstJsonActPrice.ID);
                            if (deletePrice != null)
                            {
                                Context.ActPrice.DeleteOnSubmit(deletePrice);
                                Context.ActService.DeleteAllOnSubmit(Context.ActService.Where(s => s.PriceID == deletePrice.ID).ToList());
                                Context.SubmitChanges();
                                deserializeUpdated[""]++;
                            }
                            else
                            {
                                deserializeInserted[""]++;
                            }
                            Context.ActPrice.InsertOnSubmit(lstJsonActPrice);
                        }
                        Context.SubmitChanges();
                        });
                    }
                    else
                    {
                        foreach (ActPrice jsonActPrice in _lstJsonActPrices)
                        {
                            // A price whose Name already exists is skipped, even if its ID
                            // differs.
                            if (stdActPrice.FirstOrDefault(s => s.Name == jsonActPrice.Name) == null)
                            {
                                // A new-named price whose ID is taken gets a fresh Guid, so its
                                // insert cannot collide with the existing row.
                                if (stdActPrice.FirstOrDefault(s => s.ID == jsonActPrice.ID) != null)
                                {
                                    jsonActPrice.ID = Guid.NewGuid();
                                }
                                foreach (ActService actservice in jsonActPrice.ActService)
                                {
                                    // Each child service is checked against the database by ID,
                                    // with one query per service, and gets a fresh Guid on a
                                    // clash.
                                    if (Context.ActService.Count(s => s.ID == actservice.ID) > 0)
                                    {
                                        actservice.ID = Guid.NewGuid();
                                    }
                                }
                                Context.ActPrice.InsertOnSubmit(jsonActPrice);
                                deserializeInserted[""]++;
                            }
                            else
                            {
                                deserializeSkiped[""]++;
                            }
                            // Runs once per price, including skipped ones, for which nothing is
                            // queued.
                            Context.SubmitChanges();
                        }
                    }
                    _lstJsonActPrices.Clear();
                    // Uses _docCount and is computed before skipCount advances. With 250 prices
                    // the reports are 100, 100, then 50.
                    ProgressManager.Instance().UpdatePercentage(_docCount - skipCount >= 100 ? 100 :
                        _docCount - skipCount);
                    skipCount += 100;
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
        /// Reports only counts: SuccessCount is Count minus CrashRecords. No failure descriptions
        /// are attached.
        /// </summary>
        public void GetExportReport(IModelsInfo modelsInfo)
        {
            modelsInfo.ErrorCount = CrashRecords;
            modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
        }
    }
}
