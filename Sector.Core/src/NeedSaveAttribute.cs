using System;

namespace Sector.Core
{
	/// <summary>
	/// Marks a property stored in a column of the same name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class NeedSaveAttribute : Attribute
	{
	}
}
