/*
 * Receives the OAuth redirect through its intent filter for the custom scheme and /oauth2redirect
 * path. It passes the URI to the authenticator held in AuthenticationState so that Xamarin.Auth
 * can finish the sign-in, then brings MainActivity back to the front.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Auth;

namespace ZenvaNo.SaveTheDate.Droid
{
	[Activity(Label = "ActivityCustomUrlSchemeInterceptor", NoHistory = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	[IntentFilter(
		new[] { Intent.ActionView },
		Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
		DataSchemes = new[] { "com.googleusercontent.apps.google-client-id" },
		DataPath = "/oauth2redirect")]
    public class ActivityCustomUrlSchemeInterceptor : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Uri uri = new Uri(Intent.Data.ToString());

            // Load redirectUrl page
            AuthenticationState.Authenticator.OnPageLoading(uri);
            Intent activityIntent = new Intent(this, typeof(MainActivity));

            // ClearTop with SingleTop reuses the running MainActivity instead of stacking a new
            // one.
            activityIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            StartActivity(activityIntent);
            // With NoHistory set, finishing here leaves nothing of this activity on the back
            // stack.
            this.Finish();
        }
    }
}
