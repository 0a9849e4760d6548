// Stand-in for DevExpress.XtraReports.UI.TopMarginBand: the top margin strip.
namespace DevExpress.XtraReports.UI
{
	public class TopMarginBand : Band
	{
	}
}
