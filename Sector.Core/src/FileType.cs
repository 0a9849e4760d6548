namespace Sector.Core
{
    /// <summary>
    /// Вид файла, в который документ сохраняется (SaveToFile).
    /// </summary>
    public enum FileType
    {
        XD3,
        Xml,
        ZIP,
        MM_DEF_FORMAT,
        TTD,
        MDP,
        XML = Xml
    }
}
