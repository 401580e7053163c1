using Android.Media;
using Xamarin.Forms;
using ZenvaNo.SaveTheDate.Droid;

[assembly: Dependency(typeof(ExifManager))]
namespace ZenvaNo.SaveTheDate.Droid
{
    public class ExifManager : IExif
    {
        /// <summary>
        /// Maps the photo's EXIF orientation to the values ImageResizer turns by: 1 for 90 degrees,
        /// 2 for 180, 0 for none.
        /// </summary>
        public int GetOrientation(string path)
        {
            var exif = new ExifInterface(path);
            switch (exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal))
            {
                case (int)Orientation.Rotate90:
                    return 1;
                case (int)Orientation.Rotate180:
                    return 2;
                default:
                    return 0;
            }
        }
    }
}
