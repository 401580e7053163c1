// Stand-in for Flurry's Android agent (Flurry.Analytics.FlurryAgent): starting it is printed as a
// device event.
using Android.Content;
using StandIn;

namespace Flurry.Analytics
{
	public static class FlurryAgent
	{
		public static void Init(Context context, string apiKey) => Phone.Event("flurry init " + apiKey);
	}
}
