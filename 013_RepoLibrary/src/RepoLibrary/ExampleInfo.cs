/*
 * Holds a name, a title and a checked flag as settable properties.
 */
namespace RepoLibrary
{
    public class ExampleInfo
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public bool IsChecked { get; set; }

    }


}
