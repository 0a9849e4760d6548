namespace STS.Info
{
    public static partial class Urls
    {
        /// <summary>
        /// Setting that points the catalogue server elsewhere (e.g. STS_CAT_API_URL=http://127.0.0.1:5080 for the
        /// replacement server stubs/CatalogServer); unset, CatApiUrl keeps its fixed address.
        /// </summary>
        public static string CatApiUrlOverride = string.IsNullOrWhiteSpace(System.Environment.GetEnvironmentVariable("STS_CAT_API_URL"))
            ? null
            : System.Environment.GetEnvironmentVariable("STS_CAT_API_URL").TrimEnd('/');
    }
}
