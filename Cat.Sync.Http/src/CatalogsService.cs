// Stand-in for the catalogue-image service (Cat.Sync.Http): the catalogue server and its image format are not
// here. It takes nothing from the program's folder, keeps no image, downloads none (NotFound) and
// synchronises none (NoInternet), so the callers report that the catalogues were not updated.
using System;
using System.Threading.Tasks;
using Cat.Sync.SQLite.SDK;

namespace Cat.Sync.Http
{
    public class CatalogsService : IDisposable
    {
        public static SQLiteSynchronizerOptions SqliteSyncOptions { get; set; }

        public CatalogsService(string catalogsPath, string environment, Func<int?> getDbStructVersion, Action<int> setDbStructVersion,
            Action<Exception> exceptionLogger, Action<string> messageLogger)
        {
        }

        public Task<HandleCatalogsFromInstanceResult> HandleCatalogsFromInstance(string programDirectory)
        {
            return Task.FromResult(new HandleCatalogsFromInstanceResult { State = HandleCatalogsFromInstanceResult.ResultState.Complete });
        }

        public void ExecuteRetentionPolicy()
        {
        }

        public CatalogImageInfo GetImageToUse()
        {
            return null;
        }

        public Task<CatalogsDownloadImageResult> DownloadImage()
        {
            return Task.FromResult(new CatalogsDownloadImageResult { State = CatalogsDownloadImageResult.ResultState.NotFound });
        }

        public Task<CatalogsSynchronizationImageResult> SynchronizeImage(CatalogImageInfo image)
        {
            return Task.FromResult(new CatalogsSynchronizationImageResult { State = CatalogsSynchronizationImageResult.ResultState.NoInternet, Image = image });
        }

        public void Dispose()
        {
        }
    }
}
