using System.Linq;
using Broker.Excel.Models;
using Broker.Excel.Services;
using Broker.GTD.R2.G33Components.Models;

namespace Broker.GTD.R2.G33Components
{
    /// <summary>
    /// Imports the marking of box 33.3 from a spreadsheet: the first non-empty GTIN of the rows becomes the GTIN,
    /// the NTIN column gives the NTIN codes in row order. A cancelled or empty import leaves the marking as it is.
    /// </summary>
    public class G33_3ExcelImportService : IG33_3ExcelImportService
    {
        private const string GtinId = "gtin";
        private const string NtinId = "ntin";

        public void ImportAndSet(G33_3Marking marking)
        {
            ExcelImportParametersBuilder parameters = ExcelImportParametersBuilder.Init()
                .AddParameter<string>(GtinId, "GTIN")
                .AddParameter<string>(NtinId, "NTIN");
            if (!ImportFromExcelProvider.TryImportFromExcel(parameters, out ExcelImportReturnDataBuilder data) || data == null || data.RowsCount == 0)
            {
                return;
            }
            string gtin = data.GetDataForParameter<string>(GtinId).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
            if (gtin != null)
            {
                marking.Gtin = gtin.Trim();
            }
            marking.ReplaceNtins(data.GetDataForParameter<string>(NtinId).Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }
    }
}
