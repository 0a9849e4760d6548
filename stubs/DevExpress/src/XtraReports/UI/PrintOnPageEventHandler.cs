// Stand-in for DevExpress.XtraReports.UI.PrintOnPageEventHandler.
namespace DevExpress.XtraReports.UI
{
	public delegate void PrintOnPageEventHandler(object sender, PrintOnPageEventArgs e);
}
