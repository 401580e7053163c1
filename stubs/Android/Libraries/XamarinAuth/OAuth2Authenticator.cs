// Stand-in for Xamarin.Auth's OAuth2Authenticator (Android): the sign-in in the phone's browser.
// GetUI opens the browser (a "browser" request the device answers); "ok" signs the device's user
// in and the browser goes to the redirect URL with a code, which starts the app's activity for
// that scheme; OnPageLoading with that URL turns the code into tokens and completes the sign-in.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using StandIn;

namespace Xamarin.Auth
{
	public delegate Task<string> GetUsernameAsyncFunc(IDictionary<string, string> accountProperties);

	public class OAuth2Authenticator : WebAuthenticator
	{
		readonly string _clientId, _scope;
		readonly Uri _authorizeUrl, _redirectUrl;

		public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl, GetUsernameAsyncFunc getUsernameAsync, bool isUsingNativeUI)
		{
			_clientId = clientId;
			_scope = scope;
			_authorizeUrl = authorizeUrl;
			_redirectUrl = redirectUrl;
		}

		/// <summary>The intent that opens the sign-in page in the phone's browser.</summary>
		public Intent GetUI(Context context)
		{
			var url = _authorizeUrl + "?client_id=" + Uri.EscapeDataString(_clientId)
				+ "&redirect_uri=" + Uri.EscapeDataString(_redirectUrl.ToString())
				+ "&response_type=code&scope=" + Uri.EscapeDataString(_scope);
			Phone.Ask(new Request
			{
				Kind = "browser",
				Text = "Sign in to " + _authorizeUrl.Host + " as " + SignInService.UserName + " <" + SignInService.UserEmail + ">",
				OnAnswer = answer =>
				{
					if (answer != "ok")
					{
						OnCancelled();
						return;
					}
					var redirect = _redirectUrl + "?code=" + Uri.EscapeDataString(SignInService.IssueCode(_scope));
					context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(redirect)));
				},
			});
			return new Intent("standin.browser", Android.Net.Uri.Parse(url));
		}

		/// <summary>The redirect with a code completes the sign-in; with an error (or an unknown code) it fails.</summary>
		public override void OnPageLoading(Uri url)
		{
			if (!url.AbsoluteUri.StartsWith(_redirectUrl.AbsoluteUri, StringComparison.Ordinal))
				return;
			var query = Query(url);
			var tokens = SignInService.Exchange(query.TryGetValue("code", out var code) ? code : null);
			if (tokens == null)
			{
				OnError(query.TryGetValue("error", out var error) ? error : "The code was not accepted");
				return;
			}
			OnSucceeded(new Account(string.Empty, tokens));
		}

		static Dictionary<string, string> Query(Uri url)
		{
			var values = new Dictionary<string, string>();
			foreach (var pair in url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var parts = pair.Split(new[] { '=' }, 2);
				values[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
			}
			return values;
		}
	}
}
