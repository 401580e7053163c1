// Stand-in for Android.Views.InputMethods.InputMethodManager (Mono.Android) and the members around
// it that KeyboardManager calls: the soft keyboard of the phone, which the device does not show.
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags { None = 0 }

	public enum ShowFlags { Forced = 2 }

	public class InputMethodManager : Java.Lang.Object
	{
		internal InputMethodManager() { }

		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;

		public bool ShowSoftInput(View view, ShowFlags flags) => true;
	}
}

namespace Android.OS
{
	public interface IBinder { }
}

namespace Android.Views
{
	public partial class View
	{
		public IBinder WindowToken { get; set; }

		public void ClearFocus() { }
	}

	public partial class Window
	{
		public View DecorView { get; set; }
	}
}

namespace Android.Content
{
	public partial class Context
	{
		public const string InputMethodService = "input_method";

		public Java.Lang.Object GetSystemService(string name) => name == InputMethodService ? new InputMethodManager() : AlarmOrNotificationService(name);
	}
}

namespace Android.App
{
	public partial class Activity
	{
		/// <summary>The view that has the focus; null when none has.</summary>
		public View CurrentFocus { get; set; }

		public Window Window { get; set; }
	}
}
