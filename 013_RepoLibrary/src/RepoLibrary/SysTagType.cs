namespace RepoLibrary
{
    /// <summary>
    /// System tags that PrintDocument.ReplaceSysTags replaces in the page texts.
    /// </summary>
    public enum SysTagType
    {
        None,
        LocalPageNum,
        GlobalPageNum,
        LocalPageCount,
        GlobalPageCount,
        RefLocalNum,
        RefGlobalNum,
        ExampleTitle
    }
}
