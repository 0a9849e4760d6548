/*
 * Direction a print object reports from its rotation angle.
 */
namespace RepoLibrary
{
    public enum Orientations
    {
        Horizontal,
        Vertical
    }
}
