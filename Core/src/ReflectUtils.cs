using System;
using System.Reflection;

namespace Core
{
	/// <summary>
	/// Walking a dotted property path ("Owner.Name") over a type's properties.
	/// </summary>
	public static class ReflectUtils
	{
		/// <summary>The path's segments, in order; empty segments are dropped.</summary>
		public static string[] GetListFromStr(string path)
		{
			return (path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>The property of that exact name, or null.</summary>
		public static PropertyInfo FindProperty(PropertyInfo[] properties, string name)
		{
			foreach (PropertyInfo p in properties)
			{
				if (p.Name == name)
				{
					return p;
				}
			}
			return null;
		}
	}
}
