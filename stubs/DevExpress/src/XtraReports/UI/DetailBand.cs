// Stand-in for DevExpress.XtraReports.UI.DetailBand: the report's body.
namespace DevExpress.XtraReports.UI
{
	public class DetailBand : Band
	{
	}
}
