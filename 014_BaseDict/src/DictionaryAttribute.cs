/*
 * Class-level metadata for a dictionary: ID, name, window and edit-dialog types, and a Load flag
 * that defaults to true.
 */
using System;

namespace BaseDict
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
	public class DictionaryAttribute : Attribute
	{
		public int ID { get; set; }

		public string Name { get; set; }

		public Type Form { get; set; }

		public Type DialogEditForm { get; set; }

		public bool Load { get; set; }

		public DictionaryAttribute()
		{
			Load = true;
		}
	}
}
