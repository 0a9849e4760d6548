using System;
using STS.Info;

namespace BrokerDataClasses.DocCloud
{
    /// <summary>
    /// Адреса облака документов. По умолчанию - адреса STS.Info.Urls; переменные окружения
    /// STS_CLOUD_V1_URL (CloudAPI v1) и STS_CLOUD_SHARE_URL (отправка пакетов) направляют программу на другой сервер.
    /// </summary>
    public static class CloudApiSettings
    {
        public const string CloudUrlVariable = "STS_CLOUD_V1_URL";

        public const string CloudShareUrlVariable = "STS_CLOUD_SHARE_URL";

        public static string CloudUrl => FromEnvironment(CloudUrlVariable) ?? Urls.CloudUrl;

        public static string CloudShareUrl => FromEnvironment(CloudShareUrlVariable) ?? Urls.CloudShareUrl;

        private static string FromEnvironment(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(value) ? null : value.TrimEnd('/');
        }
    }
}
