// Stand-in for Xamarin.Auth's OAuth2Request and Response: requests to the sign-in service made
// with an account's token, answered by the stand-in service (no network): GET is the user info,
// POST with grant_type=refresh_token renews the access token, or refuses a revoked refresh token.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using StandIn;

namespace Xamarin.Auth
{
	public class OAuth2Request
	{
		readonly string _method;
		readonly IDictionary<string, string> _parameters;

		public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
		{
			_method = method;
			_parameters = parameters ?? new Dictionary<string, string>();
		}

		public Task<Response> GetResponseAsync() => Phone.Ui.Outside(() =>
		{
			if (_method == "GET")
				return new Response(SignInService.UserInfo());
			if (_method == "POST" && _parameters.TryGetValue("grant_type", out var grant) && grant == "refresh_token")
			{
				_parameters.TryGetValue("refresh_token", out var token);
				var answer = SignInService.Refresh(token);
				Phone.Event(answer.Contains("access_token") ? "sign-in: token refreshed" : "sign-in: refresh refused");
				return new Response(answer);
			}
			return new Response("{\"error\":\"unsupported_grant_type\"}");
		});
	}

	public class Response
	{
		readonly string _text;
		internal Response(string text) { _text = text; }

		public string GetResponseText() => _text;
	}
}
