/*
 * Shows a date picker dialog that opens on today's date and reports the chosen date through
 * DateDialogDismissed as a DialogEventArgs. Android months are zero-based, so the month is shifted
 * down by one when the dialog opens and up by one when the result is read back.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;
using Java.Lang;
using Android.Content;
using ZenvaNo.SaveTheDate.Droid;
using ZenvaNo.SaveTheDate;

namespace ZenvaNo.SaveTheDate.Droid
{
    public class MyDatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        public event DismissEventHandler DateDialogDismissed;

        public static readonly string TAG = ("X: " + typeof(MyDatePickerFragment).Name.ToUpper());
        public MyDatePickerFragment()
        {
        }

        public override Dialog OnCreateDialog(Bundle savedInstances)
        {
            // Get the current date which will be displayed in the DatePickerDialog.
            var now = System.DateTime.Now;

            return new DatePickerDialog(Activity, this, now.Year, now.Month - 1, now.Day);
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {

            // The time part is midnight: picking 4 March gives 4 March 00:00.
            System.DateTime pickedDate = new System.DateTime(year, monthOfYear + 1, dayOfMonth);

            // The event is raised with no null check, so a handler must already be subscribed, as
            // MyDateTimePicker does.
            DateDialogDismissed(this, new DialogEventArgs { Result = pickedDate });

        }
    }
}
