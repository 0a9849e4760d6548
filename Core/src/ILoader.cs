namespace Core
{
    /// <summary>
    /// A window that loads documents (the main window declares it; no member is called through it).
    /// </summary>
    public interface ILoader
    {
    }
}
