/*
 * Holds shared state and settings for Google sign-in through Xamarin.Auth. It has a static slot
 * for the active OAuth2 authenticator, plus the client IDs, scope, endpoints and per-platform
 * redirect schemes the sign-in needs.
 */
using Xamarin.Auth;

namespace SchoolApp.models
{
    public class AuthenticationState
    {
        /// <summary>
        /// Static, so a single authenticator instance is shared across the whole app.
        /// </summary>
        public static OAuth2Authenticator Authenticator;
    }
    public static class Constants
    {
        // OAuth
        // For Google login, configure at https://console.developers.google.com/
        public static string AppName = "SchoolApp";
        public static string iOSClientId = "YOUR_IOS_CLIENT_ID.apps.googleusercontent.com";
        public static string AndroidClientId = "YOUR_ANDROID_CLIENT_ID.apps.googleusercontent.com";
        /// <summary>
        /// Space-separated OAuth scopes that request the user's email address and basic profile.
        /// </summary>
        public static string Scope = "email profile";
        public static string AuthorizeUrl = "https://accounts.google.com/o/oauth2/auth";
        public static string AccessTokenUrl = "https://www.googleapis.com/oauth2/v4/token";
        public static string UserInfoUrl = "https://www.googleapis.com/oauth2/v2/userinfo";
        //^^^^ iOS ClientId 跟  AppBundleID 保持一致
        public static string iOSRedirectUrl = "com.googleusercontent.apps.YOUR_IOS_CLIENT_ID:/oauth2redirect";
        //^^^^ Android ClientId 跟  Android ClientId package name 保持一致
        public static string AndroidRedirectUrl = "com.googleusercontent.apps.YOUR_ANDROID_CLIENT_ID:/oauth2redirect";
    }

}
