// Stand-in for DevExpress.Xpf.Editors.Settings.BaseEditSettings: how a grid column shows its values.
using System.Windows;

namespace DevExpress.Xpf.Editors.Settings
{
	public class BaseEditSettings : DependencyObject
	{
		/// <summary>
		/// A value equal to this one is shown as empty.
		/// </summary>
		public object NullValue { get; set; }

		/// <summary>
		/// Raised when the grid column that uses these settings is built.
		/// </summary>
		public event RoutedEventHandler Loaded;

		internal void RaiseLoaded()
		{
			Loaded?.Invoke(this, new RoutedEventArgs());
		}
	}
}
