// Stand-in for Android.Views.View (Mono.Android): the native view a renderer's Control is; it keeps
// what the app sets on it and raises Click when the device taps it.
using System;

namespace Android.Views
{
	public partial class View
	{
		protected View() : this(Xamarin.Forms.Forms.Context) { }
		public View(Android.Content.Context context) { Context = context; }

		public Android.Content.Context Context { get; }
		public Android.Content.Res.Resources Resources => Context?.Resources ?? Android.Content.Res.Resources.System;
		public string ContentDescription { get; set; }
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public Android.Graphics.Drawables.Drawable Background { get; private set; }
		public Android.Graphics.Color BackgroundColor { get; private set; }

		public void SetBackground(Android.Graphics.Drawables.Drawable background) => Background = background;
		public virtual void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;

		/// <summary>Raised when the view is tapped; subscribing replaces the click listener set before, as on Android.</summary>
		public event EventHandler Click;

		internal Action ClickListener { get; set; }

		/// <summary>Taps the view: runs its click handlers (or its click listener when none), if enabled.</summary>
		public bool PerformClick()
		{
			if (!Enabled) return false;
			if (Click != null) Click(this, EventArgs.Empty);
			else if (ClickListener != null) ClickListener();
			else return false;
			return true;
		}
	}

	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	[Flags]
	public enum GravityFlags
	{
		Left = 3, Right = 5, CenterVertical = 16, CenterHorizontal = 1, Center = 17,
	}
}
