/*
 * Schedules, cancels and shows the app's Android notifications through AlarmManager and
 * NotificationManager, always with the application context. Scheduled reminders pass through
 * AlarmIntent, which packs the reminder into a broadcast for NotificationReceiver. The sound-track
 * notification is instead posted at once and removed by its Id.
 */
using System;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using ZenvaNo.SaveTheDate.Droid;

[assembly: Dependency(typeof(LocalNotifications))]
namespace ZenvaNo.SaveTheDate.Droid
{
    /// <summary>
    /// A reminder is an alarm whose broadcast NotificationReceiver turns into a notification at the
    /// reminder's time. The alarm's request code and the notification's id are the reminder's Id,
    /// so DeleteNotification finds both.
    /// </summary>
    public class LocalNotifications : ILocalNotifications
    {
        public void CreateNotification(LocalNotification notification)
        {
            var context = Android.App.Application.Context;
            var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
            // A DateTime of local or unspecified kind is read with the phone's offset, so a
            // NotifyDate at 8:00 becomes the epoch milliseconds of 8:00 on the phone's clock.
            var triggerAtMillis = new DateTimeOffset(notification.NotifyDate).ToUnixTimeMilliseconds();

            // RtcWakeup counts in wall-clock time and wakes the device to deliver the broadcast.
            // Setting an alarm for an equal PendingIntent replaces the earlier one, so
            // rescheduling an Id keeps one alarm.
            alarmManager.Set(AlarmType.RtcWakeup, triggerAtMillis, AlarmIntent(context, notification));
        }

        public void DeleteNotification(LocalNotification notification)
        {
            var context = Android.App.Application.Context;
            var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);

            // Intents are matched without comparing extras, so a LocalNotification holding only
            // the Id is enough to cancel the alarm. The next call clears the reminder if it is
            // already posted.
            alarmManager.Cancel(AlarmIntent(context, notification));
            ((NotificationManager)context.GetSystemService(Context.NotificationService)).Cancel(notification.Id);
        }

        public void CreateTestNotification(string msg)
        {
            // Posts at once with id 0 and Extra 0, so each test message replaces the previous one.
            NotificationReceiver.Post(Android.App.Application.Context, 0, App.appName, msg, 0);
        }

        /// <summary>
        /// Ongoing, so it stays while the track plays; it opens nothing when tapped.
        /// </summary>
        public void CreateLullabyNotification(LocalNotification notification)
        {
            var context = Android.App.Application.Context;
            var builder = new Notification.Builder(context)
                .SetContentTitle(notification.Title)
                .SetContentText(notification.Body)
                .SetSmallIcon(Android.Resource.Drawable.IcPopupReminder)
                .SetOngoing(true);

            ((NotificationManager)context.GetSystemService(Context.NotificationService)).Notify(notification.Id, builder.Build());
        }

        public void DeleteLullabyNotification(LocalNotification notification)
        {
            var context = Android.App.Application.Context;
            ((NotificationManager)context.GetSystemService(Context.NotificationService)).Cancel(notification.Id);
        }

        PendingIntent AlarmIntent(Context context, LocalNotification notification)
        {
            var intent = new Intent(context, typeof(NotificationReceiver));
            // These extra keys must stay the ones NotificationReceiver.OnReceive reads back.
            intent.PutExtra("Title", notification.Title);
            intent.PutExtra("Body", notification.Body);
            intent.PutExtra("Id", notification.Id);
            intent.PutExtra("Extra", notification.Extra);

            // UpdateCurrent keeps an existing pending intent for this request code but swaps in
            // these extras, so an edited title or body reaches the receiver.
            return PendingIntent.GetBroadcast(context, notification.Id, intent, PendingIntentFlags.UpdateCurrent);
        }
    }
}
