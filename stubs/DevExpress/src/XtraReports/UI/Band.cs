// Stand-in for DevExpress.XtraReports.UI.Band: a horizontal strip of a report holding controls.
namespace DevExpress.XtraReports.UI
{
	public class Band : XRControl
	{
		public XRControlCollection Controls { get; } = new XRControlCollection();

		public float HeightF { get; set; }
	}
}
