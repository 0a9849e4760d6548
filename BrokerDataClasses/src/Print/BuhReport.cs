using System.Collections.Generic;
using System.Linq;
using RepoLibrary;

namespace BrokerDataClasses
{
    /// <summary>
    /// Отчёт бухгалтеру по ДТ (печатается с ДТ в окне печати, уходит бухгалтеру в PDF): листы
    /// шаблонов программы, в имени которых есть «Отчет бухгалтеру». Переменные: номер ДТ (GA),
    /// декларант (g14), валюта и сумма по счёту (g22), таможенная стоимость (g12), графа B построчно
    /// (GB1.Code, GB1.Sum…) и товары (Goody1.g31, Goody1.g33, Goody1.g45, Goody1.g47…).
    /// </summary>
    public class BuhReport : IOtherDocument
    {
        private readonly GTD fGtd;

        public BuhReport(GTD gtd)
        {
            fGtd = gtd;
        }

        public PrintDocument GetDocument()
        {
            PrintDocument document = new PrintDocument(AppData.Report, "Отчет бухгалтеру");
            DocumentPrint.AddNamedSheets(document, "Отчет бухгалтеру", Values());
            return document;
        }

        private IEnumerable<KeyValuePair<string, object>> Values()
        {
            yield return DocumentPrint.Value("GA", fGtd.gA.StringValue);
            yield return DocumentPrint.Value("g14", fGtd.g14);
            yield return DocumentPrint.Value("g22", fGtd.g22);
            yield return DocumentPrint.Value("g12", fGtd.g12);
            GBItem[] payments = fGtd.gB.List.Cast<GBItem>().ToArray();
            for (int i = 0; i < payments.Length; i++)
            {
                yield return DocumentPrint.Value("GB" + (i + 1) + ".Code", payments[i].PaymentModeCode);
                yield return DocumentPrint.Value("GB" + (i + 1) + ".Sum", payments[i].SumDT);
            }
            for (int i = 0; i < fGtd.Goodys.Count; i++)
            {
                foreach (KeyValuePair<string, object> value in DocumentPrint.Goods(fGtd.Goodys[i]))
                    yield return DocumentPrint.Value("Goody" + (i + 1) + "." + value.Key, value.Value);
            }
        }
    }
}
