using System.IO;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// Turns a stored photo into an image.
	/// </summary>
	public static class ImageSourceExtensions
	{
		/// <summary>
		/// The photo held in data, or defaultImage when there is none.
		/// </summary>
		public static ImageSource ToImageSource(this byte[] data, ImageSource defaultImage)
		{
			if (data == null || data.Length == 0)
				return defaultImage;

			return ImageSource.FromStream(() => new MemoryStream(data));
		}
	}
}
