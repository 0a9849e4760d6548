// Stand-in for the ForEach extension of DevExpress.Xpf.Editors.Helpers.
using System;
using System.Collections.Generic;

namespace DevExpress.Xpf.Editors.Helpers
{
	public static class EnumerableExtensions
	{
		/// <summary>Runs action on each item of source in order.</summary>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (T item in source)
			{
				action(item);
			}
		}
	}
}
