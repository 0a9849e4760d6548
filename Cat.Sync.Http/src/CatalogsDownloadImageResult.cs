// Cat.Sync.Http: the outcome of downloading a catalogue image.
namespace Cat.Sync.Http
{
    public class CatalogsDownloadImageResult
    {
        public enum ResultState
        {
            Complete,
            SomeError,
            WrongHash,
            NotFound
        }

        public ResultState State { get; set; }

        public CatalogImageInfo Image { get; set; }
    }
}
