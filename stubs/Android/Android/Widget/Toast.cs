// Stand-in for Android.Widget.Toast (Mono.Android): a toast is printed as a device event.
using StandIn;

namespace Android.Widget
{
	public enum ToastLength
	{
		Short,
		Long
	}

	public partial class Toast
	{
		readonly string _text;

		Toast(string text)
		{
			_text = text;
		}

		public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration)
		{
			return new Toast(text);
		}

		public void Show()
		{
			Phone.Event("toast " + _text);
		}
	}
}
