using System.Text.Json;
using System.Text.Encodings.Web;

namespace Cat.Sync.SDK.Helpers
{
	/// <summary>
	/// Предустановленные настройки сериализации
	/// </summary>
	public class JsonSerializerHelper
	{
		/// <summary>
		/// Предустановленные настройки
		/// </summary>
		public static JsonSerializerOptions Options = new JsonSerializerOptions
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};
	}
}
