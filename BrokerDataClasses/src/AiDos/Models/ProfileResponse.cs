namespace BrokerDataClasses.AiDos.Models
{
    /// <summary>
    /// Ответ Портала с профилем пользователя.
    /// </summary>
    public class ProfileResponse
    {
        public ProfileData Data { get; set; }
    }
}
