// Stand-in for Mono.Android's activity attributes and the enums they take: they mark the app's
// activities for the phone stand-in (launcher, intent filters, launch mode, no history).
using System;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public bool MainLauncher { get; set; }
		public string Theme { get; set; }
		public bool NoHistory { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public Android.Views.SoftInput WindowSoftInputMode { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public string[] DataSchemes { get; set; }
		public string DataPath { get; set; }
	}
}

namespace Android.Content.PM
{
	/// <summary>
	/// ConfigChanges holds only Orientation and ScreenSize, with Android's values, while Android
	/// has many more flags; the other enums here are likewise cut down.
	/// </summary>
	[Flags]
	public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

	public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}

namespace Android.Views
{
	[Flags]
	public enum SoftInput { AdjustResize = 0x10, AdjustPan = 0x20 }
}
