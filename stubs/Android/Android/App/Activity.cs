// Stand-in for Android.App.Activity (Mono.Android): lifecycle and activity start as on a phone.
// The phone's activity stack lives in Activities below; the device starts the launcher through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using StandIn;

namespace Android.App
{
	public partial class Activity : ContextWrapper
	{
		public Intent Intent { get; set; }
		public ScreenOrientation RequestedOrientation { get; set; }
		public bool IsFinishing { get; private set; }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnNewIntent(Intent intent) { }

		/// <summary>The phone's back button; by default the activity finishes.</summary>
		public virtual void OnBackPressed() => Finish();

		/// <summary>Closes the activity once the current work on the UI thread is done.</summary>
		public void Finish()
		{
			if (IsFinishing) return;
			IsFinishing = true;
			Phone.Ui.Post(() => Activities.Remove(this));
		}

		/// <summary>Runs at once on the UI thread, posts from any other.</summary>
		public void RunOnUiThread(Action action)
		{
			if (Phone.Ui.IsUiThread) action();
			else Phone.Ui.Post(action);
		}

		internal void Create(Intent intent) { Intent = intent; OnCreate(null); OnStart(); OnResume(); }
		internal void NewIntent(Intent intent) { OnNewIntent(intent); }
		internal void Resume() => OnResume();
		internal void Pause() => OnPause();
		internal void Destroy() { IsFinishing = true; OnStop(); OnDestroy(); }
	}

	public partial class Application : ContextWrapper
	{
		/// <summary>The application context.</summary>
		public static Context Context { get; set; }
	}
}

namespace StandIn
{
	/// <summary>
	/// The phone's activity stack (one task). Starting is posted to the UI thread, as on Android;
	/// intents for the phone's own apps (calendar, dialer, browser) are printed as device events.
	/// </summary>
	public static class Activities
	{
		static readonly List<Android.App.Activity> _stack = new List<Android.App.Activity>();

		/// <summary>The activity in front, or null when the app is closed.</summary>
		public static Android.App.Activity Top => _stack.LastOrDefault();

		/// <summary>A fresh phone: no activities, and Forms forgets the last app.</summary>
		public static void Reset()
		{
			_stack.Clear();
			Xamarin.Forms.Forms.Reset();
		}

		/// <summary>Starts the activity marked MainLauncher in the given assembly, with extra "Extra" when given.</summary>
		public static void Launch(Assembly app, int? extra)
		{
			var type = ActivityTypes(app).First(t => Attribute(t).MainLauncher);
			var intent = new Intent(null, type);
			if (extra != null) intent.PutExtra("Extra", extra.Value);
			Start(intent);
		}

		/// <summary>Runs an intent as the phone does.</summary>
		public static void Start(Intent intent)
		{
			var type = intent.Component ?? FindByScheme(intent);
			if (type == null)
			{
				Phone.Event(OwnApp(intent));
				return;
			}
			var top = Top;
			var running = _stack.FirstOrDefault(a => a.GetType() == type && !a.IsFinishing);
			var singleTop = intent.Flags.HasFlag(ActivityFlags.SingleTop) || Attribute(type)?.LaunchMode == LaunchMode.SingleTop;
			if (running != null && singleTop && (running == top || intent.Flags.HasFlag(ActivityFlags.ClearTop)))
			{
				while (Top != running) Remove(Top, false);
				running.NewIntent(intent);
				if (top != running) running.Resume();
				return;
			}
			top?.Pause();
			var activity = (Android.App.Activity)Activator.CreateInstance(type);
			_stack.Add(activity);
			activity.Create(intent);
			if (top != null && Attribute(top.GetType())?.NoHistory == true)
				Remove(top, false);
		}

		static Android.App.ActivityAttribute Attribute(Type type) => type.GetCustomAttribute<Android.App.ActivityAttribute>();

		/// <summary>Closes an activity; the one beneath comes to the front.</summary>
		internal static void Remove(Android.App.Activity activity, bool resumeBelow = true)
		{
			var index = _stack.IndexOf(activity);
			if (index < 0) return;
			var wasTop = activity == Top;
			if (wasTop) activity.Pause();
			_stack.RemoveAt(index);
			activity.Destroy();
			if (!wasTop || !resumeBelow) return;
			if (Top == null) Phone.Event("app closed");
			else Top.Resume();
		}

		static IEnumerable<Type> ActivityTypes(Assembly assembly) =>
			assembly.GetTypes().Where(t => typeof(Android.App.Activity).IsAssignableFrom(t) && Attribute(t) != null);

		static Type FindByScheme(Intent intent)
		{
			var scheme = intent.Data?.Scheme;
			if (intent.Action != Intent.ActionView || scheme == null) return null;
			return AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android"))
				.SelectMany(ActivityTypes)
				.FirstOrDefault(t => t.GetCustomAttributes<Android.App.IntentFilterAttribute>()
					.Any(f => f.Actions.Contains(intent.Action) && f.DataSchemes != null && f.DataSchemes.Contains(scheme)));
		}

		/// <summary>What the phone's own app shows for an intent the app does not handle itself.</summary>
		static string OwnApp(Intent intent)
		{
			switch (intent.Action)
			{
				case Intent.ActionInsert: return "calendar insert: " + intent.Extras;
				case Intent.ActionCall: return "call " + intent.Data;
				case Intent.ActionView: return "browser opens " + intent.Data;
				case "standin.browser": return "browser opens " + new Uri(intent.Data.ToString()).GetLeftPart(UriPartial.Path);
				default: return "intent " + intent.Action + " " + intent.Data + " " + intent.Extras;
			}
		}
	}
}
