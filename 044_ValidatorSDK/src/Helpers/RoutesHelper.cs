/*
 * Builds API route paths as compile-time string constants.
 */
namespace Validator.SDK.Helpers
{
	public static class RoutesHelper
	{
		private const string ROOT = "/api/v1";
		
		public static class Validator
		{
			public const string BASE = ROOT + "/validator";
			/// <summary>
			/// Resolves to "/api/v1/validator/execute".
			/// </summary>
			public const string EXECUTE = BASE + "/execute";
			public const string DOWNLOAD = BASE + "/download";
		}
	}
}
