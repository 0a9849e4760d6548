namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Печатать ли информационный лист декларанта (с QR-кодом облачной копии ДТ): лицензия
        /// активного ключа действует и включает облачный сервис.
        /// </summary>
        public static bool IsAllowPrintQrCode()
        {
            return ActiveKey != null && !ActiveKey.IsLicenseStop && ActiveKey.IsAllowCloud;
        }
    }
}
