// Stand-in for the portal sign-in (OpenID Connect) setup: the sign-in service is not here. Its
// authority is a setting pointing at this machine (127.0.0.1), where nothing answers, so every
// portal sign-in and token refresh fails.
using Duende.IdentityModel.OidcClient;
using Microsoft.Web.WebView2.Wpf;

namespace CommonLib.NewLogin
{
    public class OidcService : IOidcService
    {
        public static string Authority { get; set; } = "http://127.0.0.1/";

        public OidcClient Create(WebView2 webView)
        {
            return new OidcClient(new OidcClientOptions
            {
                Authority = Authority,
                ClientId = "sts",
                RedirectUri = "http://127.0.0.1/signin-callback",
                Scope = "openid profile offline_access"
            });
        }

        public LoginRequest GetPortalSignInRequest()
        {
            return new LoginRequest();
        }

        public LoginRequest GetPortalSignUpRequest()
        {
            return new LoginRequest();
        }
    }
}
