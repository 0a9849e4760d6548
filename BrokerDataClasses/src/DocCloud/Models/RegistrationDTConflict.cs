namespace BrokerDataClasses.DocCloud.Models
{
    /// <summary>
    /// Декларация, уже зарегистрированная под тем же номером.
    /// </summary>
    public class RegistrationDTConflict
    {
    }
}
