using System.Collections.Generic;
using RepoLibrary;

namespace BrokerDataClasses
{
    /// <summary>
    /// Информационный лист декларанта (печатается с третьим экземпляром ДТ, уходит с ДТ по почте и в
    /// облако): листы шаблонов программы, в имени которых есть «Информационный лист декларанта».
    /// Переменные: номер ДТ (GA, numID), декларант (g14), лицо, заполнившее ДТ (g54), таможенная
    /// стоимость (g12), число товаров (g5).
    /// </summary>
    public class PrintGtd_DeclarantInfo : IOtherDocument
    {
        private readonly GTD fGtd;

        public PrintGtd_DeclarantInfo(GTD gtd)
        {
            fGtd = gtd;
        }

        public PrintDocument GetDocument()
        {
            PrintDocument document = new PrintDocument(AppData.Report, "Информационный лист декларанта");
            DocumentPrint.AddNamedSheets(document, "Информационный лист декларанта", new[]
            {
                DocumentPrint.Value("GA", fGtd.gA.StringValue),
                DocumentPrint.Value("numID", fGtd.GetNumID()),
                DocumentPrint.Value("g14", fGtd.g14),
                DocumentPrint.Value("g54", fGtd.g50_g54),
                DocumentPrint.Value("g12", fGtd.g12),
                DocumentPrint.Value("g5", fGtd.Goodys.Count)
            });
            return document;
        }
    }
}
