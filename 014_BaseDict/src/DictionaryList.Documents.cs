namespace BaseDict
{
	public partial class DictionaryList
	{
		/// <summary>Номера справочников по назначению (то, что графа 44 ТД передаёт в GetDictionary).</summary>
		public DictionaryDirect Direct { get; } = new DictionaryDirect();

		/// <summary>Режимы справочника таможен (второй параметр GetDictionary).</summary>
		public DictionarySubCustoms subCustoms { get; } = new DictionarySubCustoms();
	}
}
