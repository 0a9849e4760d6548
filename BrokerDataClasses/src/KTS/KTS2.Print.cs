/*
 * Gathers named values for the printed form and passes them to DocumentPrint, which fills the
 * sheets. Header keys are fixed names, while each corrected goody adds its own set of keys with a
 * numeric suffix.
 */
using System.Collections.Generic;
using System.Linq;
using RepoLibrary;

namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        /// <summary>
        /// Печатная форма КТС по шаблонам программы с "КТС" в имени: номер ДТ, процедура и исправленные товары
        /// (стоимости и вес нетто до и после корректировки).
        /// </summary>
        public PrintDocument Print()
        {
            PrintDocument document = new PrintDocument(AppData.Report, "Корректировка таможенной стоимости");
            List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>
            {
                DocumentPrint.Value("GA", DTNumber.StringValue),
                DocumentPrint.Value("G1R1", Regime.DirectionName),
                DocumentPrint.Value("G1R2", Regime.RegimeCode),
                DocumentPrint.Value("g22", G22),
                DocumentPrint.Value("g24", DealFeature)
            };
            // n counts corrected goods only. If goods 1 and 3 are corrected, goody 3 gets the
            // suffix _2, so the suffixes run 1..CorrectedGoodyCount with no gaps.
            int n = 0;
            foreach (KTSGoody2 goody in Goodys.Where(g => g.IsCorrected))
            {
                n++;
                // The suffix picks the template slot, and GoodyNum keeps the goody's own number
                // from the declaration.
                values.Add(DocumentPrint.Value("g32_" + n, goody.GoodyNum));
                values.Add(DocumentPrint.Value("g33_" + n, goody.g33));
                values.Add(DocumentPrint.Value("g43_" + n, goody.G43));
                // The Previous* values were copied from the declaration in Assign, and the current
                // ones are the goody's own columns, so each pair prints as before and after.
                values.Add(DocumentPrint.Value("PreviousInvoicedCost_" + n, goody.PreviousInvoicedCost));
                values.Add(DocumentPrint.Value("InvoicedCost_" + n, goody.InvoicedCost));
                values.Add(DocumentPrint.Value("PreviousCustomsCost_" + n, goody.PreviousCustomsCost));
                values.Add(DocumentPrint.Value("CustomsCost_" + n, goody.CustomsCost));
                values.Add(DocumentPrint.Value("PreviousNetWeightQuantity_" + n, goody.PreviousNetWeightQuantity));
                values.Add(DocumentPrint.Value("NetWeightQuantity_" + n, goody.NetWeightQuantity));
            }
            DocumentPrint.AddNamedSheets(document, "КТС", values);
            return document;
        }
    }
}
