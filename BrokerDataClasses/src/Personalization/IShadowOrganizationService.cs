using System.Threading.Tasks;

namespace BrokerDataClasses.Personalization
{
    /// <summary>
    /// Организация пользователя на Портале (по БИН ключа).
    /// </summary>
    public interface IShadowOrganizationService
    {
        void Reset();

        Task<ShadowOrganizationState> EnsureAsync(string accessToken, string bin, string organizationName);

        void NotifyConfirmedElsewhereOnce();

        void NotifyEnsureFailedOnce();
    }
}
