using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using PCLStorage;

namespace ZenvaNo.SaveTheDate.Helpers
{
	/// <summary>
	/// The app's settings. They are kept in a small JSON file in the app's storage folder, read on
	/// each access and written on each change, so they survive a restart.
	/// </summary>
	public static class Settings
	{
		static readonly object Locker = new object();

		static string FilePath => Path.Combine(FileSystem.Current.LocalStorage.Path, "settings.json");

		public static bool DisclaimerAccepted
		{
			get { return Get(nameof(DisclaimerAccepted)) == bool.TrueString; }
			set { Set(nameof(DisclaimerAccepted), value.ToString()); }
		}

		public static bool NotUpToDateLatestVersion
		{
			get { return Get(nameof(NotUpToDateLatestVersion)) == bool.TrueString; }
			set { Set(nameof(NotUpToDateLatestVersion), value.ToString()); }
		}

		public static bool UpgradeSuccessful
		{
			get { return Get(nameof(UpgradeSuccessful)) == bool.TrueString; }
			set { Set(nameof(UpgradeSuccessful), value.ToString()); }
		}

		/// <summary>Remembers the calendar event id of the event with this title.</summary>
		public static void AddEventId(string title, string id)
		{
			Set("event:" + title, id);
		}

		/// <summary>The calendar event id stored for this title, or null.</summary>
		public static string GetEventId(string title)
		{
			return Get("event:" + title);
		}

		static Dictionary<string, string> Read()
		{
			return File.Exists(FilePath)
				? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
				: new Dictionary<string, string>();
		}

		static string Get(string key)
		{
			lock (Locker)
			{
				string value;
				return Read().TryGetValue(key, out value) ? value : null;
			}
		}

		static void Set(string key, string value)
		{
			lock (Locker)
			{
				var values = Read();
				values[key] = value;
				File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
			}
		}
	}
}
