using System.Linq;
using RepoLibrary;

namespace BrokerDataClasses.DTS2
{
    public partial class DTSout_CUType
    {
        /// <summary>
        /// Печатная форма ДТС-2 по листам программы с «ДТС-2» в имени: метод, базовый метод, графа 8 и
        /// заявленная таможенная стоимость товаров (итог в национальной валюте и в долларах США).
        /// </summary>
        public PrintDocument Print()
        {
            PrintDocument document = new PrintDocument(AppData.Report, "Декларация таможенной стоимости (ДТС-2)");
            DocumentPrint.AddNamedSheets(document, "ДТС-2", new[]
            {
                DocumentPrint.Value("Method", CustomsCostMethodCode),
                DocumentPrint.Value("BaseMethod", BaseMethodCode),
                DocumentPrint.Value("G8", G8),
                DocumentPrint.Value("GTDDocumentID", GTDDocumentID),
                DocumentPrint.Value("NationalDeclaredCustomsCost", DTSout_CUGoodsCustomsCost.Sum(g => g.NationalDeclaredCustomsCost)),
                DocumentPrint.Value("DollarDeclaredCustomsCost", DTSout_CUGoodsCustomsCost.Sum(g => g.DollarDeclaredCustomsCost))
            });
            return document;
        }
    }
}
