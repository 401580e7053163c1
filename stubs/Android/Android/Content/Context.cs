// Stand-in for Android.Content.Context and ContextWrapper (Mono.Android): the members the app calls.
namespace Android.Content
{
	public partial class Context
	{
		/// <summary>The phone's resources: one screen of 1080x1920 px at density 3.</summary>
		public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;

		/// <summary>Starts an activity, or the phone's own app for the intent (after the current work, as on Android).</summary>
		public virtual void StartActivity(Intent intent)
		{
			StandIn.Phone.Ui.Post(() => StandIn.Activities.Start(intent));
		}
	}

	public partial class ContextWrapper : Context
	{
	}
}
