// Stand-in for Android.Content.ContentResolver, ContentValues and ContentUris (Mono.Android), with
// the phone's calendar provider behind them: calendars (one default calendar), events, their
// instances and reminders, kept in memory for each phone (storage folder). Inserts and deletes
// are reported as device events.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Database;
using StandIn;

namespace Android.Content
{
	public class ContentValues
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

		public void Put(string key, int value) => Values[key] = value;
		public void Put(string key, long value) => Values[key] = value;
		public void Put(string key, string value) => Values[key] = value;
	}

	public static class ContentUris
	{
		public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) => contentUri.BuildUpon().AppendPath(id.ToString()).Build();

		public static Android.Net.Uri.Builder AppendId(Android.Net.Uri.Builder builder, long id) => builder.AppendPath(id.ToString());
	}

	public class ContentResolver
	{
		const string Calendar = "content://com.android.calendar/";

		static readonly Dictionary<string, CalendarStore> _phones = new Dictionary<string, CalendarStore>();

		/// <summary>The calendar provider of the phone now running.</summary>
		static CalendarStore Store
		{
			get
			{
				lock (_phones)
				{
					if (!_phones.TryGetValue(Phone.DataDir, out var store))
						_phones[Phone.DataDir] = store = new CalendarStore();
					return store;
				}
			}
		}

		static string[] Segments(Android.Net.Uri uri)
		{
			var text = uri.ToString();
			if (!text.StartsWith(Calendar, StringComparison.Ordinal))
				throw new ArgumentException("Unknown URI " + text);
			return text.Substring(Calendar.Length).Split('/');
		}

		public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
		{
			var path = Segments(url);
			lock (Store) return Android.Net.Uri.Parse(url + "/" + Store.Insert(path[0], new Dictionary<string, object>(values.Values)));
		}

		public int Delete(Android.Net.Uri url, string where, string[] selectionArgs)
		{
			var path = Segments(url);
			// This stub deletes only one row at a time, by its Uri and with no where clause;
			// Android also deletes by a selection over a table Uri.
			if (path.Length != 2 || where != null)
				throw new ArgumentException("Deletes one row by its Uri: " + url);
			lock (Store) return Store.Delete(path[0], long.Parse(path[1]));
		}

		public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			var path = Segments(uri);
			List<Dictionary<string, object>> rows;
			lock (Store)
			{
				if (path[0] == "instances" && path.Length == 4 && path[1] == "when")
					rows = Store.Instances(long.Parse(path[2]), long.Parse(path[3]));
				else if (path.Length == 1 && Store.Tables.ContainsKey(path[0]))
					rows = Store.Tables[path[0]].Values.ToList();
				else
					throw new ArgumentException("Unknown URI " + uri);
			}
			rows = rows.Where(row => Matches(row, selection, selectionArgs)).ToList();
			var columns = projection ?? rows.SelectMany(r => r.Keys).Distinct().ToArray();
			// The sortOrder argument is ignored in this stub: rows come in id order, or in event
			// order for instances, where Android sorts by it.
			return new MemoryCursor(columns, rows.Select(r => columns.Select(c => r.TryGetValue(c, out var v) ? v : null).ToArray()).ToList());
		}

		/// <summary>Selections of the form "a = ? AND b = ?".</summary>
		static bool Matches(Dictionary<string, object> row, string selection, string[] args)
		{
			if (string.IsNullOrEmpty(selection))
				return true;
			// Only clauses of the form column = ? joined by AND are understood here, each compared
			// as text with its argument in order; Android's provider accepts any SQL WHERE clause.
			var clauses = System.Text.RegularExpressions.Regex.Split(selection, @"\s+AND\s+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			for (var i = 0; i < clauses.Length; i++)
			{
				var parts = clauses[i].Split('=');
				if (parts.Length != 2 || parts[1].Trim() != "?")
					throw new ArgumentException("Unsupported selection " + selection);
				if (!row.TryGetValue(parts[0].Trim(), out var value) || Convert.ToString(value) != args[i])
					return false;
			}
			return true;
		}

		class CalendarStore
		{
			public readonly Dictionary<string, SortedDictionary<long, Dictionary<string, object>>> Tables = new Dictionary<string, SortedDictionary<long, Dictionary<string, object>>>
			{
				["calendars"] = new SortedDictionary<long, Dictionary<string, object>>
				{
					[1] = new Dictionary<string, object> { ["_id"] = 1L, ["calendar_displayName"] = "Calendar", ["account_name"] = "user@device.test" },
				},
				["events"] = new SortedDictionary<long, Dictionary<string, object>>(),
				["reminders"] = new SortedDictionary<long, Dictionary<string, object>>(),
			};

			long _nextId = 1;

			public long Insert(string table, Dictionary<string, object> row)
			{
				if (table != "events" && table != "reminders")
					throw new ArgumentException("Cannot insert into " + table);
				if (table == "events" && new[] { "calendar_id", "dtstart", "eventTimezone" }.Any(k => !row.ContainsKey(k)))
					throw new ArgumentException("An event needs calendar_id, dtstart and eventTimezone");
				var id = _nextId++;
				row["_id"] = id;
				Tables[table][id] = row;
				if (table == "events")
					Phone.Event("calendar event added: " + Get(row, "title") + " at " + Local(row["dtstart"]));
				else
					Phone.Event("calendar reminder added: " + Get(row, "minutes") + " min before event " + Get(row, "event_id"));
				return id;
			}

			public int Delete(string table, long id)
			{
				if (!Tables.TryGetValue(table, out var rows) || !rows.TryGetValue(id, out var row))
					return 0;
				rows.Remove(id);
				if (table == "events")
				{
					foreach (var reminder in Tables["reminders"].Where(r => Convert.ToString(Get(r.Value, "event_id")) == id.ToString()).ToList())
						Tables["reminders"].Remove(reminder.Key);
					Phone.Event("calendar event deleted: " + Get(row, "title"));
				}
				return 1;
			}

			/// <summary>One instance for each event that overlaps begin..end.</summary>
			public List<Dictionary<string, object>> Instances(long begin, long end)
			{
				// Recurring events are not expanded in this stub: each event gives one instance at
				// its dtstart, while Android's provider gives one instance per occurrence.
				return Tables["events"].Values
					.Select(e => new Dictionary<string, object>
					{
						["event_id"] = e["_id"],
						["begin"] = Convert.ToInt64(e["dtstart"]),
						["end"] = Convert.ToInt64(Get(e, "dtend") ?? e["dtstart"]),
						["title"] = Get(e, "title"),
					})
					.Where(i => (long)i["begin"] <= end && (long)i["end"] >= begin)
					.ToList();
			}

			static object Get(Dictionary<string, object> row, string key) => row.TryGetValue(key, out var value) ? value : null;

			static string Local(object millis) => DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(millis)).ToLocalTime().ToString("yyyy-MM-dd HH:mm");
		}
	}

	public partial class Context
	{
		public ContentResolver ContentResolver { get; } = new ContentResolver();
	}
}

namespace Android.App
{
	public partial class Activity
	{
		public Android.Database.ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
			=> ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);
	}
}
