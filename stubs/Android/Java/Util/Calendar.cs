// Stand-in for Java.Util.Calendar, TimeZone and Date (Mono.Android): a Gregorian calendar in a
// time zone of the phone, as CalendarManager and the time picker use it.
using System;

namespace Java.Util
{
	public enum CalendarField
	{
		Year = 1,
		Month = 2,
		DayOfMonth = 5,
		HourOfDay = 11,
		Minute = 12,
	}

	public class TimeZone
	{
		readonly TimeZoneInfo _zone;
		TimeZone(TimeZoneInfo zone) { _zone = zone; }

		/// <summary>The phone's time zone.</summary>
		public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);

		public string ID => _zone.Id;

		internal TimeZoneInfo Info => _zone;
	}

	public class Date
	{
		public Date(long time) { Time = time; }

		/// <summary>Milliseconds since 1970-01-01 UTC.</summary>
		public long Time { get; }
	}

	/// <summary>
	/// Fields are kept as set and the time is worked out when asked, so out-of-range values roll
	/// over as on Java (month 12 is January of the next year).
	/// </summary>
	public class Calendar
	{
		readonly TimeZone _zone;
		int _year, _month, _day, _hour, _minute, _second, _millis;

		Calendar(TimeZone zone)
		{
			_zone = zone;
			var now = TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, zone.Info);
			_year = now.Year;
			_month = now.Month - 1;
			_day = now.Day;
			_hour = now.Hour;
			_minute = now.Minute;
			_second = now.Second;
			_millis = now.Millisecond;
		}

		/// <summary>Now, in the phone's time zone.</summary>
		public static Calendar Instance => new Calendar(TimeZone.Default);

		public static Calendar GetInstance(TimeZone zone) => new Calendar(zone);

		public void Set(CalendarField field, int value)
		{
			switch (field)
			{
				case CalendarField.Year: _year = value; break;
				case CalendarField.Month: _month = value; break;
				case CalendarField.DayOfMonth: _day = value; break;
				case CalendarField.HourOfDay: _hour = value; break;
				case CalendarField.Minute: _minute = value; break;
			}
		}

		public long TimeInMillis
		{
			get
			{
				var local = new DateTime(_year, 1, 1, 0, 0, 0, DateTimeKind.Unspecified)
					.AddMonths(_month).AddDays(_day - 1).AddHours(_hour).AddMinutes(_minute)
					.AddSeconds(_second).AddMilliseconds(_millis);
				var offset = _zone.Info.GetUtcOffset(local);
				return new DateTimeOffset(local, offset).ToUnixTimeMilliseconds();
			}
		}

		public Date Time => new Date(TimeInMillis);
	}
}
