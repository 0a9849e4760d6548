// Cat.Sync.Http: keeps the local catalogue images (SQLite) in the catalogues folder: takes the images shipped beside the
// program, removes old ones, picks the one to use, downloads one from the catalogue server and brings it up to date there.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Cat.Sync.SDK.Helpers;
using Cat.Sync.SDK.Models;
using Cat.Sync.SQLite.SDK;
using Cat.Sync.SQLite.SDK.Models;
using Microsoft.Data.Sqlite;
using ResponseState = Cat.Sync.SDK.Models.PreflightBatchResponse.ResponseState;

namespace Cat.Sync.Http
{
    public class CatalogsService : IDisposable
    {
        /// <summary>
        /// Images kept for each structure version: the newest, and the one before it, which a running program may still use.
        /// </summary>
        private const int ImagesToKeep = 2;

        public static SQLiteSynchronizerOptions SqliteSyncOptions { get; set; }

        private readonly string _catalogsPath;
        private readonly string _environment;
        private readonly Func<int?> _getDbStructVersion;
        private readonly Action<int> _setDbStructVersion;
        private readonly Action<Exception> _exceptionLogger;
        private readonly Action<string> _messageLogger;
        private readonly string _serverBaseUri;
        private readonly SQLiteSynchronizer _synchronizer;
        private readonly HttpClient _client = new HttpClient();

        public CatalogsService(string catalogsPath, string environment, Func<int?> getDbStructVersion, Action<int> setDbStructVersion,
            Action<Exception> exceptionLogger, Action<string> messageLogger)
        {
            _catalogsPath = catalogsPath;
            _environment = environment;
            _getDbStructVersion = getDbStructVersion;
            _setDbStructVersion = setDbStructVersion;
            _exceptionLogger = exceptionLogger;
            _messageLogger = messageLogger;
            _serverBaseUri = SqliteSyncOptions.ServerBaseUri.TrimEnd('/');
            _synchronizer = new SQLiteSynchronizer(SqliteSyncOptions);
            Directory.CreateDirectory(catalogsPath);
        }

        /// <summary>
        /// Takes the images shipped in the program's folder into the catalogues folder, unless one as new for the same
        /// structure version is there already; an image whose hash doesn't match its name is refused (SomeError). The
        /// highest structure version shipped is the one the program needs, and is recorded.
        /// </summary>
        public Task<HandleCatalogsFromInstanceResult> HandleCatalogsFromInstance(string programDirectory)
        {
            return Task.Run(() =>
            {
                try
                {
                    var shipped = Directory.GetFiles(programDirectory, "catalogs_*.db").Select(CatalogImageFiles.ParseDelivered).Where(p => p != null).ToList();
                    var kept = CatalogImageFiles.GetKept(_catalogsPath, _environment);
                    foreach (var image in shipped)
                    {
                        var date = File.GetLastWriteTimeUtc(image.FullName);
                        if (kept.Any(p => p.Image.StructVersion == image.StructVersion && p.Date >= date))
                        {
                            continue;
                        }

                        if (!CatalogImageFiles.HashMatches(image.FullName, image.Hash))
                        {
                            _messageLogger($"Справочники: хеш образа {image.FullName} не совпадает");
                            return new HandleCatalogsFromInstanceResult { State = HandleCatalogsFromInstanceResult.ResultState.SomeError };
                        }

                        var target = CatalogImageFiles.KeptName(_catalogsPath, _environment, image.StructVersion, date);
                        File.Copy(image.FullName, target + ".tmp", true);
                        File.Move(target + ".tmp", target);
                        _messageLogger($"Справочники: взят образ {image.FullName}");
                    }

                    if (shipped.Count > 0)
                    {
                        var structVersion = shipped.Max(p => p.StructVersion);
                        if (_getDbStructVersion() != structVersion)
                        {
                            _setDbStructVersion(structVersion);
                        }
                    }

                    return new HandleCatalogsFromInstanceResult { State = HandleCatalogsFromInstanceResult.ResultState.Complete };
                }
                catch (Exception ex)
                {
                    _exceptionLogger(ex);
                    return new HandleCatalogsFromInstanceResult { State = HandleCatalogsFromInstanceResult.ResultState.SomeError };
                }
            });
        }

        /// <summary>
        /// Keeps the newest images of each structure version and removes the rest; an image still open elsewhere stays.
        /// </summary>
        public void ExecuteRetentionPolicy()
        {
            foreach (var group in CatalogImageFiles.GetKept(_catalogsPath, _environment).GroupBy(p => p.Image.StructVersion))
            {
                foreach (var old in group.OrderByDescending(p => p.Date).Skip(ImagesToKeep))
                {
                    try
                    {
                        File.Delete(old.Image.FullName);
                        _messageLogger($"Справочники: удалён образ {old.Image.FullName}");
                    }
                    catch (Exception ex)
                    {
                        _exceptionLogger(ex);
                    }
                }
            }
        }

        /// <summary>
        /// The newest image for the recorded structure version (any version when none is recorded), or null.
        /// </summary>
        public CatalogImageInfo GetImageToUse()
        {
            var structVersion = _getDbStructVersion();
            return CatalogImageFiles.GetKept(_catalogsPath, _environment)
                .Where(p => structVersion == null || p.Image.StructVersion == structVersion)
                .OrderByDescending(p => p.Date)
                .Select(p => p.Image)
                .FirstOrDefault();
        }

        /// <summary>
        /// Asks the server for the link of the image of the recorded structure version (its newest when none is recorded),
        /// downloads it and checks its hash.
        /// </summary>
        public async Task<CatalogsDownloadImageResult> DownloadImage()
        {
            var request = new SQLiteImageRequest { Version = _getDbStructVersion(), Directory = _catalogsPath };
            string tmp = null;
            try
            {
                var query = request.Version != null ? "?version=" + request.Version : "";
                var link = JsonSerializer.Deserialize<ImageLinkResponse>(
                    await _client.GetStringAsync(_serverBaseUri + SynchronizeRouter.ImageLink + query), JsonSerializerHelper.Options);
                if (!link.IsSuccess || link.Link == null)
                {
                    _messageLogger($"Справочники: образ не найден ({link.ErrorMessage})");
                    return new CatalogsDownloadImageResult { State = CatalogsDownloadImageResult.ResultState.NotFound };
                }

                var delivered = CatalogImageFiles.ParseDelivered(link.Link.AbsolutePath);
                tmp = Path.Combine(request.Directory, Guid.NewGuid().ToString("N") + ".tmp");
                using (var response = await _client.GetAsync(link.Link, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    using var file = File.Create(tmp);
                    await response.Content.CopyToAsync(file);
                }

                if (delivered == null || !CatalogImageFiles.HashMatches(tmp, delivered.Hash))
                {
                    _messageLogger($"Справочники: хеш скачанного образа {link.Link} не совпадает");
                    File.Delete(tmp);
                    return new CatalogsDownloadImageResult { State = CatalogsDownloadImageResult.ResultState.WrongHash };
                }

                var target = CatalogImageFiles.KeptName(request.Directory, _environment, delivered.StructVersion, DateTime.UtcNow);
                File.Move(tmp, target);
                if (request.Version == null)
                {
                    _setDbStructVersion(delivered.StructVersion);
                }

                return new CatalogsDownloadImageResult
                {
                    State = CatalogsDownloadImageResult.ResultState.Complete,
                    Image = new CatalogImageInfo { FullName = target, StructVersion = delivered.StructVersion }
                };
            }
            catch (Exception ex)
            {
                _exceptionLogger(ex);
                if (tmp != null && File.Exists(tmp))
                {
                    File.Delete(tmp);
                }
                return new CatalogsDownloadImageResult { State = CatalogsDownloadImageResult.ResultState.SomeError };
            }
        }

        /// <summary>
        /// Brings the image up to date through the server's batches. The image in use is left as it is: the batch runs on a
        /// copy, which becomes the newest image (returned); an image already up to date is returned itself.
        /// </summary>
        public async Task<CatalogsSynchronizationImageResult> SynchronizeImage(CatalogImageInfo image)
        {
            var batch = await _synchronizer.BuildSynchronizationBatch(new SQLiteBatchRequest { ConnectionString = ConnectionString(image.FullName, SqliteOpenMode.ReadOnly) });
            switch (batch.State)
            {
                case ResponseState.Available:
                    break;
                case ResponseState.UpToDate:
                    return new CatalogsSynchronizationImageResult { State = CatalogsSynchronizationImageResult.ResultState.Complete, Image = image };
                case ResponseState.SchemaMismatch:
                    return new CatalogsSynchronizationImageResult { State = CatalogsSynchronizationImageResult.ResultState.Incompatible, Image = image };
                case ResponseState.NoInternetAccess:
                    return new CatalogsSynchronizationImageResult { State = CatalogsSynchronizationImageResult.ResultState.NoInternet, Image = image };
                default:
                    return new CatalogsSynchronizationImageResult { State = CatalogsSynchronizationImageResult.ResultState.SomeError, Image = image };
            }

            var target = CatalogImageFiles.KeptName(_catalogsPath, _environment, image.StructVersion, DateTime.UtcNow);
            var tmp = target + ".tmp";
            try
            {
                if (new DriveInfo(Path.GetPathRoot(Path.GetFullPath(_catalogsPath))).AvailableFreeSpace < new FileInfo(image.FullName).Length)
                {
                    return new CatalogsSynchronizationImageResult { State = CatalogsSynchronizationImageResult.ResultState.NotEnoughSpace, Image = image };
                }

                File.Copy(image.FullName, tmp, true);
                var execution = await _synchronizer.ExecuteSynchronizationBatch(new SQLiteExecutionBatchRequest
                {
                    BatchDefinition = batch.BatchDefinition,
                    ConnectionString = ConnectionString(tmp, SqliteOpenMode.ReadWrite)
                });
                if (!execution.IsSucceed)
                {
                    File.Delete(tmp);
                    return new CatalogsSynchronizationImageResult { State = CatalogsSynchronizationImageResult.ResultState.SomeError, Image = image };
                }

                File.Move(tmp, target);
                _messageLogger($"Справочники: образ обновлён, {target}");
                return new CatalogsSynchronizationImageResult
                {
                    State = CatalogsSynchronizationImageResult.ResultState.Complete,
                    Image = new CatalogImageInfo { FullName = target, StructVersion = image.StructVersion },
                    Catalogs = batch.Catalogs
                };
            }
            catch (Exception ex)
            {
                _exceptionLogger(ex);
                if (File.Exists(tmp))
                {
                    File.Delete(tmp);
                }
                return new CatalogsSynchronizationImageResult { State = CatalogsSynchronizationImageResult.ResultState.SomeError, Image = image };
            }
        }

        /// <summary>
        /// No pooling, so the file is closed when the work is done and can be moved or removed.
        /// </summary>
        private static string ConnectionString(string fullName, SqliteOpenMode mode)
        {
            return new SqliteConnectionStringBuilder { DataSource = fullName, Mode = mode, Pooling = false }.ToString();
        }

        public void Dispose()
        {
            _client.Dispose();
            _synchronizer.Dispose();
        }
    }
}
