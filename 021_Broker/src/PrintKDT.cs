using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// The KDT as an Excel form: the numbers of the KDT and its declaration, the procedure, the declarant, the currency
    /// and the goods changed by the correction
    /// (marked NeedPrint), numbered by their places. Cells are the template's defined names (ExcelTemplateFill).
    /// </summary>
    public static class PrintKDT
    {
        public static void ExportExcel(BrokerDataClasses.KDT.KDT kdt, string template, string fileName)
        {
            List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>
            {
                ExcelTemplateFill.Value("GA", kdt.gA),
                ExcelTemplateFill.Value("DT_GA", kdt.ElGADT),
                ExcelTemplateFill.Value("G1", kdt.Regime.RegimeCode),
                ExcelTemplateFill.Value("G14", kdt.g14),
                ExcelTemplateFill.Value("G22", kdt.g22)
            };
            int n = 0;
            foreach (GTDGoody goody in kdt.Goodys.OfType<BrokerDataClasses.KDT.KDTGoody>().Where(g => g.NeedPrint))
            {
                n++;
                values.Add(ExcelTemplateFill.Value("G32_" + n, goody.GoodyNum));
                values.Add(ExcelTemplateFill.Value("G33_" + n, goody.g33));
                values.Add(ExcelTemplateFill.Value("G31_" + n, goody.g31));
                values.Add(ExcelTemplateFill.Value("G38_" + n, goody.g38));
                values.Add(ExcelTemplateFill.Value("G42_" + n, goody.g42.Count));
                values.Add(ExcelTemplateFill.Value("G45_" + n, goody.g45));
                values.Add(ExcelTemplateFill.Value("G47_" + n, goody.g47));
            }
            ExcelTemplateFill.Fill(template, fileName, values);
        }
    }
}
