using System.Collections.Generic;
using System.Linq;
using RepoLibrary;

namespace BrokerDataClasses
{
    /// <summary>
    /// Дополнительный информационный лист для бухгалтера (экспорт, режим 40, товары с возможностью
    /// ВТО): листы шаблонов программы, в имени которых есть «Дополнительный информационный лист».
    /// Переменные: номер ДТ (GA) и товары с ВТО (Goody1.g32 — номер, Goody1.g31, Goody1.g33…).
    /// </summary>
    public class PrintGtd_BuhInfoPage : IOtherDocument
    {
        private readonly GTD fGtd;

        public PrintGtd_BuhInfoPage(GTD gtd)
        {
            fGtd = gtd;
        }

        public PrintDocument GetDocument()
        {
            PrintDocument document = new PrintDocument(AppData.Report, "Дополнительный информационный лист");
            DocumentPrint.AddNamedSheets(document, "Дополнительный информационный лист", Values());
            return document;
        }

        private IEnumerable<KeyValuePair<string, object>> Values()
        {
            yield return DocumentPrint.Value("GA", fGtd.gA.StringValue);
            GTDGoody[] goods = fGtd.Goodys.Where(g => g.IsSupportVTO()).ToArray();
            for (int i = 0; i < goods.Length; i++)
            {
                foreach (KeyValuePair<string, object> value in DocumentPrint.Goods(goods[i]))
                    yield return DocumentPrint.Value("Goody" + (i + 1) + "." + value.Key, value.Value);
            }
        }
    }
}
