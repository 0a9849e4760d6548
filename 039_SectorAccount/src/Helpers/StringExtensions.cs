namespace Sector.Account.Helpers
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Адрес службы с завершающим "/", чтобы к нему можно было дописать метод.
        /// </summary>
        internal static string EnsureTrailingSlash(this string value)
        {
            return value.EndsWith("/") ? value : value + "/";
        }
    }
}
