namespace RepoLibrary
{
    /// <summary>
    /// Другой документ, который печатается вместе с основными (fmPrintDialog.AddOtherDocument):
    /// все страницы его печатного документа идут на печать целиком.
    /// </summary>
    public interface IOtherDocument
    {
        PrintDocument GetDocument();
    }
}
