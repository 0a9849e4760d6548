using RepoLibrary;

namespace BrokerDataClasses.DTS
{
    public partial class DTS
    {
        /// <summary>
        /// Декларация таможенной стоимости (форма ДТС-1) по шаблону 7 программы (AppData.Report), тому,
        /// по которому страница ДТС-1 ставит свои поля: графы G1, G2a, G2b, G3–G6, G7v и G10b — их
        /// StringValue; отметки граф 8б, 9а, 9б — «X».
        /// </summary>
        public PrintDocument Print()
        {
            PrintDocument document = new PrintDocument(AppData.Report, "Декларация таможенной стоимости");
            DTS1 dts1 = this as DTS1;
            if (dts1 == null)
                return document;
            DocumentPrint.AddSheet(document, DTS1TemplateID, new[]
            {
                DocumentPrint.Value("G1", dts1.G1),
                DocumentPrint.Value("G2a", dts1.G2a),
                DocumentPrint.Value("G2b", dts1.G2b),
                DocumentPrint.Value("G3", dts1.G3),
                DocumentPrint.Value("G4", dts1.G4),
                DocumentPrint.Value("G5", dts1.G5),
                DocumentPrint.Value("G6", dts1.G6),
                DocumentPrint.Value("G7v", dts1.G7v_str),
                DocumentPrint.Value("G8b", dts1.G8b ? "X" : ""),
                DocumentPrint.Value("G9a", dts1.G9a ? "X" : ""),
                DocumentPrint.Value("G9b", dts1.G9b ? "X" : ""),
                DocumentPrint.Value("G10b", dts1.G10b)
            });
            return document;
        }

        /// <summary>Шаблон формы ДТС-1.</summary>
        private const int DTS1TemplateID = 7;
    }
}
