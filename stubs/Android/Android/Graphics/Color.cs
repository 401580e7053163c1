// Stand-in for Android.Graphics.Color (Mono.Android): an ARGB colour.
namespace Android.Graphics
{
	public partial struct Color
	{
		/// <summary>ARGB 0: nothing shows.</summary>
		public static Color Transparent => default(Color);
	}
}
