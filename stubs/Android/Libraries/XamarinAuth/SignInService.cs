// Stand-in for the sign-in service (Google's OAuth 2.0 endpoints): a plain stand-in, no network.
// It signs in the device's user, turns the code of a redirect into tokens, renews access tokens
// and tells who the user is.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Xamarin.Auth
{
	static class SignInService
	{
		/// <summary>The user signed in on the device.</summary>
		public const string UserName = "Device User";
		public const string UserEmail = "user@device.test";
		public const int ExpiresIn = 3600;

		static readonly Dictionary<string, string> _codes = new Dictionary<string, string>();

		static string NewToken(string kind) => kind + "-" + Guid.NewGuid().ToString("N");

		/// <summary>The user agreed: a one-time code for the scope asked for.</summary>
		public static string IssueCode(string scope)
		{
			var code = NewToken("code");
			lock (_codes) _codes[code] = scope;
			return code;
		}

		/// <summary>The tokens for a code; null for an unknown or used code.</summary>
		public static Dictionary<string, string> Exchange(string code)
		{
			string scope;
			lock (_codes)
			{
				if (code == null || !_codes.TryGetValue(code, out scope))
					return null;
				_codes.Remove(code);
			}
			return new Dictionary<string, string>
			{
				["access_token"] = NewToken("access"),
				["expires_in"] = ExpiresIn.ToString(),
				["refresh_token"] = NewToken("refresh"),
				["token_type"] = "Bearer",
				["scope"] = scope,
			};
		}

		/// <summary>A new access token; a refresh token not of the service's own form counts as revoked
		/// (the service keeps no tokens) and gets the error body.</summary>
		public static string Refresh(string refreshToken)
		{
			if (refreshToken == null || !refreshToken.StartsWith("refresh-"))
				return "{\"error\":\"invalid_grant\"}";
			return JsonConvert.SerializeObject(new Dictionary<string, object>
			{
				["access_token"] = NewToken("access"),
				["expires_in"] = ExpiresIn,
				["token_type"] = "Bearer",
			});
		}

		public static string UserInfo() => JsonConvert.SerializeObject(new Dictionary<string, string>
		{
			["email"] = UserEmail,
			["name"] = UserName,
		});
	}
}
