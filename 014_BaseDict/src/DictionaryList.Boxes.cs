using System;
using System.Linq;

namespace BaseDict
{
	public partial class DictionaryList
	{
		/// <summary>
		/// The dictionary of the given name (its Name, or the Name of its [Dictionary] attribute), with the language
		/// and parameters set as by ID; an unknown name throws.
		/// </summary>
		public BaseDictionary GetDictionary(string name, params Object[] aparams)
		{
			foreach (BaseDictionary item in this.OfType<BaseDictionary>())
			{
				DictionaryAttribute attr = item.GetType().GetCustomAttributes(typeof(DictionaryAttribute), false).OfType<DictionaryAttribute>().FirstOrDefault();
				if (item.Name == name || (attr != null && attr.Name == name))
				{
					return GetDictionary(item.ID, 570, aparams);
				}
			}
			throw new System.Exception("Не найден справочник " + name);
		}
	}
}
