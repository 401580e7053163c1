// Stand-in for Android.App.NotificationManager and Notification.Builder (Mono.Android): the phone's
// notification shade. A posted notification is kept in StandIn.Phone.Notifications and printed;
// the device taps one (open k), which sends its content intent.
using Android.Content;
using StandIn;

namespace Android.App
{
	public class Notification : Java.Lang.Object
	{
		internal string Title, Text;
		internal PendingIntent ContentIntent;
		internal bool AutoCancel, Ongoing;

		public class Builder
		{
			readonly Notification _notification = new Notification();

			public Builder(Context context) { }

			public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
			public Builder SetContentText(string text) { _notification.Text = text; return this; }
			/// <summary>
			/// The icon is ignored in this stub; on Android, a notification with no valid small
			/// icon cannot be posted.
			/// </summary>
			public Builder SetSmallIcon(int icon) => this;
			public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
			public Builder SetAutoCancel(bool autoCancel) { _notification.AutoCancel = autoCancel; return this; }
			public Builder SetOngoing(bool ongoing) { _notification.Ongoing = ongoing; return this; }
			public Notification Build() => _notification;
		}
	}

	public class NotificationManager : Java.Lang.Object
	{
		internal NotificationManager() { }

		/// <summary>Posts the notification, in place of one with the same id.</summary>
		public void Notify(int id, Notification notification)
		{
			var entry = new Entry { Id = id, Text = notification.Title + " — " + notification.Text + (notification.Ongoing ? " (ongoing)" : "") };
			entry.Act = () =>
			{
				if (notification.AutoCancel)
					lock (Phone.Notifications) Phone.Notifications.Remove(entry);
				notification.ContentIntent?.Send();
			};
			int number;
			lock (Phone.Notifications)
			{
				Phone.Notifications.RemoveAll(n => n.Id == id);
				Phone.Notifications.Add(entry);
				number = Phone.Notifications.Count;
			}
			Phone.Event("notification " + number + ": " + entry.Text);
		}

		public void Cancel(int id)
		{
			Entry removed;
			lock (Phone.Notifications)
			{
				removed = Phone.Notifications.Find(n => n.Id == id);
				Phone.Notifications.Remove(removed);
			}
			if (removed != null)
				Phone.Event("notification removed: " + removed.Text);
		}
	}
}

namespace Android
{
	public static partial class Resource
	{
		public static class Drawable
		{
			public const int IcPopupReminder = 1;
		}
	}
}
