// Stand-in for Android.Graphics.Bitmap, BitmapFactory and Matrix (Mono.Android): decoding,
// cropping, turning, scaling and JPEG encoding handed on to SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
	public class Bitmap : IDisposable
	{
		internal SKBitmap Pixels { get; private set; }

		internal Bitmap(SKBitmap pixels) { Pixels = pixels; }

		public int Width => Pixels.Width;
		public int Height => Pixels.Height;

		public enum CompressFormat { Jpeg }

		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
			=> CreateBitmap(source, x, y, width, height, null, false);

		/// <summary>Takes the given part of source; a matrix (turn, scale) is applied to it. As on a phone,
		/// the whole of source with no turn is source itself (these bitmaps are all immutable).</summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
				throw new ArgumentException("The part lies outside the bitmap");
			if (x == 0 && y == 0 && width == source.Width && height == source.Height && (m == null || m.Value.IsIdentity))
				return source;
			var transform = m?.Value ?? SKMatrix.Identity;
			var bounds = transform.MapRect(new SKRect(0, 0, width, height));
			var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
			using (var canvas = new SKCanvas(result))
			using (var paint = new SKPaint { FilterQuality = filter ? SKFilterQuality.Medium : SKFilterQuality.None })
			{
				canvas.Clear(SKColors.Transparent);
				canvas.Translate(-bounds.Left, -bounds.Top);
				canvas.Concat(ref transform);
				canvas.DrawBitmap(source.Pixels, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), paint);
			}
			return new Bitmap(result);
		}

		/// <summary>Source itself when it already has that size, as on a phone.</summary>
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			if (dstWidth <= 0 || dstHeight <= 0)
				throw new ArgumentException("width and height must be > 0");
			if (dstWidth == src.Width && dstHeight == src.Height)
				return src;
			var result = src.Pixels.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? SKFilterQuality.Medium : SKFilterQuality.None);
			return new Bitmap(result);
		}

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			if (Pixels == null)
				throw new ObjectDisposedException(nameof(Bitmap));
			using (var image = SKImage.FromBitmap(Pixels))
			using (var data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
			{
				if (data == null)
					return false;
				data.SaveTo(stream);
				return true;
			}
		}

		public void Dispose()
		{
			Pixels?.Dispose();
			Pixels = null;
		}
	}

	public static class BitmapFactory
	{
		/// <summary>Null when the bytes are no image, as on a phone.</summary>
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
		{
			var pixels = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
			return pixels == null ? null : new Bitmap(pixels);
		}
	}

	public class Matrix
	{
		internal SKMatrix Value { get; private set; } = SKMatrix.Identity;

		/// <summary>Turns by degrees (clockwise on screen) about the origin, after what the matrix already does.</summary>
		public bool PostRotate(float degrees)
		{
			Value = SKMatrix.CreateRotationDegrees(degrees).PreConcat(Value);
			return true;
		}
	}
}
