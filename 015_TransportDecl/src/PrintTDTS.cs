using BrokerDataClasses.TDTransport;
using RepoLibrary;
using System;

namespace TransportDecl
{
    /// <summary>
    /// Печатная форма декларации на транспортные средства по шаблону 12 (тот же шаблон задаёт поля
    /// формы декларации). Переменные шаблона в первом коммите не заданы, кроме имени поля графы 4
    /// (g4_1): печатаются регистрационный номер (GA) и перевозчик (g4_1).
    /// </summary>
    public class PrintTDTS
    {
        /// <summary>
        /// Номер шаблона печатной формы в AppData.Report.
        /// </summary>
        public const int TemplateID = 12;

        Report fReport;
        TDTransportMain fData;

        public PrintTDTS(Report report, TDTransportMain data)
        {
            if (report == null)
                throw new Exception("PrintTDTS: report не может быть null.");
            if (data == null)
                throw new Exception("PrintTDTS: data не может быть null.");
            fReport = report;
            fData = data;
        }

        public PrintDocument Print()
        {
            PrintDocument document = new PrintDocument(fReport, "Декларация на транспортные средства");
            int i = document.AddTemplatePages(TemplateID);
            document.SetText(i, "GA", fData.GetNumID());
            document.SetText(i, "g4_1", fData.G4FullName ?? "");
            return document;
        }
    }
}
