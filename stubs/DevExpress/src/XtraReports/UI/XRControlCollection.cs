// Stand-in for DevExpress.XtraReports.UI.XRControlCollection: the controls of a band.
using System.Collections.ObjectModel;

namespace DevExpress.XtraReports.UI
{
	public class XRControlCollection : Collection<XRControl>
	{
		public void AddRange(XRControl[] controls)
		{
			foreach (XRControl control in controls)
				Add(control);
		}
	}
}
