using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// Fonts and colours the views share. A font is the path of its file in the app's assets, which
	/// the Android renderers load.
	/// </summary>
	public static class Styles
	{
		public static readonly string CartoonFont = "fonts/CartoonFont.ttf";
		public static readonly string CartoonFontBold = "fonts/CartoonFontBold.ttf";
		public static readonly string CartoonFontOld = "fonts/CartoonFontOld.ttf";
		public static readonly string NormalFont = "fonts/NormalFont.ttf";
		public static readonly string BoldFont = "fonts/BoldFont.ttf";

		public static readonly Color StdGray = Color.FromRgb(102, 102, 102);
	}
}
