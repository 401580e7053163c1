// Stand-in for Android.Provider.CalendarContract (Mono.Android): the calendar provider's content
// Uris and column names.
namespace Android.Provider
{
	/// <summary>
	/// Only the columns the app reads are defined in this stub; Android's contract has many more.
	/// </summary>
	public static class CalendarContract
	{
		public static class Calendars
		{
			public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.calendar/calendars");

			public static class InterfaceConsts
			{
				public const string Id = "_id";
				public const string CalendarDisplayName = "calendar_displayName";
				public const string AccountName = "account_name";
			}
		}

		public static class Events
		{
			public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.calendar/events");
		}

		/// <summary>Occurrences of events; queried as ContentUri/begin/end (milliseconds).</summary>
		public static class Instances
		{
			public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.calendar/instances/when");

			public static class InterfaceConsts
			{
				public const string EventId = "event_id";
				public const string Begin = "begin";
				public const string Title = "title";
			}
		}

		public static class Reminders
		{
			public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.calendar/reminders");
		}
	}
}
