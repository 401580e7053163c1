/*
 * Keeps the signed-in Google account in the platform account store under the service name
 * App.appName, restores it at start-up and renews its access token once the stored expiry has
 * passed. Update is the one write path: it saves the account and sets App.LoggedUser, and
 * RefreshToken goes through it after a successful renewal. Retrieve reads the first stored account
 * and either adopts it as it is or hands it to RefreshToken. The class is registered as a
 * Xamarin.Forms dependency, so shared code reaches it through DependencyService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Newtonsoft.Json.Linq;
using ZenvaNo.SaveTheDate.Service;
using Xamarin.Auth;

[assembly: Xamarin.Forms.Dependency(typeof(ZenvaNo.SaveTheDate.Droid.AccountService))]
namespace ZenvaNo.SaveTheDate.Droid
{ 
    public class AccountService : IAccountService
    {
        /// <summary>
        /// The three Drive scopes plus the user's email scope; LoginPageRenderer.scopes asks for
        /// the same four, as one space-separated string.
        /// </summary>
        public IEnumerable<string> Scopes;
        public AccountService()
        {
            var list = new List<string>();
            list.Add(Google.Apis.Drive.v2.DriveService.Scope.DriveAppdata);
            list.Add(Google.Apis.Drive.v2.DriveService.Scope.DriveFile);
            list.Add(Google.Apis.Drive.v2.DriveService.Scope.Drive);
            list.Add("https://www.googleapis.com/auth/userinfo.email");

            Scopes = list;            
        }

        public IEnumerable<string> GetScopes()
        {
            return Scopes;
        }

        public void Update(Account account)
        {
            // Retrieve and Clear look the account up under this same service name, so all three
            // must keep using App.appName.
            AccountStore.Create(Android.App.Application.Context,App.appName).Save(account, App.appName);
            App.LoggedUser = account;
        }

        public async Task Retrieve()
        {           
            // Only the first account stored for the service is used.
            var useracc = AccountStore.Create(Android.App.Application.Context,App.appName).FindAccountsForService(App.appName).FirstOrDefault();            
            if(useracc != null)
            {
                // expiration_date is written with DateTime.ToString() by RefreshToken and by the
                // login renderer, then parsed back here with Convert.ToDateTime.
                var date = Convert.ToDateTime(useracc.Properties["expiration_date"]);
                if (date >= DateTime.Now)
                {
                    App.LoggedUser = useracc;
                }
                else
                {
                    // App.LoggedUser is left unchanged here and is set only if the refresh gets a
                    // new token.
                    await RefreshToken(useracc);
                }
            }
                       
        }

        /// <summary>
        /// Removes the stored account only; App.LoggedUser keeps whatever it holds.
        /// </summary>
        public void Clear()
        {
            var useracc = AccountStore.Create(Android.App.Application.Context, App.appName).FindAccountsForService(App.appName).FirstOrDefault();
            if(useracc != null)
            {
                AccountStore.Create(Android.App.Application.Context, App.appName).Delete(useracc, App.appName);
            }            
        }

        /// <summary>
        /// Sends an OAuth2 refresh_token grant to the token endpoint. On success it writes the new
        /// expiry and access token into the account's properties and persists them.
        /// </summary>
        private async Task RefreshToken(Account account)
        {
            var refreshRequest = new Dictionary<string, string>();
            refreshRequest.Add("refresh_token", account.Properties["refresh_token"]);
            refreshRequest.Add("client_id", App.googleClientId);
            refreshRequest.Add("client_secret", "");
            refreshRequest.Add("grant_type", "refresh_token");

            var request = new OAuth2Request("POST", App.googleAccessTokenUrl, refreshRequest, account);

            var response = await request.GetResponseAsync();
            
            if (response != null)
            {
                var tokenData = response.GetResponseText();
                if (!string.IsNullOrEmpty(tokenData))
                {
                    JObject tokenResponse = JObject.Parse(tokenData);
                    // An error body (e.g. a revoked refresh token) has no new token: the user stays signed out.
                    if (tokenResponse["access_token"] == null)
                        return;
                    // expires_in is a number of seconds; for example, 3600 gives an expiry one
                    // hour from now.
                    var expiresin = tokenResponse["expires_in"].Value<double>();
                    var expiration = DateTime.Now + TimeSpan.FromSeconds(expiresin);

                    // Stored as a string so that the next Retrieve can compare it with the current
                    // time.
                    account.Properties["expiration_date"] = expiration.ToString();
                    account.Properties["access_token"] = tokenResponse["access_token"].Value<string>();

                    App.LoggedUser = account;
                    // Update saves the changed properties to the store and sets App.LoggedUser
                    // again.
                    Update(App.LoggedUser);                    
                }                
            }
        }
    }
}
