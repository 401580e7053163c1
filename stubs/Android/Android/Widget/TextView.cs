// Stand-in for Android.Widget.TextView and Button (Mono.Android): the native views of the label
// and button renderers; they keep what the app sets.
namespace Android.Widget
{
	public partial class TextView : Android.Views.View
	{
		public TextView(Android.Content.Context context) : base(context) { }

		public string Text { get; set; }
		public Android.Graphics.Typeface Typeface { get; set; }
		public Android.Views.GravityFlags Gravity { get; set; }
		public bool AllCaps { get; private set; } = true;

		public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
	}

	public partial class Button : TextView
	{
		public Button(Android.Content.Context context) : base(context) { }
	}
}
