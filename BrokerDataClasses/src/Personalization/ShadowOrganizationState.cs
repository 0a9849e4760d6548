namespace BrokerDataClasses.Personalization
{
    /// <summary>
    /// Итог проверки организации пользователя на Портале.
    /// </summary>
    public enum ShadowOrganizationState
    {
        Ok,
        OkConfirmedElsewhere,
        EnsureFailed
    }
}
