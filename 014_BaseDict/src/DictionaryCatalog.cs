namespace BaseDict
{
	/// <summary>
	/// Settings shared by the loaded dictionaries; the default language is the one records fall
	/// back to (570).
	/// </summary>
	public class DictionaryCatalog
	{
		public int DefaultLangugeID { get; set; } = 570;
	}
}
