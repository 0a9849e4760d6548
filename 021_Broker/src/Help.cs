using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// Справка по графе документа: раздел инструкции по заполнению (экспорт или импорт).
    /// </summary>
    public static class Help
    {
        /// <param name="doc">Документ (GTD...)</param>
        /// <param name="box">Графа (G30...)</param>
        /// <param name="page">1 - экспорт, 2 - импорт и прочее</param>
        public static void OpenHelp(string doc, string box, int page)
        {
            Helper.OpenInstruction(page == 1 ? HelpDoc.HelpExport : HelpDoc.HelpImport, box.ToLowerInvariant());
        }
    }
}
