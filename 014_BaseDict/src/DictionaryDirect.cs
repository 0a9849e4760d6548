namespace BaseDict
{
	/// <summary>
	/// Номера справочников по назначению: те же номера, что графа 44 ДТ передаёт числами.
	/// </summary>
	public class DictionaryDirect
	{
		/// <summary>Страны.</summary>
		public int COUNTRY { get { return 1; } }

		/// <summary>Таможни и посты.</summary>
		public int CUSTOM { get { return 14; } }

		/// <summary>Языки.</summary>
		public int LANGUAGE { get { return 26; } }

		/// <summary>Виды документов (графа 44).</summary>
		public int G44_DOCUMENT_PRESENTED_TYPE { get { return 33; } }

		/// <summary>Способы оплаты поступлений (графа 44).</summary>
		public int G44_CUSTOM_PAYING_MODE_CODE { get { return 35; } }

		/// <summary>Коды специальных упрощений (графа 44).</summary>
		public int G44_DOCUMENT_USAGE { get { return 36; } }
	}
}
