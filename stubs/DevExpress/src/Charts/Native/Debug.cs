// Stand-in for DevExpress.Charts.Native.Debug: debug output, written to the .NET debug listeners.
namespace DevExpress.Charts.Native
{
	public static class Debug
	{
		public static void WriteLine(string message)
		{
			System.Diagnostics.Debug.WriteLine(message);
		}
	}
}
