using System;

namespace Sector.Core
{
	public partial class SaveObject
	{
		/// <summary>
		/// Frees the memory of documents just dropped (large declarations): a full collection, their finalizers, and the rest.
		/// </summary>
		public static void GCCollect()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
		}
	}
}
