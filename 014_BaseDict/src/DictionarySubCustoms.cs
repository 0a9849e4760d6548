namespace BaseDict
{
	/// <summary>
	/// Режимы справочника таможен: какие органы он показывает.
	/// </summary>
	public class DictionarySubCustoms
	{
		/// <summary>Органы, принимающие документы графы 44 (тот же режим 570, что у граф ДТ).</summary>
		public int G44_CUSTOM_CODE { get { return 570; } }
	}
}
