/*
 * Holds the activity that CalendarManager uses for intents and content queries.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Xamarin.Auth;

namespace ZenvaNo.SaveTheDate.Droid
{
    public static class AndroidUtils
    {
        public static Activity Context { get; set; }
    }
}
