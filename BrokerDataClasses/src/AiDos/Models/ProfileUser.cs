namespace BrokerDataClasses.AiDos.Models
{
    /// <summary>
    /// Пользователь Портала: идентификатор (Guid строкой) и имя.
    /// </summary>
    public class ProfileUser
    {
        public string Id { get; set; }

        public string FullName { get; set; }
    }
}
