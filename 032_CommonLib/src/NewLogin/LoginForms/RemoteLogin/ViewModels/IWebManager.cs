#region

using System.Threading.Tasks;
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Results;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

#endregion

namespace CommonLib.NewLogin.LoginForms.RemoteLogin.ViewModels
{
    /// <summary>
    /// Defines operations for managing a web view and handling OpenID Connect authentication and token management
    /// with external identity providers.
    /// </summary>
    /// <remarks>Implementations of this interface support embedding a web view for user authentication
    /// flows, performing login operations, retrieving login requests, and refreshing access tokens using
    /// a refresh token.</remarks>
    public interface IWebManager
    {
        /// <summary>
        /// Integrate the WebManager to the selected WebView from the view
        /// </summary>
        /// <param name="webView"></param>
        void RegisterWebView(WebView2 webView);

        /// <summary>
        /// Call with open method from browser and wait for local uri response.
        /// </summary>
        Task<LoginResult> PortalAuthLoginAsync(LoginRequest request);

        /// <summary>
        /// Refreshes the access token using the specified refresh token.
        /// </summary>
        /// <remarks>Use this method to obtain a new access token when the current one expires. Ensure the
        /// refresh token is valid and has not been revoked.</remarks>
        /// <returns>A RefreshTokenResult containing the new access token and its expiration details.</returns>
        Task<RefreshTokenResult> RefreshTokenAsync(string refreshToken);

        /// <summary>
        /// Retrieves the login request that causes the portal log in view.
        /// </summary>
        /// <remarks>The startUrl is necessary for the Portal User Registration!</remarks>
        LoginRequest GetPortalSignUpRequest();

        /// <summary>
        /// Retrieves the login request to use when initiating a sign-in operation.
        /// </summary>
        LoginRequest GetPortalSignInRequest();
    }
}
