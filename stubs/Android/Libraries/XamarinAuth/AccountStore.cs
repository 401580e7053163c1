// Stand-in for Xamarin.Auth's AccountStore (Android): the accounts saved for each service, kept in
// accounts.json in the phone's storage (StandIn.Phone.DataDir). Each password's accounts are kept
// apart, as in a password-protected store: what is saved under one is not found under another.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Newtonsoft.Json;
using StandIn;

namespace Xamarin.Auth
{
	public class AccountStore
	{
		static readonly object _file = new object();

		readonly string _password;

		AccountStore(string password) { _password = password; }

		/// <summary>The store under the library's own default password.</summary>
		public static AccountStore Create(Context context) => new AccountStore("default password");

		public static AccountStore Create(Context context, string password) => new AccountStore(password);

		static string Path => System.IO.Path.Combine(Phone.DataDir, "accounts.json");

		class Saved
		{
			public string Password { get; set; }
			public string Service { get; set; }
			public string Username { get; set; }
			public Dictionary<string, string> Properties { get; set; }
		}

		static List<Saved> Load() => File.Exists(Path) ? JsonConvert.DeserializeObject<List<Saved>>(File.ReadAllText(Path)) : new List<Saved>();

		static void Store(List<Saved> saved) => File.WriteAllText(Path, JsonConvert.SerializeObject(saved, Formatting.Indented));

		public IEnumerable<Account> FindAccountsForService(string serviceId)
		{
			lock (_file)
				return Load().Where(s => s.Password == _password && s.Service == serviceId).Select(s => new Account(s.Username, s.Properties)).ToList();
		}

		/// <summary>Replaces the service's account of the same user name.</summary>
		public void Save(Account account, string serviceId)
		{
			lock (_file)
			{
				var saved = Load();
				saved.RemoveAll(s => s.Password == _password && s.Service == serviceId && s.Username == account.Username);
				saved.Add(new Saved { Password = _password, Service = serviceId, Username = account.Username, Properties = new Dictionary<string, string>(account.Properties) });
				Store(saved);
			}
		}

		public void Delete(Account account, string serviceId)
		{
			lock (_file)
			{
				var saved = Load();
				saved.RemoveAll(s => s.Password == _password && s.Service == serviceId && s.Username == account.Username);
				Store(saved);
			}
		}
	}
}
