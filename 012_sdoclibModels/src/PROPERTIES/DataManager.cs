/*
 * Builds a list of users, each with the value of property 20 from the Properties table, and writes
 * each line to its own JSON file. GetSqlData counts users and caches that number, which
 * SerializeToJson uses as its bound while paging through property rows with PropertyID 20, so
 * GetSqlData must run first on the same instance. On each page every user is matched by PresetID,
 * and the resulting text lines are kept for GetExportReport, which copies them into the report's
 * Values. Deserialize only resets its counters, and each data method opens and disposes its own
 * context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace sdoc_lib.Models.PROPERTIES
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly.
    /// </summary>
    class DataManager : Isdoc_lib.ExClasses.IModelProvider
    {
        #region Fields

        public DataModelDataContext Context;

        /// <summary>
        /// Text lines built for the current page in SerializeToJson. It is cleared at the start of
        /// each page, so after the run it holds only the last page's lines, and GetExportReport
        /// copies those.
        /// </summary>
        private List<string> _lstPropertiesWithUsers = new List<string>();

        /// <summary>
        /// Property rows of the current page.
        /// </summary>
        private List<Properties> _lstSqlProperty = new List<Properties>();
        private List<string> _lstFailedPropertiesDescr = new List<string>();
        /// <summary>
        /// User count from GetSqlData, used as the bound of the page loop over property rows.
        /// </summary>
        private int _docCount = 0;
        /// <summary>
        /// Page size; it is set to 1 after the first read failure and not restored.
        /// </summary>
        private int Part = 100;

        private const int ModelType = 3;
        #endregion

        #region Properties

        #region interface

        // Name       : HumanName
        // Description: Название модели в панели выбора
        // Type       : String
        public string HumanName = "Код защитной наклейки";

        public string ModelName
        {
            get { return "SecureSticker"; }
        }

        public string Name
        {
            get { return HumanName; }
        }

        public int CrashRecords = 0;

        // Name       : ThisConnectionString
        // Description: строка подключения к удаленной БД ОП
        // Type       : String
        public String ThisConnectionString = "";

        private Dictionary<string, int> deserializeCount = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();
        private Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();

        public Dictionary<string, int> DeserializeCount { get { return deserializeCount; } }
        public Dictionary<string, int> DeserializeInserted { get { return deserializeInserted; } }
        public Dictionary<string, int> DeserializeUpdated { get { return deserializeUpdated; } }
        public Dictionary<string, int> DeserializeSkiped { get { return deserializeSkiped; } }
        public Isdoc_lib.ExClasses.Filter Filter { get; set; }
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

            var mInfo = new ModelsInfo
            {
                ModelType = ModelType,
                ModelName = ModelName,
                HumanName = HumanName,
                IsSelected = true,
                ModelAccess = this,

            };

            // Counts users, not property rows; SerializeToJson keeps paging while its offset is
            // below this number.
            _docCount = Context.users.Count();
            mInfo.Count = _docCount;

            Context.Dispose();

            return mInfo;
        }


        public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
        {
            // Deletes a .txt file beside savePath with the same base name; for example,
            // out\report.xml gives out\report.txt.
            var path = Path.GetDirectoryName(savePath) + "\\" + Path.GetFileNameWithoutExtension(savePath) + ".txt";
            if (File.Exists(path))
                File.Delete(path);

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

                // Example with 250 users and Part 100: property pages start at 0, 100 and 200,
                // whatever the number of PropertyID 20 rows.
                while (iter < _docCount)
                {

                    _lstPropertiesWithUsers.Clear();
                    _lstSqlProperty.Clear();

                    try
                    {
                        _lstSqlProperty = Context.Properties.Where(s => s.PropertyID == 20).Skip(iter).Take(Part).ToList();
                        ProgressManager.Instance().UpdatePercentage(_docCount - iter >= Part ? Part : _docCount - iter);
                        iter += Part;
                    }
                    catch (Exception ex)
                    {
                        // The first failure retries the same offset with Part set to 1 and writes
                        // nothing for that round. Each later failure logs two messages, counts a
                        // crash and moves past one row.
                        if (!firstIter)
                        {
                            _lstFailedPropertiesDescr.Add($"Нарушена интегральность при выполнении выражения '_lstSqlProperty = Context.Properties.Where(s=>s.PropertyID == 20).Skip(skipCount).Take(Part).ToList()'.\r\nГде skipCount: '{iter}', Part: '{Part}'.");
                            _lstFailedPropertiesDescr.Add($"Описание ошибки:\r\n{ex.Message}\r\n{(ex?.InnerException?.Message ?? string.Empty)}");
                            CrashRecords++;

                            ProgressManager.Instance().UpdatePercentage(_docCount - iter >= Part ? Part : _docCount - iter);
                            iter += Part;
                        }
                        else
                            firstIter = false;

                        Part = 1;
                    }

                    // All users are checked on every page. A user with no property row at all
                    // gets the literal fallback code; a user whose row is on another page is skipped.
                    foreach (var user in Context.users.ToList())
                    {
                        // If the page holds several rows for this user, the first one is used.
                        var bdProperty = _lstSqlProperty.FirstOrDefault((a) => a.PresetID == user.ID);
                        // This Any query runs against the database once per user on every page.
                        if (bdProperty == null && Context.Properties.Any(a => a.PropertyID == 20 && a.PresetID == user.ID))
                            continue;

                        // A null Login leaves an empty gap in the text, because interpolation
                        // writes null as nothing.
                        _lstPropertiesWithUsers.Add($"Пользователь {user.Login}, код защитной наклейки {(bdProperty == null ? "AS1AS1": bdProperty.Value)}");
                    }

                    foreach (var item in _lstPropertiesWithUsers)
                    {
                        // The line text, with invalid file name characters replaced, is used as the
                        // file name, so the same user on a later page writes to the same file.
                        using (var jsonFileStream = System.IO.File.Open(jsonFolderPath + "\\_" + string.Join("_", item.Split(Path.GetInvalidFileNameChars())) + ".JSON", FileMode.OpenOrCreate))
                        using (var jsonWriter = new StreamWriter(jsonFileStream))
                        using (var jsonTextWriter = new Newtonsoft.Json.JsonTextWriter(jsonWriter) { Formatting = Newtonsoft.Json.Formatting.Indented })
                        {
                            var serializer = new Newtonsoft.Json.JsonSerializer();
                            // The line is serialized as a quoted, escaped JSON string value, not
                            // as an object.
                            serializer.Serialize(jsonTextWriter, item);
                        }
                    }
                }
            }

            Context.Dispose();

            return null;
        }

        /// <summary>
        /// Counts the files under &lt;folder&gt;\SecureSticker\ without reading them; with a null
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
        /// Reads no files. It only resets the four counters to zero under their single key and
        /// returns null, so importing this model leaves the database unchanged.
        /// </summary>
        public object[] Deserialize(object[] parameters)
        {
            deserializeCount.Clear();
            deserializeInserted.Clear();
            deserializeUpdated.Clear();
            deserializeSkiped.Clear();
            deserializeCount.Add("", 0);
            deserializeInserted.Add("", 0);
            deserializeUpdated.Add("", 0);
            deserializeSkiped.Add("", 0);
            return null;
        }


        public int GetModelType() { return ModelType; }

        /// <summary>
        /// Values is cleared and refilled with the last page's lines; SuccessCount is Count minus
        /// CrashRecords, for example 250 - 1 = 249.
        /// </summary>
        public void GetExportReport(Isdoc_lib.ExClasses.IModelsInfo modelsInfo)
        {
            modelsInfo.ErrorCount = CrashRecords;
            modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
            modelsInfo.Values.Clear();
            modelsInfo.Values.AddRange(_lstPropertiesWithUsers);
            modelsInfo.FailedEntriesErrorDescriptionList = _lstFailedPropertiesDescr;
        }

        #endregion Methods

        /// <summary>
        /// Appends item as one line to savePath, creating the file if it does not exist; the writer
        /// is closed after each call.
        /// </summary>
        public void WriteItemToFile(string item, string savePath)
        {
            using (StreamWriter w = new StreamWriter(savePath, true))
            {
                w.WriteLine(item);
            }
        }
    }
}
