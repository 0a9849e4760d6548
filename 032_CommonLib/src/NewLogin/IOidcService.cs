using Duende.IdentityModel.OidcClient;
using Microsoft.Web.WebView2.Wpf;

namespace CommonLib.NewLogin
{
    /// <summary>
    /// Клиент входа через Портал (OpenID Connect), показывающий страницы входа в WebView2.
    /// </summary>
    public interface IOidcService
    {
        OidcClient Create(WebView2 webView);

        LoginRequest GetPortalSignInRequest();

        LoginRequest GetPortalSignUpRequest();
    }
}
