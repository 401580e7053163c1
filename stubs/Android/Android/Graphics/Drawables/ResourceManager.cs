// Stand-in for Xamarin.Forms.Platform.Android.ResourceManager: finds a drawable by name in the app
// package's Resources/drawable folder (copied next to the Droid assembly).
using System.IO;
using System.Linq;
using Android.Content.Res;
using Android.Graphics.Drawables;
using SkiaSharp;

namespace Xamarin.Forms.Platform.Android
{
	public static class ResourceManager
	{
		/// <summary>Null when there is no such drawable, as on a phone.</summary>
		public static Drawable GetDrawable(Resources resource, string name)
		{
			var package = global::Android.App.Application.Context ?? Forms.Context;
			var dir = Path.Combine(package.PackageDir, "Resources", "drawable");
			var file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
			if (file == null)
				return null;
			using (var codec = SKCodec.Create(file))
			{
				if (codec == null)
					return null;
				// Images in drawable/ are drawn for density 1 and scaled up to the screen's density.
				var density = resource.DisplayMetrics.Density;
				return new Drawable((int)(codec.Info.Width * density), (int)(codec.Info.Height * density));
			}
		}
	}
}
