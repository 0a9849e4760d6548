namespace RepoLibrary
{
    /// <summary>
    /// Kind of print object, used when naming new objects (Line1, Text1...).
    /// </summary>
    public enum PrintObjects
    {
        Line,
        Text
    }
}
