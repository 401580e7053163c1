/*
 * Shows a time picker at the current local time and reports the chosen hour and minute, combined
 * with today's date, through TimeDialogDismissed.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;
using Java.Lang;
using Android.Content;
using ZenvaNo.SaveTheDate.Droid;

namespace ZenvaNo.SaveTheDate.Droid
{
    public class MyTimePickerFragment : DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        public event DismissEventHandler TimeDialogDismissed;
        public static readonly string TAG = ("X: " + typeof(MyTimePickerFragment).Name.ToUpper());

        public MyTimePickerFragment()
        {
        }

        public override Dialog OnCreateDialog(Bundle savedInstances)
        {
            var currentDateTime = Java.Util.Calendar.Instance.Time;
            // Turns the Java calendar's epoch milliseconds into a local .NET DateTime so the hour
            // and minute can be read.
            var dt = System.DateTimeOffset.FromUnixTimeMilliseconds(currentDateTime.Time).LocalDateTime;

            // false selects the 12-hour AM/PM layout.
            return new TimePickerDialog(Activity, this, dt.Hour, dt.Minute, false);
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {

            // The date comes from today and the seconds are zero: picking 14:30 gives today at
            // 14:30:00.
            System.DateTime time = new System.DateTime(
                                System.DateTime.Now.Year, 
                                System.DateTime.Now.Month,
                                System.DateTime.Now.Day,
                                hourOfDay, 
                                minute, 
                                0);

            TimeDialogDismissed(this, new DialogEventArgs { Result = time });
        }
    }
}
