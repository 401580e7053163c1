// Stand-in for Android.App.DialogFragment, FragmentManager, Dialog, DatePickerDialog and
// TimePickerDialog (Mono.Android), with Android.Widget.DatePicker/TimePicker: a shown picker
// dialog waits for the device's "pick YYYY-MM-DD" / "pick HH:MM" and hands the choice to its
// listener; any other answer dismisses it.
using System;
using System.Globalization;
using Android.Content;
using Android.OS;
using Android.Widget;
using StandIn;

namespace Android.App
{
	public class FragmentManager
	{
		internal FragmentManager(Activity activity) { Activity = activity; }
		internal Activity Activity { get; }
	}

	public partial class Activity
	{
		public FragmentManager FragmentManager => new FragmentManager(this);
	}

	public class DialogFragment
	{
		public Activity Activity { get; private set; }

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog();

		public void Show(FragmentManager manager, string tag)
		{
			Activity = manager.Activity;
			// This stub ignores the tag and shows the dialog at once, whereas Android commits a
			// fragment transaction that shows it later.
			OnCreateDialog(null).Show();
		}
	}

	public class Dialog
	{
		/// <summary>
		/// Does nothing in this stub, while on Android it puts the dialog's window on screen.
		/// </summary>
		public virtual void Show() { }
	}

	public class DatePickerDialog : Dialog
	{
		readonly IOnDateSetListener _listener;
		readonly int _year, _month, _day;

		public interface IOnDateSetListener
		{
			void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
		}

		/// <summary>month runs from 0 (January).</summary>
		public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth)
		{
			_listener = listener;
			_year = year;
			_month = month;
			_day = dayOfMonth;
		}

		public override void Show()
		{
			Phone.Ask(new Request
			{
				Kind = "date",
				Text = string.Format("Pick a date ({0:0000}-{1:00}-{2:00})", _year, _month + 1, _day),
				OnAnswer = answer =>
				{
					if (DateTime.TryParseExact(answer, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
						_listener.OnDateSet(new DatePicker(), date.Year, date.Month - 1, date.Day);
				},
			});
		}
	}

	public class TimePickerDialog : Dialog
	{
		readonly IOnTimeSetListener _listener;
		readonly int _hour, _minute;

		public interface IOnTimeSetListener
		{
			void OnTimeSet(TimePicker view, int hourOfDay, int minute);
		}

		/// <summary>
		/// This stub ignores is24HourView, unlike Android, where it sets the clock format.
		/// </summary>
		public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView)
		{
			_listener = listener;
			_hour = hourOfDay;
			_minute = minute;
		}

		public override void Show()
		{
			Phone.Ask(new Request
			{
				Kind = "time",
				Text = string.Format("Pick a time ({0:00}:{1:00})", _hour, _minute),
				OnAnswer = answer =>
				{
					if (DateTime.TryParseExact(answer, "H:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
						_listener.OnTimeSet(new TimePicker(), time.Hour, time.Minute);
				},
			});
		}
	}
}

namespace Android.Widget
{
	public partial class DatePicker { }

	public partial class TimePicker { }
}
