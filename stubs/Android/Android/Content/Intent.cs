// Stand-in for Android.Content.Intent (Mono.Android): target, action, data, flags and extras.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
	public partial class Intent
	{
		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		/// <summary>
		/// The context is ignored and Component holds the activity type itself, where Android
		/// builds a ComponentName from the context's package and the class.
		/// </summary>
		public Intent(Context packageContext, Type type) { Component = type; }

		/// <summary>The explicit target activity class, when given.</summary>
		public Type Component { get; set; }
		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public ActivityFlags Flags { get; set; }
		public Bundle Extras { get; } = new Bundle();

		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionInsert = "android.intent.action.INSERT";
		public const string ActionCall = "android.intent.action.CALL";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
		public Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }
		public Intent PutExtra(string name, long value) { Extras.Put(name, value); return this; }
		public Intent PutExtras(Bundle extras) { Extras.PutAll(extras); return this; }
		public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
		public string GetStringExtra(string name) => Extras.GetString(name);
	}

	[Flags]
	public enum ActivityFlags
	{
		NewTask = 0x10000000,
		ClearTop = 0x04000000,
		SingleTop = 0x20000000,
		NoHistory = 0x40000000,
	}
}
