/*
 * Opens the date or time picker fragment on the current Forms activity and attaches the caller's
 * handler to the fragment's event. That event is raised with the chosen value when the user
 * confirms.
 */
using Xamarin.Forms;
using ZenvaNo.SaveTheDate.Droid;
using Android.Widget;
using Java.Util;
using Calendar = Java.Util.Calendar;
using Android.Content;
using Android.Util;
using Android.App;

[assembly: Dependency(typeof(MyDateTimePicker))]
namespace ZenvaNo.SaveTheDate.Droid
{
    public class MyDateTimePicker : IDateTimePicker
    {
        public void StartDateDialog(DismissEventHandler dismissedEvent)
        {
            MyDatePickerFragment fragment = new MyDatePickerFragment();

            // Forms.Context must be an Activity here, or the cast throws.
            Android.App.FragmentManager manager = ((Activity)Xamarin.Forms.Forms.Context).FragmentManager;
            fragment.Show(manager, MyDatePickerFragment.TAG);

            // Subscribing after Show still works, because Show only schedules the dialog and the
            // event fires later, on user input.
            fragment.DateDialogDismissed += dismissedEvent;
        }

        public void StartTimeDialog(DismissEventHandler dismissedEvent)
        {
            MyTimePickerFragment fragment = new MyTimePickerFragment();

            Android.App.FragmentManager manager = ((Activity)Xamarin.Forms.Forms.Context).FragmentManager;
            fragment.Show(manager, MyTimePickerFragment.TAG);

            fragment.TimeDialogDismissed += dismissedEvent;
        }
    }
}
