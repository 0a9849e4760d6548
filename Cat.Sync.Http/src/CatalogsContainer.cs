// Cat.Sync.Http: the background synchronisation of the image in use (the program's timer).
using System;
using System.Threading.Tasks;

namespace Cat.Sync.Http
{
    public static class CatalogsContainer
    {
        /// <summary>
        /// Brings the image in use up to date (into a new image, used from the next start); HasUpdated tells whether
        /// anything came, CatalogsInfo what.
        /// </summary>
        public static async Task<CatalogsContainerSyncResult> SynchronizeImage(string imageFullPath, string catalogsPath, string environment,
            Action<Exception> exceptionLogger, Action<string> messageLogger)
        {
            var kept = string.IsNullOrEmpty(imageFullPath) ? null : CatalogImageFiles.ParseKept(imageFullPath, environment);
            if (kept == null)
            {
                return new CatalogsContainerSyncResult();
            }

            using var service = new CatalogsService(catalogsPath, environment, () => kept.Image.StructVersion, _ => { }, exceptionLogger, messageLogger);
            var result = await service.SynchronizeImage(kept.Image);
            return new CatalogsContainerSyncResult
            {
                HasUpdated = result.State == CatalogsSynchronizationImageResult.ResultState.Complete && result.Image.FullName != kept.Image.FullName,
                CatalogsInfo = result.Catalogs
            };
        }
    }
}
