// Stand-in for Android.App.Activity (Mono.Android): lifecycle and activity start as on a phone.
using Android.Content;
using Android.OS;

namespace Android.App
{
	public partial class Activity : ContextWrapper
	{
		public Intent Intent { get; set; }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnNewIntent(Intent intent) { }
	}

	public partial class Application : ContextWrapper
	{
		/// <summary>The application context.</summary>
		public static Context Context { get; set; }
	}
}
