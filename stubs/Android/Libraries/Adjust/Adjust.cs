// Stand-in for the Adjust SDK (Com.Adjust.Sdk): attribution events are printed as device events.
using Android.Content;
using StandIn;

namespace Com.Adjust.Sdk
{
	public class AdjustConfig
	{
		public AdjustConfig(Context context, string appToken, string environment)
		{
			AppToken = appToken;
			Environment = environment;
		}

		internal string AppToken { get; }
		internal string Environment { get; }
		internal bool SendInBackground { get; private set; }

		public void SetSendInBackground(bool sendInBackground) { SendInBackground = sendInBackground; }
	}

	public class AdjustEvent
	{
		public AdjustEvent(string eventToken) { EventToken = eventToken; }
		internal string EventToken { get; }
	}

	public static class Adjust
	{
		/// <summary>
		/// This only prints an event; the real SDK starts tracking and reports sessions to Adjust's
		/// servers.
		/// </summary>
		public static void OnCreate(AdjustConfig config)
			=> Phone.Event("adjust start " + config.AppToken + " (" + config.Environment + (config.SendInBackground ? ", sends in background)" : ")"));

		public static void OnResume() => Phone.Event("adjust resume");

		public static void OnPause() => Phone.Event("adjust pause");

		public static void TrackEvent(AdjustEvent adjustEvent) => Phone.Event("adjust event " + adjustEvent.EventToken);
	}
}
