using System;
using System.Collections.Generic;
using System.Reflection;
using Sector.Core;

namespace Core
{
	/// <summary>
	/// Типы документов (наследники SaveObject) из сборок программы, по полному имени.
	/// </summary>
	public static class SaveObjectTypeFactory
	{
		private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

		public static void Load(Assembly[] assemblies)
		{
			foreach (Assembly assembly in assemblies)
			{
				foreach (Type type in assembly.GetTypes())
				{
					if (!type.IsAbstract && typeof(SaveObject).IsAssignableFrom(type))
					{
						Types[type.FullName] = type;
					}
				}
			}
		}
	}
}
