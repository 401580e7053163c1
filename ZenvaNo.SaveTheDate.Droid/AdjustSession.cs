/*
 * Implements IAdjustSession on Android by configuring and starting the Adjust SDK in its
 * constructor, then forwarding tracked events and pause and resume calls to it; the assembly
 * attribute lets Xamarin.Forms DependencyService resolve it.
 */
using Android.App;
using Android.Util;
using Com.Adjust.Sdk;
using Xamarin.Forms;

[assembly: Dependency(typeof(ZenvaNo.SaveTheDate.Droid.AdjustSession))]
namespace ZenvaNo.SaveTheDate.Droid
{
	class AdjustSession : IAdjustSession
	{
		public AdjustSession()
		{
			string environment = "production";
			AdjustConfig config = new AdjustConfig(Android.App.Application.Context, "YOUR_ADJUST_APP_TOKEN", environment);
			config.SetSendInBackground(true);
			Adjust.OnCreate(config);
		}

		public void FireEvent(AdjustEventName name)
		{
			// The event token comes from AdjustIdAttribute.GetId for the given enum value.
			Adjust.TrackEvent(new AdjustEvent(AdjustIdAttribute.GetId(name)));
		}

		public void OnPause()
		{
			Adjust.OnPause();
		}

		public void OnResume()
		{
			Adjust.OnResume();
		}
	}
}
