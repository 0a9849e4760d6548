// Stand-in for the background catalogue synchronisation (Cat.Sync.Http): no catalogue server here, nothing is updated.
using System;
using System.Threading.Tasks;

namespace Cat.Sync.Http
{
    public static class CatalogsContainer
    {
        public static Task<CatalogsContainerSyncResult> SynchronizeImage(string imageFullPath, string catalogsPath, string environment,
            Action<Exception> exceptionLogger, Action<string> messageLogger)
        {
            return Task.FromResult(new CatalogsContainerSyncResult());
        }
    }
}
