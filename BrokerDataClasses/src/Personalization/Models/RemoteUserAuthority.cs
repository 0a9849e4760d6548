namespace BrokerDataClasses.Personalization.Models
{
    /// <summary>
    /// Токены Портала сохранённого пользователя удалённого входа.
    /// </summary>
    public class RemoteUserAuthority
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
    }
}
