// Cat.Sync.Http: the outcome of taking the catalogue image shipped beside the program.
namespace Cat.Sync.Http
{
    public class HandleCatalogsFromInstanceResult
    {
        public enum ResultState
        {
            Complete,
            SomeError
        }

        public ResultState State { get; set; }
    }
}
