/*
 * Backs up, restores and upgrades program data as ZIP archives. Each model provider reads its SQL
 * data or writes it as JSON into a folder named after the model, and those folders are packed into
 * a ZIP whose comment holds XML backup metadata. InitializeEnvironmentInfo must run first, because
 * it sets the connection string that InitializeModels passes to every provider. Export runs
 * GetData and then SaveAndZip; import runs OpenAndUnzip, optionally GetTupleOfUsers, and then
 * InsertJson, all sharing the temp folder kept in FolderPath. Archives from older program versions
 * are rejected with metadata that Migrate uses to rewrite their KDT JSON and repack them.
 */
using Isdoc_lib;
using static Isdoc_lib.ExClasses;
using ExpImpMaster;
using ExpImpMaster.Controls;
using Ionic.Zip;
using sdoc_lib.Models;
using sdoc_lib.Models.BANKS;
using sdoc_lib.Models.CASH;
using sdoc_lib.Models.FOREIGNPERSONS;
using sdoc_lib.Models.GTD;
using sdoc_lib.Models.MDP;
using sdoc_lib.Models.PARTICIPANTSVED;
using sdoc_lib.Models.PROPERTIES;
using sdoc_lib.Models.StatementDocs;
using sdoc_lib.Models.StatementDT;
using sdoc_lib.Models.SVH;
using sdoc_lib.Models.TDTRANSPORT;
using sdoc_lib.Models.USERS;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace sdoc_lib
{
    /// <summary>
    /// Progress for every long step goes through the ProgressManager singleton, bound to the
    /// IndexControl kept on this instance, so only one export, import or migration should run at a
    /// time.
    /// </summary>
    public class LibraryManager : ISdocConnector
    {
        /// <summary>
        /// Filled by InitializeModels. Its order sets the order of GetData results and of rows in
        /// the import report before sorting.
        /// </summary>
        public List<IModelProvider> LstModelsProvider { get; set; }
        /// <summary>
        /// Assigned in InitializeEnvironmentInfo. Its BackupInfo is the local program's identity,
        /// which archives are checked against and which is written into new archive comments.
        /// </summary>
        public IEnvProviderConnector EnvProviderConnector;
        /// <summary>
        /// Set by SaveAndZip and OpenAndUnzip, then reused by Migrate when it reloads progress, so
        /// Migrate depends on one of those having run first.
        /// </summary>
        private ExpImpMaster.Controls.IndexControl IndexControl { get;  set; }

        /// <summary>
        /// Temp extraction folder chosen by OpenAndUnzip. GetTupleOfUsers and InsertJson read from
        /// it, and InsertJson deletes it at the end.
        /// </summary>
        public string FolderPath { get; set; }
        /// <summary>
        /// Taken from the backup info whose ProgId is "1" and passed to every provider and to the
        /// direct SQL queries below.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Rewrites extracted backup JSON so that every "KDT" value becomes an array: null becomes
        /// an empty array, an object becomes a one-item array, and the object's closing brace
        /// before "PGC" is followed by a closing bracket.
        /// </summary>
        private static class MigrationProcessor
        {
            /// <summary>
            /// Counters are static, so they add up across every ProcessFile call in one migration.
            /// ValidateMigration sets them back to zero only when it throws.
            /// </summary>
            private static int nullBefore;
            private static int nullAfter;
            private static int openBefore;
            private static int openAfter;
            private static int closeBefore;
            private static int closeAfter;

            /// <summary>
            /// Binds progress to the control with the file total, walks the whole tree, checks the
            /// counters, and then forces progress to 100. A FormatException from validation leaves
            /// progress short of 100.
            /// </summary>
            public static void MigrateFormat(string targetDirectory, int total, IndexControl userControl)
            {
                ProgressManager.Instance().Initialize(userControl, total, 0, null, 50);
                ProcessDirectory(targetDirectory);
                ValidateMigration();
                ProgressManager.Instance().SetPercentage(100);
            }

            /// <summary>
            /// Depth-first: the files of a folder are processed before any of its subfolders. Each
            /// subfolder is handled by the same method recursively.
            /// </summary>
            public static void ProcessDirectory(string targetDirectory)
            {
                string[] files = Directory.GetFiles(targetDirectory);
                foreach (string file in files)
                    ProcessFile(file);

                string[] subDirectories = Directory.GetDirectories(targetDirectory);
                foreach (string subDirectory in subDirectories)
                    ProcessDirectory(subDirectory);
            }

            /// <summary>
            /// Migration counts as failed when a "before" counter is non-zero, meaning a pattern
            /// was found but the replace changed nothing. It also fails when the number of arrays
            /// opened differs from the number closed. Example: three files each converted from "{"
            /// form with a matching close gives openAfter=3 and closeAfter=3, which passes.
            /// </summary>
            public static void ValidateMigration()
            {
                if (nullBefore > 0 || openBefore > 0 || closeBefore > 0 || openAfter != closeAfter)
                {
                    // Resetting before the throw lets a later migration start counting from zero.
                    nullBefore = nullAfter = openBefore = openAfter = closeBefore = closeAfter = 0;
                    throw new FormatException("Не удалось провести миграцию файла резервной копии на новую версию. Пожалуйста, обратитесь в службу технической поддержки.");
                }
            }

            /// <summary>
            /// Each file is read whole and its three replacements are applied in order to the same
            /// string, so later steps see the earlier results. The file is written back once, and
            /// progress then advances by one.
            /// </summary>
            public static void ProcessFile(string path)
            {
                try
                {
                    string oldContent = File.ReadAllText(path);
                    string newContent;
                    // Files without any KDT key are left untouched but still count one step of
                    // progress, so the total matches the number of files.
                    if (!oldContent.Contains("\"KDT\":"))
                    {
                        ProgressManager.Instance().UpdatePercentage(1);
                        return;
                    }

                    // A null KDT becomes an empty array, so it needs no closing step.
                    if (oldContent.Contains("\"KDT\": null"))
                    {
                        newContent = oldContent.Replace("\"KDT\": null", "\"KDT\": []");
                        if (oldContent == newContent)
                            nullBefore++;
                        else
                        {
                            oldContent = newContent;
                            nullAfter++;
                        }
                    }
                    // An object-valued KDT opens a new array around the object. The matching
                    // bracket is added by the "PGC" step below, which assumes the object ends just
                    // before "PGC" at two-space indentation.
                    if (oldContent.Contains("\"KDT\": {"))
                    {
                        // The result reads "KDT": [ followed by a newline and then two spaces and
                        // {. The doubled brace in the interpolated string writes a single literal
                        // {.
                        newContent = oldContent.Replace("\"KDT\": {", $"\"KDT\": [{Environment.NewLine}  {{");
                        if (oldContent == newContent)
                            openBefore++;
                        else
                        {
                            oldContent = newContent;
                            openAfter++;
                        }
                    }
                    // The closing pattern depends on Environment.NewLine. A file saved with
                    // different line endings will not match, and openAfter will then exceed
                    // closeAfter so that validation fails.
                    if (oldContent.Contains("  }," + Environment.NewLine + "  \"PGC\""))
                    {
                        // "  }," followed by "PGC" becomes "    }", then "  ],", then "PGC". This
                        // closes the array that the previous step opened.
                        newContent = oldContent.Replace("  }," + Environment.NewLine + "  \"PGC\"", "    }" + Environment.NewLine + "  ]," + Environment.NewLine + "  \"PGC\"");
                        if (oldContent == newContent)
                            closeBefore++;
                        else
                        {
                            oldContent = newContent;
                            closeAfter++;
                        }
                    }
                    // The file is rewritten even when none of the three patterns matched but a KDT
                    // key was present.
                    File.WriteAllText(path, oldContent);
                    ProgressManager.Instance().UpdatePercentage(1);
                }
                catch
                {
                    throw;
                }
            }
        }

        public IUsers InitializeUser() => new OverUsers();
        public IUsersExtendedModel InitializeExtendedUser() => new UsersExtendedModel();

        /// <summary>
        /// Must run before InitializeModels and any database call. It stores the connector, loads
        /// the client mode list, and picks the local program's backup info.
        /// </summary>
        public void InitializeEnvironmentInfo(string libraryPath, IEnvProviderConnector envProviderConnector)
        {
            EnvProviderConnector = envProviderConnector;
            // The list from GetClientMode is stored on the connector itself, and the next line
            // searches it.
            EnvProviderConnector.LstBackupInfo = envProviderConnector.GetClientMode();
            // First throws InvalidOperationException when no entry has ProgId "1", so
            // initialization fails outright instead of leaving BackupInfo null.
            EnvProviderConnector.BackupInfo = EnvProviderConnector.LstBackupInfo.First(s => s.ProgId == "1");
            ConnectionString = EnvProviderConnector.BackupInfo.ProgramConnectionString;
        }
        /// <summary>
        /// Replaces the provider list on each call. All providers share the ConnectionString
        /// current at that moment, so it has to be set beforehand.
        /// </summary>
        public void InitializeModels()
        {
            // Several DataManager classes appear more than once with different numeric arguments.
            // Each instance is a separate provider, and each yields its own entry in GetData and
            // OpenAndUnzip.
            LstModelsProvider = new List<IModelProvider>
            {
                new sdoc_lib.Models.GTD.DataManager(ConnectionString, 2),   //transit
                new sdoc_lib.Models.GTD.DataManager(ConnectionString, 1000),   //imports
                new sdoc_lib.Models.GTD.DataManager(ConnectionString, 1),   //exports
                new sdoc_lib.Models.GTD.DataManager(ConnectionString, 1001),
                new sdoc_lib.Models.MDP.DataManager(ConnectionString, 3),   //nedor
                new sdoc_lib.Models.MDP.DataManager(ConnectionString, 1000),
                new sdoc_lib.Models.StatementDT.DataManager(ConnectionString, 0),
                new sdoc_lib.Models.StatementDT.DataManager(ConnectionString, 1),
                new sdoc_lib.Models.StatementDocs.DataManager(ConnectionString, 0),
                new sdoc_lib.Models.StatementDocs.DataManager(ConnectionString, 1),
                new sdoc_lib.Models.TDTRANSPORT.DataManager(ConnectionString),
                new sdoc_lib.Models.CASH.DataManagerActDoc(ConnectionString),
                new sdoc_lib.Models.CASH.DataManagerActService(ConnectionString),//sprav
                new sdoc_lib.Models.BANKS.DataManager(ConnectionString),
                new sdoc_lib.Models.FOREIGNPERSONS.DataManager(ConnectionString),
                new sdoc_lib.Models.SVH.DataManager(ConnectionString),
                new sdoc_lib.Models.PARTICIPANTSVED.DataManager(ConnectionString),
                new sdoc_lib.Models.USERS.DataManager(ConnectionString),
                new sdoc_lib.Models.PROPERTIES.DataManager(ConnectionString)
            };
        }

        /// <summary>
        /// Asks every provider for its summary. Only providers reporting ModelWithInterval are
        /// limited to the bd–ed range; the other listed kinds return everything.
        /// </summary>
        public List<IModelsInfo> GetData(DateTime bd, DateTime ed)
        {
            List<IModelsInfo> lstInfo = new List<IModelsInfo>();
            foreach (IModelProvider model in LstModelsProvider)
            {
                // A provider whose type matches no case adds nothing, so the result can be shorter
                // than LstModelsProvider.
                switch (model.GetModelType())
                {
                    case ModelInfoType.ModelWithInterval:
                        lstInfo.Add(model.GetSqlData(bd, ed));
                        break;
                    case ModelInfoType.ModelWithoutInterval:
                        lstInfo.Add(model.GetSqlData());
                        break;
                    case ModelInfoType.Users:
                        lstInfo.Add(model.GetSqlData());
                        break;
                    case ModelInfoType.Properties:
                        lstInfo.Add(model.GetSqlData());
                        break;
                }
            }
            return lstInfo;
        }
        /// <summary>
        /// Serializes each chosen model into a folder under the save path's directory and zips
        /// those folders into savePath with metadata in the comment. It then deletes the folders
        /// and returns the Users info, which is rebuilt when interval models were exported.
        /// </summary>
        public IModelsInfo SaveAndZip(List<IModelsInfo> lstModelsInfo, string savePath, string description = "Без описания", object uiControl = null)
        {
            // Collects what each interval model reports after serializing: a list of Guids plus a
            // string. This lets the Users model build user data from exactly what was exported.
            List<Tuple<List<Guid>, string>> lstInsertedTuple = new List<Tuple<List<Guid>, string>>();
            // The list must contain a Users entry, because First throws otherwise. That entry is
            // used unchanged when no interval model was exported.
            IModelsInfo infoUserFilesSaved = lstModelsInfo.First(s => s.ModelType == ModelInfoType.Users);
            string directoryPath = Path.GetDirectoryName(savePath);
            // One slot per input entry. Slots stay null for skipped models and are ignored when
            // zipping and cleaning up.
            string[] enteties = new string[lstModelsInfo.Count()];
            int i = 0;

            // A non-IndexControl value, or null, keeps the control from a previous call.
            IndexControl ctrl = uiControl as IndexControl;
            if (ctrl != null)
                IndexControl = ctrl;

            // The progress total is the sum of Count over the models serialized below, limited to
            // those whose provider type is with or without interval. Example: two selected
            // interval models with 30 and 20 records plus a non-interval model with 5 give 55.
            ProgressManager.Instance().Initialize(IndexControl,
                lstModelsInfo
                    .Where(modelInfo =>
                        (modelInfo.ModelType != ModelInfoType.Users) &&
                        ((modelInfo.IsSelected && modelInfo.Count != 0) || modelInfo.ModelType == ModelInfoType.Properties) &&
                        ((modelInfo.ModelAccess.GetModelType() == ModelInfoType.ModelWithInterval) || modelInfo.ModelAccess.GetModelType() == ModelInfoType.ModelWithoutInterval))
                    .Sum(x => x.Count), 0, null, 100);

            // Users is skipped here and handled after the loop, because its content depends on the
            // interval exports.
            foreach (IModelsInfo modelInfo in lstModelsInfo.Where(s => s.ModelType != ModelInfoType.Users))
            {
                // A model is exported when it is selected and non-empty. Properties is always
                // exported, whatever its selection or count.
                if ((modelInfo.IsSelected && modelInfo.Count != 0) || modelInfo.ModelType == ModelInfoType.Properties)
                {
                    ProgressManager.Instance().SetPreloaderText($"Экспорт {modelInfo.HumanName}...", true);

                    // Branches on the provider's own type, not on ModelType. Providers of other
                    // types are not serialized, although their name is still recorded below.
                    switch (modelInfo.ModelAccess.GetModelType())
                    {
                        case ModelInfoType.ModelWithInterval:
                            // Only interval models return inserted data worth keeping; the other
                            // kinds' return value is discarded.
                            lstInsertedTuple.Add(modelInfo.ModelAccess.SerializeToJson(directoryPath, ""));
                            break;
                        case ModelInfoType.ModelWithoutInterval:
                            modelInfo.ModelAccess.SerializeToJson(directoryPath, "");
                            break;
                        case ModelInfoType.Properties:
                            // Properties is the only kind given the archive path as second
                            // argument.
                            modelInfo.ModelAccess.SerializeToJson(directoryPath, savePath);
                            break;
                    }
                    // i counts every non-Users entry, exported or not, so each model keeps its
                    // position in the array.
                    if (modelInfo.ModelName != null)
                        enteties[i] = modelInfo.ModelName;
                }
                // After the loop, i equals the number of non-Users entries. With exactly one Users
                // entry in a list of 20, i ends at 19, which is the free last slot.
                i++;
            }
            if (lstInsertedTuple.Count > 0)
            {
                // Users data is rebuilt from the exported records' tuples. The returned info
                // replaces the one found earlier, is serialized, and takes the last slot.
                infoUserFilesSaved = infoUserFilesSaved.ModelAccess.GetSqlData(lstInsertedTuple);
                infoUserFilesSaved.ModelAccess.SerializeToJson(directoryPath, "");
                enteties[i] = infoUserFilesSaved.ModelName;
            }

            // A ZIP created with UTF-8 encoding and the fastest compression level.
            ZipFile zip = new ZipFile(Encoding.UTF8)
            {
                CompressionLevel = Ionic.Zlib.CompressionLevel.BestSpeed
            };
            // Each model folder is added under its own name at the archive root. This is the
            // layout OpenAndUnzip expects when it looks for one folder per ModelName.
            foreach (string entity in enteties)
            {
                if (entity != null)
                    zip.AddDirectory($"{directoryPath}\\{entity}", entity);
            }

            // The comment is XML generated from the local backup info with the user's description.
            // OpenAndUnzip parses it to check program and version.
            zip.Comment = EnvProviderConnector.BackupInfo.GenerateXmlFromObj(description, "D");
            zip.Save(savePath);

            // The temporary model folders are removed only after a successful Save. An exception
            // before this point leaves them on disk.
            foreach (string entity in enteties)
            {
                if (entity != null)
                {
                    if (Directory.Exists($"{directoryPath}\\{entity}"))
                        Directory.Delete($"{directoryPath}\\{entity}", true);
                }
            }

            return infoUserFilesSaved;
        }

        /// <summary>
        /// Extracts an old-format archive to a temp folder and runs MigrationProcessor on it. It
        /// then repacks every top-level folder into a new archive with the given metadata as its
        /// comment, deletes the extracted copy, and returns the new archive's path.
        /// </summary>
        public string Migrate(string extractedPath, string metadata)
        {
            string zipPath = extractedPath;

            string archiveName = Path.GetFileNameWithoutExtension(extractedPath);
            // The folder is named after the archive file, so an archive with the same name
            // overwrites an earlier extraction, which is deleted first.
            string path = Path.Combine(Path.GetTempPath(), "Sector", "ExpImpMaster", archiveName);
            string targetDirectory = path;

            if (Directory.Exists(targetDirectory))
                Directory.Delete(targetDirectory, true);
            Directory.CreateDirectory(targetDirectory);

            using (ZipFile zip = ZipFile.Read(zipPath))
            {
                // Progress is sized at twice the entry count: half is used by extraction, one step
                // per entry, and half by the per-file migration. Example: 40 entries give a total
                // of 80, and MigrateFormat receives 40.
                ProgressManager.Instance().Reload(zip.Count * 2, 0, IndexControl, null, 100);
                zip.ExtractProgress += ZipExtractProgress;
                zip.ExtractAll(targetDirectory);
                zip.ExtractProgress -= ZipExtractProgress;
            }

            // Throws FormatException when validation fails. In that case the extracted folder
            // stays and no new archive is written.
            MigrationProcessor.MigrateFormat(targetDirectory, ProgressManager.Instance().totalCount / 2, ProgressManager.Instance().uiControl);

            // Only top-level folder names are kept, and each one becomes an archive root entry
            // with the same name.
            List<string> enteties = Directory.GetDirectories(targetDirectory, "*").ToList();
            for (int i = 0; i < enteties.Count; i++)
                enteties[i] = new DirectoryInfo(enteties[i]).Name;

            using (ZipFile zip = new ZipFile(Encoding.UTF8)
            {
                CompressionLevel = Ionic.Zlib.CompressionLevel.BestSpeed
            })
            {
                foreach (string entity in enteties)
                {
                    if (entity != null)
                        zip.AddDirectory($"{targetDirectory}\\{entity}", entity);
                }
                zip.Comment = metadata;

                // The ".sdoc" text in the source path is replaced with a "_migration_" suffix and
                // a timestamp. The file name is then taken and ".sdoc" appended, so the new
                // archive lands in the temp folder rather than next to the original.
                string savePath = Path.Combine(Path.GetTempPath(), "Sector", "ExpImpMaster",
                    Path.GetFileNameWithoutExtension(zipPath.Replace(".sdoc", $"_migration_{DateTime.Now:dd-MM-yyyy-HH-mm-ss}")) + ".sdoc");
                zip.Save(savePath);

                // Removed while the new ZIP is still in scope, after Save has written it.
                if (Directory.Exists(targetDirectory))
                    Directory.Delete(targetDirectory, true);

                return savePath;
            }
        }

        /// <summary>
        /// Validates and extracts an archive for import. It returns the archive's backup info and
        /// one entry per model folder found, with its file count. A version check throws instead,
        /// carrying the metadata needed for Migrate.
        /// </summary>
        public Tuple<IBackupInfo, List<IModelsInfo>> OpenAndUnzip(string zipPath, object uiControl)
        {
            try
            {
                // A null path is reported as a failed migration, not as an argument error.
                if (zipPath == null)
                    throw new FileVersionException("Не удалось провести миграцию файла резервной копии на новую версию. Пожалуйста, обратитесь в службу технической поддержки.", FileVersionException.ErrorType.MigrationFailed);
                // The control must be an IndexControl, because progress and the later Migrate call
                // rely on it.
                if (!(uiControl is IndexControl))
                    throw new ArgumentException("unexpected type of control passed", nameof(uiControl));

                IndexControl = (IndexControl)uiControl;
                List<IModelsInfo> lstModelsInfo = new List<IModelsInfo>();
                string archiveName = Path.GetFileNameWithoutExtension(zipPath);
                string path = Path.Combine(Path.GetTempPath(), "Sector", "ExpImpMaster", archiveName);
                // FolderPath is updated here, so GetTupleOfUsers and InsertJson read this
                // extraction, and the catch blocks below delete it.
                string targetDirectory = FolderPath = path;

                if (Directory.Exists(targetDirectory))
                    Directory.Delete(targetDirectory, true);
                Directory.CreateDirectory(targetDirectory);

                // The archive is opened before any check so its comment can be read. Extraction
                // only happens once program and version checks pass.
                ZipFile zip = ZipFile.Read(zipPath);
                IBackupInfo info = EnvProviderConnector.InitializeBackupInfo();
                // The comment is turned back into bytes with code page 437 and decoded as UTF-8.
                // This is the reverse of how a UTF-8 comment written by SaveAndZip would be read
                // as code page 437, so non-ASCII text in the description survives.
                byte[] xmlComment = Encoding.GetEncoding(437).GetBytes(zip.Comment);
                info.GenerateObjFromXml(Encoding.UTF8.GetString(xmlComment));

                // Archives from a program with a different ProgId are rejected. The generic catch
                // below wraps this in its own message.
                if (info.ProgId != EnvProviderConnector.BackupInfo.ProgId)
                    throw new Exception($"Файл который вы пытаетесь импортировать в программу {EnvProviderConnector.BackupInfo.ProgramName} принадлежит программе {info.ProgramName}!");
                // FileVersion is checked before ProgramVersion, so an archive below version 2 is
                // never offered migration.
                if (info.FileVersion < 2)
                    throw new FileVersionException("Версия файла не соответствует мастеру экспорта/импорта документов. Пожалуйста обратитесь в службу технической поддержки.", FileVersionException.ErrorType.IncompatibleVersion);

                Version importVersion = new Version("1.9.66.3567");
                Version fileVersion = new Version(info.ProgramVersion);
                // new Version throws on a ProgramVersion string that cannot be parsed. The generic
                // catch then reports the file as damaged.
                if (importVersion > fileVersion)
                {
                    info.ProgramVersion = EnvProviderConnector.BackupInfo.ProgramVersion;
                    info.XmlDescription = "MIGRATION";
                    // Data["Metadata"] holds XML with the local program version and the
                    // "MIGRATION" description, ready to pass to Migrate. The catch below deletes
                    // the freshly created empty folder and rethrows.
                    throw new FileVersionException($"Резезвная копия была создана в устаревшей версии программы {fileVersion}.\r\nНевозможно установить ее на версию начиная с {importVersion} и старше (установленная версия: {EnvProviderConnector.BackupInfo.ProgramVersion}).\r\n\r\nПрограмма может произвести миграцию со старого формата резервной копии на новый автоматически. Начать?", FileVersionException.ErrorType.OldVersionFormat)
                    { Data = { { "Metadata", info.GenerateXmlFromObj("MIGRATION", "D") } } };
                }

                // Here each ZIP entry counts one progress step during extraction.
                ProgressManager.Instance().Initialize(IndexControl, zip.Count, 0, null, 100);
                zip.ExtractProgress += ZipExtractProgress;
                zip.ExtractAll(targetDirectory);
                zip.ExtractProgress -= ZipExtractProgress;
                // Disposed before any file work, so the archive can be deleted in the migration
                // branch below.
                zip.Dispose();

                // An archive made by Migrate carries "MIGRATION" as its description. That
                // temporary file is deleted once extracted, and a failure to delete is ignored.
                if (info.XmlDescription == "MIGRATION")
                {
                    try
                    {
                        File.Delete(zipPath);
                    }
                    catch { }
                    zip = null;
                    zipPath = null;
                }

                // Null for a migrated archive, because the temporary file no longer exists.
                info.ThisBackupPath = zipPath;

                List<IModelsInfo> lstInfoFromZip = new List<IModelsInfo>();
                // Every provider is queried over the widest date range to get its ModelName,
                // HumanName and access object. Properties-type providers are not matched here and
                // so never appear in the import list.
                foreach (IModelProvider model in LstModelsProvider)
                {
                    switch (model.GetModelType())
                    {
                        case ModelInfoType.ModelWithInterval:
                            // MinValue to MaxValue means interval models are not filtered by date.
                            lstInfoFromZip.Add(model.GetSqlData(DateTime.MinValue, DateTime.MaxValue));
                            break;
                        case ModelInfoType.ModelWithoutInterval:
                            lstInfoFromZip.Add(model.GetSqlData());
                            break;
                        case ModelInfoType.Users:
                            lstInfoFromZip.Add(model.GetSqlData());
                            break;
                    }
                }

                // Only models whose folder exists in the archive are offered. Each is preselected,
                // and its Count is the number of files in its folder rather than a database count.
                foreach (IModelsInfo modelInfo in lstInfoFromZip)
                {
                    if (Directory.Exists(targetDirectory + "\\" + modelInfo.ModelName))
                    {
                        lstModelsInfo.Add(new ModelsInfo
                        {
                            ModelName = modelInfo.ModelName,
                            HumanName = modelInfo.HumanName,
                            ModelType = modelInfo.ModelType,
                            ModelAccess = modelInfo.ModelAccess,
                            IsSelected = true,
                            Count = Directory.GetFiles(targetDirectory + "\\" + modelInfo.ModelName).Count()
                        });
                    }
                }

                // The extracted folder is kept for the import calls that follow.
                return new Tuple<IBackupInfo, List<IModelsInfo>>(info, lstModelsInfo);
            }
            catch (FileVersionException ex)
            {
                // Directory.Exists returns false for a null path, so this is harmless when
                // FolderPath was never set.
                if (Directory.Exists(FolderPath))
                    Directory.Delete(FolderPath, true);
                throw ex;
            }
            catch (Exception ex)
            {
                if (Directory.Exists(FolderPath))
                    Directory.Delete(FolderPath, true);
                // All other failures, including the program mismatch, are wrapped in one generic
                // message with the cause kept as the inner exception.
                throw new Exception("Ошибка распаковки, файл поврежден или принадлежит другой программе!", ex);
            }
        }

        /// <summary>
        /// DotNetZip raises several events per entry. Counting only the before-extract event
        /// advances progress exactly once per entry.
        /// </summary>
        private void ZipExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            if (e.EventType != ZipProgressEventType.Extracting_BeforeExtractEntry)
                return;
            ProgressManager.Instance().UpdatePercentage(1);
        }

        /// <summary>
        /// Reads the users saved in the current FolderPath. The users model's Deserialize must
        /// return an object array whose first item is this tuple; otherwise the as-cast yields
        /// null.
        /// </summary>
        public Tuple<List<IUsersExtendedModel>, List<IUsers>> GetTupleOfUsers(IModelsInfo usersModelInfo)
        {
            object[] lstModelInfo = (object[])usersModelInfo.ModelAccess.Deserialize(FolderPath);
            return lstModelInfo[0] as Tuple<List<IUsersExtendedModel>, List<IUsers>>;
        }

        /// <summary>
        /// Imports the selected models from FolderPath and then deletes the folder, so it ends the
        /// session started by OpenAndUnzip. It returns a report with the inserted, updated and
        /// skipped counts for every interval and non-interval provider, sorted for display.
        /// </summary>
        public List<ImportReportInfo> InsertJson(List<IUsersExtendedModel> exUsers, List<IUsers> users, List<IModelsInfo> modelsInfo, bool rewrite)
        {
            List<ImportReportInfo> reportInfo = new List<ImportReportInfo>();
            // Uses the lower-case isSelected member as it stands, not IsSelected. Users is
            // excluded because it is handled separately just below.
            List<IModelsInfo> selectedModelInfo = modelsInfo.Where(s => s.ModelType != ModelInfoType.Users && s.isSelected).ToList();

            sdoc_lib.Models.USERS.DataManager dm = new sdoc_lib.Models.USERS.DataManager(ConnectionString);
            // Remote users from the archive that have no local user with the same Id are inserted
            // first, so the interval models imported next can refer to them.
            foreach (IUsersExtendedModel exRemoteUser in exUsers.Where(p => p.IsRemote))
            {
                if (!users.Any(p => p.Id == exRemoteUser.Id))
                {
                    dm.Context.Users.InsertOnSubmit(new Users
                    {
                        Comment = exRemoteUser.Comment,
                        blocked = exRemoteUser.Blocked,
                        ID = exRemoteUser.Id,
                        Login = exRemoteUser.Login,
                        name = exRemoteUser.Name,
                        Parameters = exRemoteUser.Parameters,
                        RoleId = exRemoteUser.RoleId,
                        password = exRemoteUser.Password,
                        version = exRemoteUser.Version,
                        IsRemote = exRemoteUser.IsRemote
                    });
                    // Changes are submitted after each user, so each insert is already committed
                    // before the next one.
                    dm.Context.SubmitChanges();
                }
            }

            // The progress total sums the archive file counts of selected models whose provider is
            // with or without interval, matching the loop below.
            ProgressManager.Instance().Reload(selectedModelInfo.Where(s => s.ModelType != ModelInfoType.Users && s.isSelected && (s.ModelAccess.GetModelType() == ModelInfoType.ModelWithInterval || s.ModelAccess.GetModelType() == ModelInfoType.ModelWithoutInterval)).Sum(x => x.Count), 0, null, null, 100);

            foreach (IModelsInfo modelInfo in selectedModelInfo)
            {
                ProgressManager.Instance().SetPreloaderText($"Импорт {modelInfo.HumanName}...", true);
                // Interval models also receive both user lists so their records can be matched to
                // users. Other provider types are skipped even when selected.
                switch (modelInfo.ModelAccess.GetModelType())
                {
                    case ModelInfoType.ModelWithInterval:
                        modelInfo.ModelAccess.Deserialize(FolderPath, exUsers, users, modelInfo, rewrite);
                        break;
                    case ModelInfoType.ModelWithoutInterval:
                        modelInfo.ModelAccess.Deserialize(FolderPath, modelInfo, rewrite);
                        break;
                }
            }

            // The extracted data is no longer needed after deserialization. A later InsertJson or
            // GetTupleOfUsers on the same FolderPath would find nothing.
            if (Directory.Exists(FolderPath))
                Directory.Delete(FolderPath, true);

            // The report covers every provider, not just those imported. Rows for unimported
            // models keep their default counts.
            foreach (IModelProvider model in LstModelsProvider)
            {
                // Providers are matched to imported info by display name. When no name matches,
                // the row gets no counts.
                IModelsInfo modelInfo = modelsInfo.FirstOrDefault(a => a.HumanName == model.Name);

                if (model.GetModelType() == ModelInfoType.ModelWithInterval)
                {
                    // Interval models get one row per distinct SQL user name in the archive.
                    // Example: names a, a and b give two rows, for a and b.
                    foreach (string user in exUsers.Select(a => a.SqlUserName).Distinct())
                    {
                        ImportReportInfo imp = new ImportReportInfo();
                        imp.OrderIndex = OrderIndexHelper.GetOrderIndex(model.ModelName);
                        imp.Name = model.Name;
                        imp.User = user;
                        if (modelInfo != null)
                        {
                            imp.Count = modelInfo.Count;
                            // Counts are looked up by user name. The three dictionaries are
                            // assumed to share keys, so Updated and Skiped are read once Inserted
                            // has the key.
                            if (modelInfo.ModelAccess.DeserializeInserted.ContainsKey(user))
                            {
                                imp.Inserted = modelInfo.ModelAccess.DeserializeInserted[user];
                                imp.Updated = modelInfo.ModelAccess.DeserializeUpdated[user];
                                imp.Skiped = modelInfo.ModelAccess.DeserializeSkiped[user];
                            }
                        }
                        reportInfo.Add(imp);
                    }
                }
                else if (model.GetModelType() == ModelInfoType.ModelWithoutInterval)
                {
                    ImportReportInfo imp = new ImportReportInfo();
                    imp.OrderIndex = OrderIndexHelper.GetOrderIndex(model.ModelName);
                    imp.Name = model.Name;
                    // Non-interval models get a single row, and the empty string is both the row's
                    // user and the dictionary key for its counts.
                    imp.User = "";
                    if (modelInfo != null)
                    {
                        imp.Count = modelInfo.Count;
                        // Users and Properties providers match neither branch and add no rows.
                        if (modelInfo.ModelAccess.DeserializeInserted.ContainsKey(""))
                        {
                            imp.Inserted = modelInfo.ModelAccess.DeserializeInserted[""];
                            imp.Updated = modelInfo.ModelAccess.DeserializeUpdated[""];
                            imp.Skiped = modelInfo.ModelAccess.DeserializeSkiped[""];
                        }
                    }
                    reportInfo.Add(imp);
                }
            }

            // Rows are grouped by the helper's OrderIndex for each model, with users in
            // alphabetical order within a model.
            return reportInfo.OrderBy(a => a.OrderIndex).ThenBy(a => a.User).ToList();
        }

        /// <summary>
        /// Reads the BanAddNewUserFromMIE setting. When there are several rows the last one wins,
        /// values other than exactly "true" or "false" leave the previous result unchanged, and no
        /// rows gives false.
        /// </summary>
        public bool BanAddNewUser()
        {
            bool result = false;
            SqlConnection connection = new SqlConnection(ConnectionString);
            // The query text is fixed and has no parameters.
            SqlCommand com = new SqlCommand("SELECT [Value] FROM [DB_PROPERTY] WHERE NAME='BanAddNewUserFromMIE'", connection) {CommandType = System.Data.CommandType.Text};
            connection.Open();
            SqlDataReader r = com.ExecuteReader();
            while (r.Read())
            {
                string value = r.GetString(0);
                if (value == "true")
                    result = true;
                else if (value == "false")
                    result = false;
            }
            connection.Close();
            return result;
        }

        /// <summary>
        /// Checks that every column mapped on each model type exists in its database table. It
        /// returns true with an empty msg when all are present; otherwise msg holds one line per
        /// affected area.
        /// </summary>
        public bool ValidateDB(out string msg)
        {
            StringBuilder sb = new StringBuilder();

            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                // Each block takes the public properties marked with the LINQ to SQL
                // ColumnAttribute and removes the names the database reports for that table. What
                // remains are columns the model needs but the table lacks. Extra database columns
                // are ignored.
                string[] tableGtd =
                    new TypeDelegator(typeof(sdoc_lib.Models.GTD.GTD))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("GTD", connection))
                    .ToArray();

                string[] tableKts =
                    new TypeDelegator(typeof(sdoc_lib.Models.GTD.KTS))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("KTS", connection))
                    .ToArray();

                string[] tableKdt =
                    new TypeDelegator(typeof(sdoc_lib.Models.GTD.KDT))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("KDT", connection))
                    .ToArray();

                string[] tableDts =
                    new TypeDelegator(typeof(sdoc_lib.Models.GTD.DTS))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("DTS", connection))
                    .ToArray();

                string[] tableTransport =
                    new TypeDelegator(typeof(sdoc_lib.Models.TDTRANSPORT.TDTransport))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("TDTransport", connection))
                    .ToArray();

                string[] tableMdp =
                    new TypeDelegator(typeof(sdoc_lib.Models.MDP.MDP))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("MDP", connection))
                    .ToArray();

                string[] tableActDoc =
                    new TypeDelegator(typeof(sdoc_lib.Models.CASH.ActDoc))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("ActDoc", connection))
                    .ToArray();

                string[] tableBank =
                    new TypeDelegator(typeof(sdoc_lib.Models.BANKS.Bank))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("Bank", connection))
                    .ToArray();

                string[] tableForeignPersons =
                    new TypeDelegator(typeof(sdoc_lib.Models.FOREIGNPERSONS.ForeignPersons))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("ForeignPersons", connection))
                    .ToArray();

                string[] tableSvh =
                    new TypeDelegator(typeof(sdoc_lib.Models.SVH.SVH))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("SVH", connection))
                    .ToArray();

                string[] tableParticipantsVed =
                    new TypeDelegator(typeof(sdoc_lib.Models.PARTICIPANTSVED.ParticipantsVED))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("ParticipantsVED", connection))
                    .ToArray();

                string[] tableParticipantsVedFilials =
                    new TypeDelegator(typeof(sdoc_lib.Models.PARTICIPANTSVED.Filials))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("Filials", connection))
                    .ToArray();

                string[] tablePriceActPrice =
                    new TypeDelegator(typeof(sdoc_lib.Models.CASH.ActPrice))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("ActPrice", connection))
                    .ToArray();

                string[] tablePriceActService =
                    new TypeDelegator(typeof(sdoc_lib.Models.CASH.ActService))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("ActService", connection))
                    .ToArray();

                // The table is queried as lower-case "users", while the mapped type is Users.
                string[] tableUsers =
                    new TypeDelegator(typeof(sdoc_lib.Models.USERS.Users))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("users", connection))
                    .ToArray();

                string[] tableProperties =
                    new TypeDelegator(typeof(sdoc_lib.Models.PROPERTIES.Properties))
                    .GetProperties()
                    .Where(s => s.GetCustomAttributes(typeof(System.Data.Linq.Mapping.ColumnAttribute), true).Length != 0)
                    .Select(s => s.Name)
                    .ToArray()
                    .Except(GetColumnsFromTable("Properties", connection))
                    .ToArray();

                // Missing columns are grouped into areas. Example: if only KDT lacks one column,
                // msg contains just the declarations line, and the method returns false.
                if (tableGtd.Length > 0 || tableKdt.Length > 0 || tableKts.Length > 0 || tableDts.Length > 0)
                    sb.AppendLine("декларации на товары и транзитные декларации");
                if (tableTransport.Length > 0)
                    sb.AppendLine("декларации на транспортные средства");
                if (tableMdp.Length > 0)
                    sb.AppendLine("книжки МДП");
                if (tableActDoc.Length > 0)
                    sb.AppendLine("акты и счета фактуры");
                if (tableBank.Length > 0)
                    sb.AppendLine("банки");
                if (tableForeignPersons.Length > 0)
                    sb.AppendLine("иностранные лица");
                if (tableSvh.Length > 0)
                    sb.AppendLine("СВХ");
                if (tableParticipantsVed.Length > 0 || tableParticipantsVedFilials.Length > 0)
                    sb.AppendLine("участники ВЭД");
                if (tablePriceActPrice.Length > 0 || tablePriceActService.Length > 0)
                    sb.AppendLine("прейскуранты");
                if (tableUsers.Length > 0)
                    sb.AppendLine("пользователи");
                if (tableProperties.Length > 0)
                    sb.AppendLine("настройки");

                connection.Close();
            }

            msg = sb.ToString();
            // Any appended line makes the builder non-empty, so false means at least one table is
            // missing a mapped column.
            return sb.Length == 0;
        }
        /// <summary>
        /// Returns the column names of every table with this name in any schema. A missing table
        /// gives an empty array, which makes all of that model's columns count as missing.
        /// </summary>
        private string[] GetColumnsFromTable(string tableName, SqlConnection connection)
        {
            List<string> columns = new List<string>();
            using (SqlCommand command = connection.CreateCommand())
            {
                // The table name is bound as a parameter rather than concatenated into the SQL
                // text.
                command.CommandText = "select COLUMN_NAME from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = @tableName";
                command.Parameters.AddWithValue("@tableName", tableName);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        columns.Add((string)reader[0]);
                    }
                }
            }
            // Order follows the server's result, which does not matter because the caller only
            // uses Except on the names.
            return columns.ToArray();
        }
    }
}
