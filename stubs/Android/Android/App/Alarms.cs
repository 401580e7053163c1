// Stand-in for Android.App.AlarmManager, PendingIntent and Android.Content.BroadcastReceiver
// (Mono.Android): the phone's alarms. An alarm is kept in StandIn.Phone.Alarms, where the device
// lists it (alarms) and makes it go off (fire k): then its broadcast reaches the receiver it names.
using System;
using Android.Content;
using StandIn;

namespace Android.App
{
	public enum AlarmType { RtcWakeup = 0 }

	[Flags]
	public enum PendingIntentFlags { UpdateCurrent = 0x08000000 }

	/// <summary>An intent handed to the phone to send later: a broadcast or an activity start.</summary>
	public class PendingIntent : Java.Lang.Object
	{
		readonly Context _context;
		readonly bool _broadcast;

		PendingIntent(Context context, int requestCode, Intent intent, bool broadcast)
		{
			_context = context;
			RequestCode = requestCode;
			Intent = intent;
			_broadcast = broadcast;
		}

		internal int RequestCode { get; }
		internal Intent Intent { get; }

		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
			new PendingIntent(context, requestCode, intent, true);

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
			new PendingIntent(context, requestCode, intent, false);

		/// <summary>Delivers the broadcast to the receiver the intent names, or starts the activity.</summary>
		internal void Send()
		{
			if (_broadcast)
				((BroadcastReceiver)Activator.CreateInstance(Intent.Component)).OnReceive(_context, Intent);
			else
				_context.StartActivity(Intent);
		}
	}

	public class AlarmManager : Java.Lang.Object
	{
		internal AlarmManager() { }

		/// <summary>Sets the alarm of this broadcast (one per request code, a later one replaces it).</summary>
		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			var time = DateTimeOffset.FromUnixTimeMilliseconds(triggerAtMillis).LocalDateTime;
			var entry = new Entry { Id = operation.RequestCode, Text = time.ToString("yyyy-MM-dd HH:mm ") + operation.Intent.Extras.Texts() };
			entry.Act = () =>
			{
				lock (Phone.Alarms) Phone.Alarms.Remove(entry);
				Phone.Event("alarm went off: " + entry.Text);
				operation.Send();
			};
			lock (Phone.Alarms)
			{
				Phone.Alarms.RemoveAll(a => a.Id == operation.RequestCode);
				Phone.Alarms.Add(entry);
			}
		}

		public void Cancel(PendingIntent operation)
		{
			lock (Phone.Alarms) Phone.Alarms.RemoveAll(a => a.Id == operation.RequestCode);
		}
	}
}

namespace Android.Content
{
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	/// <summary>Registers the receiver with the phone (on Android, in the manifest).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class BroadcastReceiverAttribute : Attribute { }

	public partial class Context
	{
		public const string AlarmService = "alarm";
		public const string NotificationService = "notification";

		static Java.Lang.Object AlarmOrNotificationService(string name)
		{
			if (name == AlarmService)
				return new Android.App.AlarmManager();
			if (name == NotificationService)
				return new Android.App.NotificationManager();
			return null;
		}
	}
}

namespace Android.OS
{
	public partial class Bundle
	{
		/// <summary>The text values, in the order they were put (what the device lists for an alarm).</summary>
		internal string Texts() => string.Join(" — ", System.Linq.Enumerable.OfType<string>(_values.Values));
	}
}
