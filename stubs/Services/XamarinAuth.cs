// Stand-in for Xamarin.Auth (shared part): the signed-in Account and the WebAuthenticator base
// that the sign-in flow hands the redirect to. The Android parts (AccountStore, OAuth2Authenticator,
// OAuth2Request) live in the Mono.Android stand-in.
using System;
using System.Collections.Generic;

namespace Xamarin.Auth
{
	/// <summary>A signed-in user: a name and the values the sign-in returned (tokens, expiry, ids).</summary>
	public class Account
	{
		public Account() : this(string.Empty) { }

		public Account(string username) : this(username, null) { }

		public Account(string username, IDictionary<string, string> properties)
		{
			Username = username;
			Properties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
		}

		public string Username { get; set; }

		public Dictionary<string, string> Properties { get; }
	}

	/// <summary>Base of a browser sign-in: it is told of each page the browser loads and reports the outcome.</summary>
	public abstract class WebAuthenticator
	{
		public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

		public event EventHandler<AuthenticatorErrorEventArgs> Error;

		/// <summary>Whether the user may cancel the sign-in.</summary>
		public bool AllowCancel { get; set; }

		/// <summary>Called with each URL the browser loads, the redirect included.</summary>
		public virtual void OnPageLoading(Uri url) { }

		protected void OnSucceeded(Account account) => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));

		protected void OnCancelled() => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(null));

		protected void OnError(string message) => Error?.Invoke(this, new AuthenticatorErrorEventArgs(message));
	}

	/// <summary>Outcome of a sign-in: the account, or none when the user cancelled.</summary>
	public class AuthenticatorCompletedEventArgs : EventArgs
	{
		public AuthenticatorCompletedEventArgs(Account account) { Account = account; }

		public bool IsAuthenticated => Account != null;

		public Account Account { get; }
	}

	/// <summary>A sign-in that failed, with why.</summary>
	public class AuthenticatorErrorEventArgs : EventArgs
	{
		public AuthenticatorErrorEventArgs(string message) { Message = message; }

		public string Message { get; }
	}
}
