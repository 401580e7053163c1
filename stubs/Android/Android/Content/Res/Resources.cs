// Stand-in for Android.Content.Res.Resources and Android.Util.DisplayMetrics (Mono.Android):
// the phone's screen, 1080x1920 px at density 3 (360x640 dp).
namespace Android.Content.Res
{
	public partial class Resources
	{
		/// <summary>The phone's one set of resources.</summary>
		public static Resources System { get; } = new Resources();

		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
	}
}

namespace Android.Util
{
	public partial class DisplayMetrics
	{
		public int WidthPixels { get; set; } = 1080;
		public int HeightPixels { get; set; } = 1920;
		public float Density { get; set; } = 3;
	}
}
