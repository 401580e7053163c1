/*
 * Holds one static, shared Xamarin.Auth web authenticator that any code can set or read.
 */
using Xamarin.Auth;


namespace ZenvaNo.SaveTheDate
{
    public class AuthenticationState
    {
        public static WebAuthenticator Authenticator;
    }
}
