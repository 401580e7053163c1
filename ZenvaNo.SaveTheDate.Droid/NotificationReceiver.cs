using Android.App;
using Android.Content;

namespace ZenvaNo.SaveTheDate.Droid
{
    /// <summary>
    /// Gets a reminder's alarm and posts its notification. Tapping the notification starts
    /// SplashActivity with the reminder's "Extra" (the profile's id), which opens that profile.
    /// </summary>
    [BroadcastReceiver]
    public class NotificationReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Post(context, intent.GetIntExtra("Id", 0), intent.GetStringExtra("Title"), intent.GetStringExtra("Body"), intent.GetIntExtra("Extra", 0));
        }

        internal static void Post(Context context, int id, string title, string body, int extra)
        {
            var splash = new Intent(context, typeof(SplashActivity));
            splash.PutExtra("Extra", extra);

            var builder = new Notification.Builder(context)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetSmallIcon(Android.Resource.Drawable.IcPopupReminder)
                .SetContentIntent(PendingIntent.GetActivity(context, id, splash, PendingIntentFlags.UpdateCurrent))
                .SetAutoCancel(true);

            ((NotificationManager)context.GetSystemService(Context.NotificationService)).Notify(id, builder.Build());
        }
    }
}
