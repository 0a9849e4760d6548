namespace CommonLib.NewLogin.LoginForms.RemoteLogin.ViewModels
{
    /// <summary>
    /// Specifies the current state of the remote login workflow.
    /// </summary>
    /// <remarks>Use this enumeration to determine which screen should be displayed to the user during the
    /// remote login process. The value indicates whether the user should see the initial welcome screen or has
    /// proceeded to the login screen to enter credentials.</remarks>
    public enum RemoteLoginState
    {
        /// <summary>
        /// Represents the welcome screen shown to the user before logging in.
        /// </summary>
        WelcomeScreen,

        /// <summary>
        /// Represents the login screen where the user enters their credentials.
        /// </summary>
        LoginScreen
    }
}
