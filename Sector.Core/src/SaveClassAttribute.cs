using System;

namespace Sector.Core
{
	/// <summary>
	/// Names the table a SaveObject is stored in. With AutoIncKey the key column is an identity
	/// column: it is left out of inserts and read back after them.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class SaveClassAttribute : Attribute
	{
		public string TableName { get; set; }

		public bool AutoIncKey { get; set; }

		public bool IsHistoryTable { get; set; }
	}
}
