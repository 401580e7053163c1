/*
 * Stands in for SocialLoginPage on Android. If a stored account's expiration_date is still in the
 * future, it becomes App.LoggedUser and the next page loads with no sign-in; an expired stored
 * account is deleted instead of refreshed. Otherwise a Xamarin.Auth OAuth2Authenticator is built,
 * published in AuthenticationState for the redirect activity, and its login UI is started. When
 * sign-in completes, the account gets an expiry, user details and scopes, and is saved and
 * announced; on cancel or error LoadPage is called with true.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Google.Apis.Drive.v2;
using ZenvaNo.SaveTheDate.Service;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Newtonsoft.Json.Linq;
using Account = Xamarin.Auth.Account;

[assembly: ExportRenderer(typeof(ZenvaNo.SaveTheDate.SocialLoginPage), typeof(ZenvaNo.SaveTheDate.Droid.LoginPageRenderer))]
namespace ZenvaNo.SaveTheDate.Droid
{
    public class LoginPageRenderer : PageRenderer
    {
        /// <summary>
        /// A field, so after a null user-info response it keeps whatever it held before.
        /// </summary>
        string userJson;
        /// <summary>
        /// Space-separated, the same four scopes that AccountService.Scopes lists.
        /// </summary>
        public string scopes = string.Concat(DriveService.Scope.DriveAppdata, " ", DriveService.Scope.DriveFile, " ", DriveService.Scope.Drive, " https://www.googleapis.com/auth/userinfo.email");
        public LoginPageRenderer()
        {
            var isLogin = false;
            var userdata = AccountStore.Create(Context, App.appName).FindAccountsForService(App.appName).FirstOrDefault();
            if(userdata != null)
            {
                // Unlike AccountService.Retrieve, an expired account is not refreshed here, so the
                // user must sign in again.
                if (Convert.ToDateTime(userdata.Properties["expiration_date"]) >= DateTime.Now)
                {
                    isLogin = true;
                }
                else
                {
                    AccountStore.Create(Forms.Context, App.appName).Delete(userdata, App.appName);
                }                
            }
            
            if (isLogin)
            {
                App.LoggedUser = userdata;                
                ((App)Xamarin.Forms.Application.Current).LoadPage(false);
                // Returning here skips building the authenticator.
                return;
            }

            var activity = Context as Activity;

            string clientID = App.googleClientId, clientSecret = "";

           
            // The final true makes Xamarin.Auth use the native browser UI, whose redirect comes
            // back through ActivityCustomUrlSchemeInterceptor.
            var auth = new OAuth2Authenticator(clientID,
                                  clientSecret,
                                  scopes,
                                  App.googleOAuth,
                                  App.googleRedirect,
                                  App.googleAccessTokenUrl,
                                  null,
                                  true);

            // Must be set before the UI starts, because the interceptor activity reads it to hand
            // over the redirect URI.
            AuthenticationState.Authenticator = auth;
            auth.AllowCancel = true;

            auth.Completed += async (sender, eventArgs) =>
            {
                if (eventArgs.IsAuthenticated)
                {
                    // expires_in comes from the token response in seconds; for example, "1800"
                    // gives an expiry 30 minutes from now.
                    var expiresin = Convert.ToDouble(eventArgs.Account.Properties["expires_in"]);
                    var expiration = DateTime.Now + TimeSpan.FromSeconds(expiresin);
                    eventArgs.Account.Properties.Add("expiration_date",expiration.ToString());

                    // Calls the user-info URL with the new account's token; the JSON body gives
                    // the name and email.
                    var request = new OAuth2Request("GET", App.googleRequestUrl, null, eventArgs.Account);
                    var response = await request.GetResponseAsync();
                    if (response != null)
                    {
                        userJson = response.GetResponseText();
                    }
                    StoringDataIntoCache(userJson,eventArgs.Account);
                    ((App)Xamarin.Forms.Application.Current).LoadPage(false);
                }
                else
                {
                    ((App)Xamarin.Forms.Application.Current).LoadPage(true);
                }
            };

            auth.Error += (sender, e) =>
            {
                ((App)Xamarin.Forms.Application.Current).LoadPage(true);
            };

            activity.StartActivity(auth.GetUI(activity));
        }

        /// <summary>
        /// Adds the user's name, falling back to email when name is absent, plus the email and the
        /// scope string to the account. It then sets App.LoggedUser, saves the account on the UI
        /// thread and announces the login. CloudService later reads the stored scopes into its
        /// token response.
        /// </summary>
        private void StoringDataIntoCache(string userData,Account accountdata)
        {
            if (!string.IsNullOrEmpty(userData))
            {
                JObject userInfo = JObject.Parse(userData);
                var email = userInfo["email"].Value<string>();
                var name = userInfo["name"] != null ? userInfo["name"].Value<string>() : email;
                accountdata.Properties.Add("User", name);
                accountdata.Properties.Add("Email", email);
            }

            accountdata.Properties.Add("scopes", scopes);
            
            App.LoggedUser = accountdata;

            var activity = Forms.Context as Activity;
            // If Forms.Context is not an Activity, the account is not saved, though App.LoggedUser
            // is already set.
            activity?.RunOnUiThread(() =>
            {
                AccountStore.Create(Forms.Context, App.appName).Save(accountdata, App.appName);                
            });
            // Sent after App.LoggedUser is set, so anything handling it sees the new account.
            MessagingCenter.Send("Authentication Successful", "Authenticated");
        }
    }
}
