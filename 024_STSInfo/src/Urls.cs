/*
 * Central list of service addresses. Each property picks its production or staging address from
 * isProd every time it is read. Overrides can replace the catalog address and the cloud trade API
 * address.
 */
namespace STS.Info
{
    public static partial class Urls
    {
        /// <summary>
        /// Public mutable field, false by default, so staging addresses apply until it is set.
        /// LicContext's static constructor reads LoginUrl and LicensesApiUrl only once, so it must
        /// be set before that constructor runs.
        /// </summary>
        public static bool isProd = false;

        public static string LoginUrl => isProd ? "https://login.vendor.example" : "https://login.staging.example";
        public static string LicensesApiUrl => isProd ? "https://licenses-api.vendor.example" : "https://licenses-api.staging.example";
        public static string TnvedUrl => isProd ? "https://classifier.example" : "https://classifier.staging.example";
        public static string TnvedApiUrl => isProd ? "https://api.classifier.example" : "https://classifier-api.staging.example";
        public static string ApiTnvedSearchForStsUrl => isProd ? "https://api.classifier.example/api/Search/SearchForDesktop" : "https://classifier-api.staging.example/api/Search/SearchForDesktop";
        public static string ApiTnvedSearchVtoForStsUrl => isProd ? "https://api.classifier.example/api/Vto/Search" : "https://classifier-api.staging.example/api/Vto/Search";
        public static string ApiTnvedGetSectionsVtoForStsUrl => isProd ? "https://api.classifier.example/api/Vto/GetSections" : "https://classifier-api.staging.example/api/Vto/GetSections";
        /// <summary>
        /// The same address in both modes.
        /// </summary>
        public static string MyUrl => "https://my.vendor.example";
        public static string GetUpdateXmlUrl => isProd ? "http://upd1.vendor.example/auto_update/main.php?action=get_update" : "http://bs1.vendor.example/auto_update/main.php?action=get_update";

        /// <summary>
        /// The two history queries also differ in build type, Release versus Debug, besides the
        /// host.
        /// </summary>
        public static string UpdateApiHistoryUrl => isProd
            ? "https://update-api.vendor.example/api/v1/versions/history?programId=1&buildType=Release&page=1&pageSize=20"
            : "https://update-api.staging.example/api/v1/versions/history?programId=1&buildType=Debug&page=1&pageSize=20";

        /// <summary>
        /// A non-null CatApiUrlOverride takes precedence in both modes.
        /// </summary>
        public static string CatApiUrl => CatApiUrlOverride ?? (isProd ? "https://catalogs-api.vendor.example" : "https://catalogs-api.staging.example");
        public static string CloudUrl => isProd ? "https://cloud-api.vendor.example" : "https://cloud-api.staging.example";
        public static string CloudShareUrl => isProd ? "https://cloud-share-api.vendor.example" : "https://cloud-share-api.staging.example";
        public static string PortalUrl => isProd ? "https://portal.vendor.example" : "https://portal.staging.example";

        public static string Ved365API => isProd ? "https://api.tradeportal.example" : "https://tradeportal-api.staging.example";
        public static string Ved365CloudApiOverride;
        /// <summary>
        /// The override applies only when isProd is false; production always uses Ved365API.
        /// </summary>
        public static string Ved365CloudApi => isProd ? Ved365API : Ved365CloudApiOverride ?? Ved365API;
        public static string Ved365 => isProd ? "https://tradeportal.example" : "https://tradeportal.staging.example";
        public static string AuthUrl => isProd ? "https://auth.tradeportal.example" : "https://auth.staging.example";
        public static string CloudGatewayUrl => isProd ? "https://cloud-gateway.vendor.example" : "https://cloud-gateway.staging.example";
    }
}
