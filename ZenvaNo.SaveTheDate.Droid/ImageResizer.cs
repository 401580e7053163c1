/*
 * Turns encoded image bytes into a square JPEG of the requested size on Android. It decodes the
 * bytes, rotates them when the orientation code asks for it, centre-crops a square on the shorter
 * side, scales that square, and compresses it at quality 100. ResizeImage only delegates to
 * ResizeImageAndroid, and each intermediate bitmap is disposed once the next one exists.
 */
using System;
using Xamarin.Forms;
using ZenvaNo.SaveTheDate.Droid;
using Android.Graphics;
using Android.Net;
using Android.Media;
using Java.IO;
using Android.Content;
using System.Net.Http;
using System.IO;
using Uri = Android.Net.Uri;

[assembly: Dependency(typeof(ZenvaNo.SaveTheDate.ImageResizer))]
namespace ZenvaNo.SaveTheDate
{
    public class ImageResizer : IImageResizer
    {
        public byte[] ResizeImage(byte[] imageData, float width, float height, int orientation)
        {
            return ResizeImageAndroid(imageData, width, height, orientation);
        }

        /// <summary>
        /// Returns a new bitmap rotated by angle degrees and disposes the source, so callers must
        /// use only the returned bitmap afterwards.
        /// </summary>
        Bitmap RotateImage(int angle, Android.Graphics.Bitmap bitmapSrc)
        {
            var matrix = new Matrix();
            matrix.PostRotate(angle);
            var rotated = Bitmap.CreateBitmap(bitmapSrc, 0, 0,
                bitmapSrc.Width, bitmapSrc.Height, matrix, true);
            bitmapSrc.Dispose();
            return rotated;
        }

        public byte[] ResizeImageAndroid(byte[] imageData, float width, float height, int orientation)
        {
            // Load the bitmap
            Bitmap originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);

            // Orientation 1 rotates by 90 degrees and 2 by 180; any other value leaves the image
            // as decoded.
            if (orientation == 1)
            {
                originalImage = RotateImage(90, originalImage);
            }
            else if (orientation == 2)
            {
                originalImage = RotateImage(180, originalImage);
            }

            Bitmap croppingImage;

            // Crop a square
            if (originalImage.Width >= originalImage.Height)
            {
                // Landscape or square: keeps the full height and takes a square from the
                // horizontal centre, e.g. 400x300 gives an x offset of 200-150=50 and a 300x300
                // crop.
                croppingImage = Bitmap.CreateBitmap(
                        originalImage,
                        originalImage.Width / 2 - originalImage.Height / 2,
                        0,
                        originalImage.Height,
                        originalImage.Height
                        );
            }
            else
            {
                // Portrait: keeps the full width and takes the vertical centre, e.g. 300x400 gives
                // a y offset of 200-150=50.
                croppingImage = Bitmap.CreateBitmap(
                        originalImage,
                        0,
                        originalImage.Height / 2 - originalImage.Width / 2,
                        originalImage.Width,
                        originalImage.Width
                        );
            }

            // Width and height are truncated to int and no filtering is applied; a non-square
            // target stretches the square crop.
            Bitmap resizedImage = Bitmap.CreateScaledBitmap(croppingImage, (int)width, (int)height, false);
            
            // Cropping or scaling that changes nothing gives back the same bitmap, which is kept for Compress.
            if (originalImage != resizedImage) originalImage.Dispose();
            if (croppingImage != resizedImage) croppingImage.Dispose();

            using (MemoryStream ms = new MemoryStream())
            {
                resizedImage.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);

                // The compressed bytes already sit in the stream, so the bitmap can be freed
                // before ToArray copies them out.
                resizedImage.Dispose();
                return ms.ToArray();
            }
        }
    }
}
