// Stand-in (Cat.Sync.Http): the outcome of synchronising a catalogue image with the server.
namespace Cat.Sync.Http
{
    public class CatalogsSynchronizationImageResult
    {
        public enum ResultState
        {
            Complete,
            SomeError,
            Incompatible,
            NotEnoughSpace,
            NoInternet
        }

        public ResultState State { get; set; }

        public CatalogImageInfo Image { get; set; }
    }
}
