// Stand-in for DevExpress.Xpf.Core.Serialization.DXSerializer (layout persistence of DevExpress
// controls). The stand-in keeps no layouts: restoring one leaves the controls as the XAML made them.
using System.Windows;

namespace DevExpress.Xpf.Core.Serialization
{
	public static class DXSerializer
	{
		public static void Deserialize(DependencyObject obj, string path, string applicationName, object options)
		{
		}
	}
}
