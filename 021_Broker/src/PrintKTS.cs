using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses.KTS;

namespace Broker
{
    /// <summary>
    /// The KTS as Excel forms: the main sheet (KTS-1: the header and the first two goods) and, with more goods, the
    /// additional sheet (KTS-2: the goods from the third on). Cells are the templates' defined names (ExcelTemplateFill).
    /// </summary>
    public static class PrintKTS
    {
        /// <summary>Goods on the main sheet.</summary>
        public const int MainGoodsCount = 2;

        public static void ExportMain(KTS2 kts, string template, string fileName)
        {
            List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>
            {
                ExcelTemplateFill.Value("GA", kts.DTNumber),
                ExcelTemplateFill.Value("G1", kts.Regime.RegimeCode),
                ExcelTemplateFill.Value("G1_1", kts.G1_1),
                ExcelTemplateFill.Value("G2", kts.KTSCUConsignor),
                ExcelTemplateFill.Value("G8", kts.KTSCUConsignee),
                ExcelTemplateFill.Value("G14", kts.KTSCUDeclarant),
                ExcelTemplateFill.Value("G7", kts.G7),
                ExcelTemplateFill.Value("G20", kts.DeliveryTerms),
                ExcelTemplateFill.Value("G22", kts.G22),
                ExcelTemplateFill.Value("G24", kts.DealFeature),
                ExcelTemplateFill.Value("TotalCustomsAmount", kts.TotalCustomsAmount)
            };
            values.AddRange(Goods(kts.Goodys.Take(MainGoodsCount)));
            ExcelTemplateFill.Fill(template, fileName, values);
        }

        /// <summary>
        /// The KTS has goods beyond the main sheet's, so the additional sheet is needed.
        /// </summary>
        public static bool MoreThanTwo(KTS2 kts)
        {
            return kts.Goodys.Count > MainGoodsCount;
        }

        public static void ExportDobav(KTS2 kts, string template, string fileName)
        {
            List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>
            {
                ExcelTemplateFill.Value("GA", kts.DTNumber)
            };
            values.AddRange(Goods(kts.Goodys.Skip(MainGoodsCount)));
            ExcelTemplateFill.Fill(template, fileName, values);
        }

        /// <summary>
        /// The goods' values, the names numbered by the goods' places on the sheet (from 1).
        /// </summary>
        private static IEnumerable<KeyValuePair<string, object>> Goods(IEnumerable<KTSGoody2> goods)
        {
            int n = 0;
            foreach (KTSGoody2 goody in goods)
            {
                n++;
                yield return ExcelTemplateFill.Value("G32_" + n, goody.GoodyNum);
                yield return ExcelTemplateFill.Value("G33_" + n, goody.GoodsTNVEDCode);
                yield return ExcelTemplateFill.Value("G31_" + n, goody.G31);
                yield return ExcelTemplateFill.Value("G43_" + n, goody.G43.CodePlase);
                yield return ExcelTemplateFill.Value("TypeCorrect_" + n, goody.TypeCorrect);
                yield return ExcelTemplateFill.Value("PreviousInvoicedCost_" + n, goody.PreviousInvoicedCost);
                yield return ExcelTemplateFill.Value("InvoicedCost_" + n, goody.InvoicedCost);
                yield return ExcelTemplateFill.Value("PreviousCustomsCost_" + n, goody.PreviousCustomsCost);
                yield return ExcelTemplateFill.Value("CustomsCost_" + n, goody.CustomsCost);
                yield return ExcelTemplateFill.Value("PreviousNetWeightQuantity_" + n, goody.PreviousNetWeightQuantity);
                yield return ExcelTemplateFill.Value("NetWeightQuantity_" + n, goody.NetWeightQuantity);
                yield return ExcelTemplateFill.Value("StatisticalCost_" + n, goody.StatisticalCost);
            }
        }
    }
}
