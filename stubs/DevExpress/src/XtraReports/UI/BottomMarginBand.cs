// Stand-in for DevExpress.XtraReports.UI.BottomMarginBand: the bottom margin strip.
namespace DevExpress.XtraReports.UI
{
	public class BottomMarginBand : Band
	{
	}
}
