namespace BrokerDataClasses.AiDos.Models
{
    /// <summary>
    /// Профиль пользователя Портала.
    /// </summary>
    public class UserProfileAttributes
    {
        public ProfileUser User { get; set; }
    }
}
