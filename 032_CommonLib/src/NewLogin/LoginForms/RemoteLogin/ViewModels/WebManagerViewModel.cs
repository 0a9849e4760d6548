/*
 * Gives the login views OIDC portal operations through a client built on a WebView2.
 * RegisterWebView must run first, because PortalAuthLoginAsync and RefreshTokenAsync call the
 * client it creates. The sign-up and sign-in request builders go straight to the injected service
 * and do not need the client.
 */
using BrokerDataClasses.Personalization;
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Results;
using Microsoft.Web.WebView2.Wpf;
using System.Threading.Tasks;

namespace CommonLib.NewLogin.LoginForms.RemoteLogin.ViewModels
{
    public class WebManagerViewModel : IWebManager
    {
        private readonly IOidcService _oidсService;
        private OidcClient _oidcClient;

        public WebManagerViewModel(IOidcService oidсService)
        {
            _oidсService = oidсService;
        }

        public void RegisterWebView(WebView2 webView)
        {
            // Each call replaces the client, so later logins and refreshes use the most recently
            // registered WebView.
            _oidcClient = _oidсService.Create(webView);
        }

        public async Task<LoginResult> PortalAuthLoginAsync(LoginRequest request)
        {
            // Before RegisterWebView has run, _oidcClient is null and this call throws
            // NullReferenceException.
            return await _oidcClient.LoginAsync(request);
        }

        public LoginRequest GetPortalSignUpRequest()
        {
            return _oidсService.GetPortalSignUpRequest();
        }

        public LoginRequest GetPortalSignInRequest()
        {
            return _oidсService.GetPortalSignInRequest();
        }

        public async Task<RefreshTokenResult> RefreshTokenAsync(string refreshToken)
        {
            return await _oidcClient.RefreshTokenAsync(refreshToken);
        }
    }
}
