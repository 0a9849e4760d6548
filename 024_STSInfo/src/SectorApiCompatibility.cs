/*
 * Header name and supported API version string, shared as constants.
 */
namespace STS.Info
{
    public static class SectorApiCompatibility
    {
        public const string HeaderApiVersion = "X-Sector-Api-Version";
        public const string SupportedVersion = "2";
    }
}
