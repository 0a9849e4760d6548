namespace RepoLibrary
{
    /// <summary>
    /// Обработчик события PrintStart (fmPrintDialog.OnPrintStart)
    /// </summary>
    public delegate void PrintStartEventHandler(object sender, PrintStartEventArgs e);
}
