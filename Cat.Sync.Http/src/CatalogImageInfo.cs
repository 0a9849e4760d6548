// Cat.Sync.Http: a catalogue image file and the database structure version it is built for.
namespace Cat.Sync.Http
{
    public class CatalogImageInfo
    {
        public string FullName { get; set; }

        public int StructVersion { get; set; }
    }
}
