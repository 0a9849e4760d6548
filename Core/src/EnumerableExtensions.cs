using System;
using System.Collections.Generic;

namespace Core
{
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Runs the action on each item of the sequence, in order.
		/// </summary>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (T item in source)
			{
				action(item);
			}
		}
	}
}
