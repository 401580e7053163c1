// Stand-in for Android.Media.ExifInterface and Orientation (Mono.Android): a photo's orientation tag,
// read through SkiaSharp's codec, whose encoded origin is the EXIF orientation value.
using SkiaSharp;

namespace Android.Media
{
	public class ExifInterface
	{
		public const string TagOrientation = "Orientation";

		readonly string _filename;

		public ExifInterface(string filename)
		{
			_filename = filename;
		}

		/// <summary>The orientation (the only tag the app reads), or defaultValue when the file is no image.</summary>
		public int GetAttributeInt(string tag, int defaultValue)
		{
			using (var codec = SKCodec.Create(_filename))
				return codec == null ? defaultValue : (int)codec.EncodedOrigin;
		}
	}

	public enum Orientation
	{
		Normal = 1,
		Rotate180 = 3,
		Rotate90 = 6
	}
}
