// Stand-in for Android.Graphics.Typeface (Mono.Android): a font read from the app's assets.
using Android.Content.Res;

namespace Android.Graphics
{
	public partial class Typeface
	{
		Typeface(string asset) { Asset = asset; }

		/// <summary>The asset path the font came from.</summary>
		public string Asset { get; }

		/// <summary>Throws when the font file is not in the assets, as on a phone.</summary>
		public static Typeface CreateFromAsset(AssetManager mgr, string path)
		{
			try
			{
				System.IO.File.ReadAllBytes(mgr.PathOf(path));
				return new Typeface(path);
			}
			catch (System.IO.FileNotFoundException)
			{
				throw new System.Exception("Font asset not found " + path);
			}
		}
	}
}
